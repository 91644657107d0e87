/*
 * Scales a window (the ParentUiStackObj of the status bar controller) in powers of two, either
 * from fixed-ratio buttons or by dragging with a held controller trigger. Start records the x and
 * y of the upper-right scale handle in the window's local space, as the reference extent at scale
 * 1. While a hand's trigger flag is set, Update casts that hand's pointer ray onto the window
 * plane. It turns the hit's offset from the pivot into a scale relative to that extent, snaps it
 * to a power of two between ScaleMin and ScaleMax, and passes it to the controller and the view.
 * The press and release callbacks only set and clear the per-hand flags that Update reads.
 */
using UnityEngine;
using CommonComponent;

namespace VRMeeting.PDS.UI
{
    public class NonVrWindowCanScaleTrigger : MonoBehaviour
    {
        [SerializeField]
        private Transform upperRightScaleTriggerTransform;
        [SerializeField]
        private PDSStatusBarForTransformWindowView pDSStatusBarForTransformWindowView;
        [SerializeField]
        private PDSStatusBarBaseController pDSStatusBarBaseController;
        private Transform targetTransform;
        /// <summary>
        /// xScale1 and yScale1 are the handle's local offsets, captured once in Start; they stay 0
        /// if Start could not resolve both transforms.
        /// </summary>
        private float xScale1;
        private float yScale1;
        /// <summary>
        /// Falls back to Vector3.one when the controller or its ParentUiStackObj is missing. Update
        /// treats x as the current ratio, and GetTargetScale uses both x and y.
        /// </summary>
        public Vector3 GetCurScale()
        {
            if (null == pDSStatusBarBaseController)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][GetCurScale] pDSStatusBarBaseController is null");
                return Vector3.one;
            }
            if (null == pDSStatusBarBaseController.ParentUiStackObj)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][GetCurScale] pDSStatusBarBaseController.ParentUiStackObj is null");
                return Vector3.one;
            }

            return pDSStatusBarBaseController.ParentUiStackObj.transform.localScale;
        }
        private void Start()
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][Start][Enter]");
            // Must run before SetXYScale1, which needs targetTransform to convert the handle
            // position.
            SetTargetTransform();
            SetXYScale1();
            Debug.Log("[NonVrWindowCanScaleTrigger][Start][Leave]");
        }

        /// <summary>
        /// Setting target transform
        /// </summary>
        private void SetTargetTransform()
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][SetTargetTransform][Enter]");
            if (null == pDSStatusBarBaseController)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][SetTargetTransform] pDSStatusBarBaseController is null");
            }
            else if (null == pDSStatusBarBaseController.ParentUiStackObj)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][SetTargetTransform] pDSStatusBarBaseController.ParentUiStackObj is null");
            }
            else
            {
                targetTransform = pDSStatusBarBaseController.ParentUiStackObj.transform;
            }
            Debug.Log("[NonVrWindowCanScaleTrigger][SetTargetTransform][Leave]");
        }

        /// <summary>
        /// Set scale 1 based on target transform
        /// </summary>
        private void SetXYScale1()
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][SetXYScale1][Enter]");
            if (null == targetTransform)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][SetXYScale1] targetTransform is null");
            }
            else if (null == upperRightScaleTriggerTransform)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][SetTargetTransform] upperRightScaleTriggerTransform is null");
            }
            else
            {
                // InverseTransformPoint removes the window's position, rotation and scale, giving
                // the handle's offset from the pivot in the window's own units.
                Vector3 upperRightOnPlane = targetTransform.InverseTransformPoint(upperRightScaleTriggerTransform.position);
                Debug.Log("[NonVrWindowCanScaleTrigger][SetXYScale1] upperRightOnPlane" + upperRightOnPlane);
                // the scale base should always be scale 1 (since it is fixed on local)
                xScale1 = upperRightOnPlane.x;
                yScale1 = upperRightOnPlane.y;
            }
            Debug.Log("[NonVrWindowCanScaleTrigger][SetXYScale1][Leave]");
        }

        /// <summary>
        /// Global scale trigger pressed down callback
        /// </summary>
        /// <param name="hand"></param>
        /// <param name="info"></param>
        public void OnScaleTriggerPressDown(Hand hand, InputInfo info)
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][OnScaleTriggerPressDown][Enter]");

            // Any value other than Hand.Left is treated as the right hand.
            if (hand == Hand.Left)
            {
                isLeftHandPressedDown = true;
            }
            else
            {
                isRightHandPressedDown = true;
            }

            Debug.Log("[NonVrWindowCanScaleTrigger][OnScaleTriggerPressDown][Leave]");
        }
        /// <summary>
        /// The bounds are 2^-3 and 2^3, so a snapped power of two always lands in 0.125 to 8.
        /// </summary>
        public const float ScaleMin = 0.125f;
        public const float ScaleMax = 8;
        private bool isLeftHandPressedDown, isRightHandPressedDown;

        /// <summary>
        /// Global scale trigger released callback
        /// </summary>
        /// <param name="hand"></param>
        public void OnScaleTriggerPressUpNoMatterHover(Hand hand)
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][OnScaleTriggerPressUpNoMatterHover][Enter]");
            // Clearing one hand leaves the other hand's flag as it was, so a drag with the other
            // hand keeps going.
            if (hand == Hand.Left)
            {
                isLeftHandPressedDown = false;
            }
            else
            {
                isRightHandPressedDown = false;
            }
            Debug.Log("[NonVrWindowCanScaleTrigger][OnScaleTriggerPressUpNoMatterHover][Leave]");
        }

        public void On1XBtnClick()
        {
            OnScaleBtnClick(PDSStatusBarForTransformWindowView.UiScaleRatio.ONE);
        }

        public void On2XBtnClick()
        {
            OnScaleBtnClick(PDSStatusBarForTransformWindowView.UiScaleRatio.TWO);
        }

        public void On4XBtnClick()
        {
            OnScaleBtnClick(PDSStatusBarForTransformWindowView.UiScaleRatio.FOUR);
        }

        public void On8XBtnClick()
        {
            OnScaleBtnClick(PDSStatusBarForTransformWindowView.UiScaleRatio.EIGHT);
        }

        /// <summary>
        /// Maps the enum to its ratio; any value not listed falls through default to 8. The scale
        /// is applied to the controller before the view marks the button as selected.
        /// </summary>
        public void OnScaleBtnClick(PDSStatusBarForTransformWindowView.UiScaleRatio inScale)
        {
            Debug.Log("[NonVrWindowCanScaleTrigger][OnScaleBtnClick] Set to Scale : " + inScale);
            if (null == pDSStatusBarBaseController)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][OnScaleBtnClick] pDSStatusBarBaseController is null");
                return;
            }

            if (null == pDSStatusBarForTransformWindowView)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][OnScaleBtnClick] pDSStatusBarForTransformWindowView is null");
                return;
            }

            float scaleRatio = 1f;
            switch (inScale)
            {
                case PDSStatusBarForTransformWindowView.UiScaleRatio.ONE:
                    scaleRatio = 1f;
                    break;
                case PDSStatusBarForTransformWindowView.UiScaleRatio.TWO:
                    scaleRatio = 2f;
                    break;
                case PDSStatusBarForTransformWindowView.UiScaleRatio.FOUR:
                    scaleRatio = 4f;
                    break;
                case PDSStatusBarForTransformWindowView.UiScaleRatio.EIGHT:
                default:
                    scaleRatio = 8f;
                    break;
            }
            pDSStatusBarBaseController.SetScale(scaleRatio);
            pDSStatusBarForTransformWindowView.SetScaleRatioSelected(inScale);
        }

        /// <summary>
        /// Detect if need scale based on user operation, If yes, apply scale.
        /// </summary>
        private void Update()
        {
            // Runs every frame. SetScale and SetScaleBtn are called only when the snapped value
            // differs from the current x scale, so a steady pointer causes no repeated sets.
            if (null == pDSStatusBarBaseController)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][Update] pDSStatusBarBaseController is null");
                return;
            }

            if (null == pDSStatusBarForTransformWindowView)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][Update] pDSStatusBarForTransformWindowView is null");
                return;
            }

            Vector3 curScale = GetCurScale();
            float targetScale = curScale.x;
            // A false result means no trigger is held or the ray missed the plane, so the scale
            // stays unchanged.
            if (GetTargetScale(curScale, ref targetScale))
            {
                if (targetScale != curScale.x)
                {
                    pDSStatusBarBaseController.SetScale(targetScale);
                    pDSStatusBarForTransformWindowView.SetScaleBtn(targetScale);
                }
            }
        }

        /// <summary>
        /// Calc target scale based on detection of user controller, and pointing ray cast to plane.
        /// </summary>
        /// <param name="targetScale"></param>
        /// <returns></returns>
        private bool GetTargetScale(Vector3 curScale, ref float targetScale)
        {
            if (null == targetTransform)
            {
                Debug.LogError("[NonVrWindowCanScaleTrigger][GetTargetScale] targetTransform is null");
                return false;
            }

            Vector3 pointingPos;
            if (GetPointingPosition(out pointingPos))
            {
                // pointingPos is in local units, so multiplying by curScale gives the real offset.
                // Dividing by the scale-1 handle offset then gives the scale at which the handle
                // would sit under the pointer. For example, with xScale1 0.5, curScale 2 and a hit
                // at local x 0.75, this gives 0.75*2/0.5 = 3.
                float scaleByX = Mathf.Abs(pointingPos.x) * curScale.x / xScale1;
                float scaleByY = Mathf.Abs(pointingPos.y) * curScale.y / yScale1;
                // The larger axis wins, so the window grows until both the x and y of the pointer
                // fit. Going on from 3 gives log2 ≈ 1.585, while cur = log2(2) = 1.
                float target = Mathf.Log((scaleByX > scaleByY) ? scaleByX : scaleByY, 2);
                float cur = Mathf.Log((curScale.x), 2);
                // Rounds toward the current exponent: floor when growing, ceil when shrinking. In
                // the example, floor(1.585) = 1 keeps the scale at 2, so the pointer must reach 4
                // before it jumps. Shrinking from 2 with 1.5 gives ceil(0.585) = 1, so the scale
                // also stays at 2.
                float scaleUnit = (target > cur) ? Mathf.Floor(target) : Mathf.Ceil(target);
                targetScale = Mathf.Pow(2, scaleUnit);
                // The clamp covers pointer offsets far out or near the pivot, whose log would give
                // an exponent past ±3.
                if (targetScale > ScaleMax)
                {
                    targetScale = ScaleMax;
                }
                if (targetScale < ScaleMin)
                {
                    targetScale = ScaleMin;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// When the chosen controller manager is null, the raycast below uses whatever these held
        /// from an earlier frame (zero at first).
        /// </summary>
        Vector3 controllerPointerDir;
        Vector3 controllerPos;
        /// <summary>
        /// Get pointing position based on user controller by ray cast
        /// </summary>
        /// <param name="outPointingPosOnPlane"></param>
        /// <returns></returns>
        private bool GetPointingPosition(out Vector3 outPointingPosOnPlane)
        {
            IControllerManager controlManager = null;
            // Check hand 
            if (isLeftHandPressedDown)
            {
                controlManager = VRSystem.instance.LeftControllerManager;
            }
            else if (isRightHandPressedDown)
            {
                controlManager = VRSystem.instance.RightControllerManager;
            }
            else
            {
                outPointingPosOnPlane = Vector3.zero;
                return false;
            }

            // Get pointer
            if (null != controlManager)
            {
                if (null != controlManager.Pointer)
                {
                    controllerPointerDir = controlManager.Pointer.pointer.transform.forward;
                    controllerPos = controlManager.Pointer.pointer.transform.position;
                }
                else
                {
                    // Clearing both flags stops the drag until a trigger is pressed again.
                    Debug.LogError("[NonVrWindowCanScaleTrigger][GetPointingPosition] The hand pointer is null, just release the hand trigger");
                    isLeftHandPressedDown = false;
                    isRightHandPressedDown = false;
                    outPointingPosOnPlane = Vector3.zero;
                    return false;
                }
            }

            // Calc ray intersect with plane
            Vector3 pointingPos;
            // The plane passes through the window's pivot, with its normal facing opposite the
            // window's forward axis.
            if (IsRayIntersectWithPlane(controllerPos, controllerPointerDir,
                    targetTransform.position, -targetTransform.forward, out pointingPos))
            {
                // Returned in the window's local space, the same space as xScale1 and yScale1.
                outPointingPosOnPlane = targetTransform.InverseTransformPoint(pointingPos);
                return true;
            }
            else
            {
                Debug.Log("[NonVrWindowCanScaleTrigger][GetPointingPosition] raycast not hit");
            }
            outPointingPosOnPlane = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Calc ray intersaect with plane
        /// </summary>
        /// <param name="inRayOrigin"></param>
        /// <param name="inRayDir"></param>
        /// <param name="inPlanePoint"></param>
        /// <param name="inPlaneNormal"></param>
        /// <param name="outIntersectPoint"></param>
        /// <returns></returns>
        static bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            // Unity's Plane.Raycast returns false when the ray is parallel to the plane or the hit
            // lies behind the ray origin.
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);
            float enter = 0.0f;

            if (plane.Raycast(ray, out enter))
            {
                // enter is the distance along the ray, so GetPoint gives origin + normalized
                // direction * enter.
                outIntersectPoint = ray.GetPoint(enter);
                return true;
            }
            outIntersectPoint = Vector3.zero;
            return false;
        }
    }
}
