/*
 * Turns a pressed right-controller ray into vertical drag amounts. While a press is held, each
 * frame casts the right pointer's ray onto a plane through this object, facing back along the ray.
 * The hit is read in this object's local coordinates. The first reading becomes an anchor. Later
 * readings send the local-y distance from the anchor through windowPosMoveEvent, capped at
 * ±offsetMax. Releasing clears the press and the anchor.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Gizmo3D;

namespace VRMeeting.Gizmo3D
{
    public class WindowPositionDraggable : MonoBehaviour
    {
        [SerializeField] UnityEngine.Events.UnityEvent<float> windowPosMoveEvent;
        /// <summary>
        /// Set by OnPressDown and cleared on release. Only while it is set does GetPointingPosition
        /// cast a ray.
        /// </summary>
        bool istHandPressedDown = false;

        /// <summary>
        /// Anchor local-y reading. Zero means "not anchored", so a real reading of exactly 0
        /// re-anchors instead of sending an event.
        /// </summary>
        float yPos = 0;

        public const float offsetMax = 3.0f;


        Vector3 controllerPointerDir;
        Vector3 controllerPos;

        public void OnPressDown(Hand hand, CommonComponent.InputInfo info)
        {
            Debug.Log("[WindowPositionDraggable][OnPressDown][Enter]");
            // The hand and input info are not used. Pointing always reads the right controller.
            istHandPressedDown = true;
            Debug.Log("[WindowPositionDraggable][OnPressDown][Leave]");
        }

        public void OnPressUpNoMatterHover(Hand hand)
        {
            Debug.Log("[WindowPositionDraggable][OnPressUpNoMatterHover][Enter]");
            OnHandReleased();
            Debug.Log("[WindowPositionDraggable][OnPressUpNoMatterHover][Leave]");
        }

        void OnHandReleased()
        {
            istHandPressedDown = false;
            yPos = 0;
        }

        private void Update()
        {
            float pointingYPos = 0f;
            if (GetYPos(ref pointingYPos))
            {
                // The first frame of a press only sets the anchor and sends no event.
                if (yPos == 0)
                {
                    yPos = pointingYPos;
                    return;
                }

                // This is the total displacement from the anchor, not a per-frame delta.
                float yOffset = pointingYPos - yPos;
                if (yOffset > offsetMax)
                {
                    Debug.Log("[WindowPositionDraggable][Update] yOffset > offsetMax");
                    yOffset = offsetMax;
                }
                else if (yOffset < -offsetMax)
                {
                    Debug.Log("[WindowPositionDraggable][Update] yOffset > offsetMax");
                    yOffset = -offsetMax;
                }

                windowPosMoveEvent.Invoke(yOffset);

                // Unclamped, this leaves yPos at the anchor. When clamped, the anchor follows so
                // the offset stays at the cap. Example: anchor 1 and reading 5 send 3, then the
                // anchor becomes 2.
                yPos = pointingYPos - yOffset;
            }
        }

        bool GetYPos(ref float yPos)
        {
            Vector3 pointingPosOnPlane;
            if (GetPointingPosition(out pointingPosOnPlane))
            {
                yPos = pointingPosOnPlane.y;
                return true;
            }

            return false;
        }

        // オブジェクトが現座標を基準とした平面上に接触しているかレイキャストで判定し、接触していたら平面原点を基準とした相対座標を取得する
        bool GetPointingPosition(out Vector3 outPointingPosOnPlane)
        {
            IControllerManager controllerManager = null;

            if (istHandPressedDown)
            {
                controllerManager = CommonComponent.VRSystem.instance.RightControllerManager;
            }
            else
            {
                outPointingPosOnPlane = Vector3.zero;
                return false;
            }


            if (null != controllerManager)
            {
                if (null != controllerManager.Pointer)
                {
                    controllerPointerDir = controllerManager.Pointer.pointer.transform.forward;
                    controllerPos = controllerManager.Pointer.pointer.transform.position;
                }
                else
                {
                    // A missing pointer ends the press, so the next frames do not keep failing.
                    Debug.LogError("[WindowPositionDraggable][GetPointingPosition] The hand pointer is null, just release the hand trigger");
                    outPointingPosOnPlane = Vector3.zero;
                    OnHandReleased();
                    return false;
                }
            }

            // The plane faces back along the ray, so the ray meets it square on.
            Vector3 planeNormal = - controllerPointerDir;


            //光線が平面と交差する点を取得する。交差しない場合はFalse.
            Vector3 pointingPos;
            if (IsRayIntersectWithPlane(controllerPos, controllerPointerDir, transform.position, planeNormal, out pointingPos))
            {
                // The hit is turned into this object's local space. Callers read its local y.
                outPointingPosOnPlane = transform.InverseTransformPoint(pointingPos);
                return true;
            }
            else
            {
                Debug.Log("[WindowPositionDraggable][GetPointingPosition] raycast not hit");
                outPointingPosOnPlane = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Rayが平面に接触しているかを判定し、接触していたらその交点を取得する
        /// </summary>
        static bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);
            float distance = 0.0f;

            // Plane.Raycast fails when the ray is parallel to the plane or the plane lies behind
            // the origin. In that case the result is zero and false is returned.
            if (plane.Raycast(ray, out distance))
            {
                outIntersectPoint = ray.GetPoint(distance);
                return true;
            }
            else
            {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }
    }
}
