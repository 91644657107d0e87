/*
 * Turns a pointer drag into a value for the minimap's vertical scrollbar. OnPressDown casts the
 * pressing hand's ray (controller pointer or hand-tracking ray) onto the plane through this object
 * that faces along -forward, and stores the hit point and the scrollbar value at that moment.
 * While the press lasts, Update casts the same hand's ray again every frame. It sets the value to
 * the stored value plus the vertical travel of the hit point, divided by the collider's height.
 * OnPressUpNoMatterHovering ends the drag, and a press from the other hand is ignored until the
 * first hand is released.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.Minimap
{
    public class MinimapVerticalScrollBarHelper : IScrollBarHelper
    {
        /// <summary>
        /// Scrollbar that is read and written here; Unity's Scrollbar keeps its value between 0 and
        /// 1, so a long drag stops at either end.
        /// </summary>
        [SerializeField] Scrollbar uGuiScrollBar;
        /// <summary>
        /// Only the height of its world-space bounds is used, as the distance that maps to a full
        /// 0-to-1 change of the scroll value.
        /// </summary>
        [SerializeField] BoxCollider scrollerCollider;

        /// <summary>
        /// At most one of these two flags is set, because each hand's press returns early while the
        /// other hand's flag is set.
        /// </summary>
        private bool isRightPressed = false;
        private bool isLeftPressed = false;

        /// <summary>
        /// Chosen at press time from the input the pressing hand uses, then passed on by Update so
        /// the drag keeps reading the same kind of ray; both hands share it, since only one drags
        /// at a time.
        /// </summary>
        private bool isUseHandTracking = false;

        /// <summary>
        /// Hit point and scrollbar value captured when the drag starts; every later frame measures
        /// from these rather than from the previous frame, so small per-frame errors do not build
        /// up.
        /// </summary>
        private Vector3 startToScrollPoint = Vector3.zero;
        private float startToScrollScrollBarValue = 0.0f;

        public override void SetScrollValue(float inVal)
        {
            uGuiScrollBar.value = inVal;
        }

        public override float GetScrollValue()
        {
            return uGuiScrollBar.value;
        }

        public void OnPressDown(CommonComponent.Hand inHand, InputInfo inInfo)
        {
            // The right and left branches are the same apart from the hand's sources and flag, so
            // a change to one must be made to the other as well.
            if (CommonComponent.Hand.RIGHT == inHand)
            {
                // The other hand already owns the drag.
                if (isLeftPressed)
                {
                    return;
                }

                // A repeated press while already dragging keeps the original anchor point and
                // value.
                if (!isRightPressed)
                {
                    Vector3 pointerPos = Vector3.zero;
                    Vector3 pointerForward = Vector3.zero;
                    // A controller takes precedence over a hand ray; its position is then read
                    // from the VRSystem pointer, not from inInfo.
                    if (null != inInfo.RightControl.controlManager)
                    {
                        pointerPos = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        pointerForward = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        pointerPos = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        pointerForward = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        // With no input source there is no ray to cast, so no drag starts.
                        Debug.LogError("[PDSVertScrollBarHelper][OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    Vector3 intersectPoint;
                    // If the ray misses the plane, the press is ignored and the flag stays false,
                    // although isUseHandTracking has already been updated.
                    if (IsRayIntersectWithPlane(pointerPos, pointerForward,
                        transform.position, -transform.forward, out intersectPoint))
                    {
                        startToScrollPoint = intersectPoint;
                        startToScrollScrollBarValue = uGuiScrollBar.value;
                        isRightPressed = true;
                    }
                }
            }
            else if (CommonComponent.Hand.LEFT == inHand)
            {
                if (isRightPressed)
                {
                    return;
                }

                if (!isLeftPressed)
                {
                    Vector3 pointerPos = Vector3.zero;
                    Vector3 pointerForward = Vector3.zero;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        pointerPos = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        pointerForward = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        pointerPos = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        pointerForward = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[PDSVertScrollBarHelper][OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    Vector3 intersectPoint;
                    if (IsRayIntersectWithPlane(pointerPos, pointerForward,
                        transform.position, -transform.forward, out intersectPoint))
                    {
                        startToScrollPoint = intersectPoint;
                        startToScrollScrollBarValue = uGuiScrollBar.value;
                        isLeftPressed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the released hand's flag, so releasing the hand that is not dragging leaves
        /// the drag running.
        /// </summary>
        public void OnPressUpNoMatterHovering(CommonComponent.Hand inHand)
        {
            if (CommonComponent.Hand.LEFT == inHand)
            {
                isLeftPressed = false;
            }
            else if (inHand == CommonComponent.Hand.RIGHT)
            {
                isRightPressed = false;
            }
        }

        /// <summary>
        /// Right is checked first, but the two flags are never set together, so the order only
        /// matters for readability.
        /// </summary>
        private void Update()
        {
            if (isRightPressed)
            {
                float diffVal = CalcControllerScrollDiffValue(Hand.RIGHT, isUseHandTracking);
                // Example: a press with the hit at y 1.20 and value 0.30, and a collider spanning
                // y 1.00 to 1.50; moving the hit to y 1.30 gives 0.10 / 0.50 = 0.20, so the value
                // becomes 0.50. Moving down gives a negative difference.
                uGuiScrollBar.value = startToScrollScrollBarValue + diffVal;
            }
            else if (isLeftPressed)
            {
                float diffVal = CalcControllerScrollDiffValue(Hand.LEFT, isUseHandTracking);
                uGuiScrollBar.value = startToScrollScrollBarValue + diffVal;
            }
        }

        /// <summary>
        /// Returns the drag distance as a fraction of the collider height; if the ray no longer
        /// hits the plane it returns 0, which puts the value back to the one captured at press.
        /// </summary>
        private float CalcControllerScrollDiffValue(Hand inHand, bool inIsUseHandTracking)
        {
            float colliderHighPos = scrollerCollider.bounds.max.y;
            float colliderLowPos = scrollerCollider.bounds.min.y;

            float movedValue = 0.0f;

            Vector3 pointerPos = Vector3.zero;
            Vector3 pointerForward = Vector3.zero;
            // Here hand-tracking rays are read from the HandTrackingSystem singleton rather than
            // from the InputInfo that OnPressDown used.
            if (CommonComponent.Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    pointerPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    pointerForward = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    pointerPos = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    pointerForward = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (CommonComponent.Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    pointerPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    pointerForward = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    pointerPos = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    pointerForward = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 intersectPoint;
            if (IsRayIntersectWithPlane(pointerPos, pointerForward,
                transform.position, -transform.forward, out intersectPoint))
            {
                // Only world y is compared, so sideways pointer motion has no effect, and the tilt
                // of the plane is not taken into account.
                movedValue = (intersectPoint.y - startToScrollPoint.y) / (colliderHighPos - colliderLowPos);
            }

            return movedValue;
        }

        /// <summary>
        /// Unity's Plane.Raycast reports false when the ray is parallel to the plane or the hit
        /// lies behind the ray origin; the out point is then zero.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);

            float enter = 0.0f;

            if (plane.Raycast(ray, out enter))
            {
                //Get the point that is clicked
                outIntersectPoint = ray.GetPoint(enter);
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
