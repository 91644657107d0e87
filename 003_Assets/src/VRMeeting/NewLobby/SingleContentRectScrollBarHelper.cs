/*
 * Drives a scroll bar that moves one content RectTransform along a single axis. A pointer press, a
 * drag or the step buttons each produce a normalized value, which SetScrollValue clamps to 0–1.
 * The clamped value places the slider between two marker transforms and shifts the content's
 * anchored position within the range allowed by the scroll area. A drag starts in
 * OnSingleHandButtonPressDown. Update then tracks either the hand-tracking ray or the controller
 * pointer for the pressing hand, intersecting it with the bar's plane each frame until that hand
 * releases. RefreshScrollBar resets to the start and shows the bar, its colliders and its mask
 * only when the content is larger than the area.
 */
using UnityEngine;

using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Scroll bar helper for single content rect
    /// </summary>
    public class SingleContentRectScrollBarHelper : IScrollBarHelper
    {
        /// <summary>
        /// Chooses which axis, x or y, every position calculation below uses.
        /// </summary>
        [SerializeField] protected ScrollBarDirection direction = ScrollBarDirection.Vertical;

        [SerializeField] private GameObject slider;
        [SerializeField] private GameObject rootRect;
        /// <summary>
        /// The local positions of these two markers define scroll value 0 and scroll value 1 along
        /// the chosen axis.
        /// </summary>
        [SerializeField] private Transform initValueTransformMarker;
        [SerializeField] private Transform endValueTransformMarker;
        [SerializeField] private Transform rootTransform;

        [SerializeField] private ScrollBarButtonHelper scrollBarButtonHelper;

        [SerializeField] protected RectTransform scrollAreaRect;
        [SerializeField] protected RectTransform contentRect;
        /// <summary>
        /// Used only by the vertical branch of MoveScrollContent; the horizontal branch derives its
        /// range from the content width.
        /// </summary>
        [SerializeField] protected float contentStartPosOffset;
        [SerializeField] protected float contentEndPosOffset;

        /// <summary>
        /// The collider of the scroll bar.
        /// </summary>
        [SerializeField] protected Collider triggerCollider;

        /// <summary>
        /// The collider of the scroll area.
        /// </summary>
        [SerializeField] protected Collider scrollAreaCollider;

        [SerializeField] protected float scrollAreaHeight;

        /// <summary>
        /// The hand that started the current drag; Update and OnSingleHandButtonPressUp track and
        /// release only this hand.
        /// </summary>
        private Hand controlHand = Hand.RIGHT;
        /// <summary>
        /// Normalized position, kept within 0–1 by SetScrollValue.
        /// </summary>
        protected float scrollValue;

        private float totalLength = 1;

        private bool isPressing = false;

        [SerializeField] protected bool scrollBarEnable = true;

        [SerializeField] protected GameObject scrollBarBGObj;

        [SerializeField] protected GameObject scrollViewMask;

        private Vector3 controllerPointerDir = Vector3.zero;
        private Vector3 controllerPos = Vector3.zero;

        public enum ScrollBarDirection
        {
            Vertical,
            Horizontal
        }

        private void Awake()
        {
            switch (direction)
            {
                case ScrollBarDirection.Vertical:
                    // The marker distance is divided by the root's scale on that axis, e.g.
                    // markers 0.2 apart under a root scaled 0.5 give 0.4.
                    totalLength = Mathf.Abs((endValueTransformMarker.localPosition.y - initValueTransformMarker.localPosition.y) / rootTransform.localScale.y);
                    break;
                case ScrollBarDirection.Horizontal:
                    totalLength = Mathf.Abs((endValueTransformMarker.localPosition.x - initValueTransformMarker.localPosition.x) / rootTransform.localScale.x);
                    break;
                default:
                    Debug.LogError($"[SingleContentRectScrollBarHelper][Awake] Unknown scroll direction, value : {direction.ToString()}");
                    break;
            }
        }

        public void OnSingleHandButtonPressDown(Hand inHand, CommonComponent.InputInfo inInfo)
        {
            controlHand = inHand;
            isPressing = true;

            CommonComponent.ControllerInfo controlInfo = MenuUtil.GetControlOfHand(inHand, inInfo);

            // Without a raycast hit there is no point to map, so the press is dropped and no drag
            // starts.
            if (!controlInfo.raycastHit.HasValue)
            {
                Debug.LogError("[SingleContentRectScrollBarHelper][OnSingleHandButtonPressDown] Unable to get controller info");
                isPressing = false;
                return;
            }

            Vector3 pointInWorld = controlInfo.raycastHit.Value.point;
            Vector3 pointInLocal = this.transform.InverseTransformPoint(pointInWorld);
            float value = 0;

            switch (direction)
            {
                case ScrollBarDirection.Vertical:
                    // Maps the hit onto the marker span, e.g. start y -0.5, end y 0.5 and a hit at
                    // 0.1 give 0.6. Points beyond the markers give values outside 0–1, which
                    // SetScrollValue clamps.
                    value = (pointInLocal.y - initValueTransformMarker.localPosition.y) / (endValueTransformMarker.localPosition.y - initValueTransformMarker.localPosition.y);
                    break;
                case ScrollBarDirection.Horizontal:
                    value = (pointInLocal.x - initValueTransformMarker.localPosition.x) / (endValueTransformMarker.localPosition.x - initValueTransformMarker.localPosition.x);
                    break;
                default:
                    Debug.LogError($"[SingleContentRectScrollBarHelper][OnSingleHandButtonPressDown] Unknown scroll direction, value : {direction.ToString()}");
                    break;
            }

            SetScrollValue(value);
        }

        public override void SetScrollValue(float inVal)
        {
            scrollValue = inVal;
            // Clamping here covers every caller: press, drag, the step buttons and
            // RefreshScrollBar.
            if (scrollValue < 0)
            {
                scrollValue = 0;
            }
            else if (scrollValue > 1)
            {
                scrollValue = 1;
            }

            // The slider moves first, then the content follows the same clamped value.
            SetSliderPos(scrollValue);
            MoveScrollContent();
        }

        public override float GetScrollValue()
        {
            return scrollValue;
        }

        private void SetSliderPos(float inValue)
        {
            if (null != endValueTransformMarker && null != initValueTransformMarker)
            {
                switch (direction)
                {
                    case ScrollBarDirection.Vertical:
                        // Linear interpolation between the markers, e.g. value 0.25 with start y 0
                        // and end y 2 puts the slider at y 0.5.
                        float yVal = inValue * (endValueTransformMarker.localPosition.y - initValueTransformMarker.localPosition.y) + initValueTransformMarker.localPosition.y;
                        slider.transform.localPosition = new Vector3(slider.transform.localPosition.x, yVal, slider.transform.localPosition.z);
                        break;
                    case ScrollBarDirection.Horizontal:
                        float xVal = inValue * (endValueTransformMarker.localPosition.x - initValueTransformMarker.localPosition.x) + initValueTransformMarker.localPosition.x;
                        slider.transform.localPosition = new Vector3(xVal, slider.transform.localPosition.y, slider.transform.localPosition.z);
                        break;
                    default:
                        Debug.LogError($"[SingleContentRectScrollBarHelper][SetSliderPos] Unknown scroll direction, value : {direction.ToString()}");
                        break;
                }
            }
            else
            {
                Debug.LogError("[SetSliderPos] One of the marker is null");
            }
        }

        protected virtual void MoveScrollContent()
        {
            switch (direction)
            {
                case ScrollBarDirection.Vertical:
                    // When the content fits inside the area, its position is left unchanged.
                    if (contentRect.sizeDelta.y > scrollAreaRect.sizeDelta.y)
                    {
                        float scrollStartPos = contentStartPosOffset;
                        // E.g. content 1000 tall, area 400 and zero offsets give a range of 0 to
                        // 600, so value 0.5 moves the content to y 300.
                        float scrollEndPos = contentRect.sizeDelta.y - scrollAreaRect.sizeDelta.y + contentEndPosOffset;
                        float moveTo = scrollValue * (scrollEndPos - scrollStartPos) + scrollStartPos;

                        contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, moveTo);
                    }
                    break;
                case ScrollBarDirection.Horizontal:
                    if (contentRect.sizeDelta.x > scrollAreaRect.sizeDelta.x)
                    {
                        // E.g. content 1000 wide and area 400 give -500 to 100, so value 0.5 moves
                        // the content to x -200.
                        float scrollStartPos = -(contentRect.sizeDelta.x / 2f);
                        float scrollEndPos = (contentRect.sizeDelta.x / 2f) - scrollAreaRect.sizeDelta.x;
                        float moveTo = scrollValue * (scrollEndPos - scrollStartPos) + scrollStartPos;

                        contentRect.anchoredPosition = new Vector2(moveTo, contentRect.anchoredPosition.y);
                    }
                    break;
                default:
                    Debug.LogError($"[SingleContentRectScrollBarHelper][MoveScrollContent] Unknown scroll direction, value : {direction.ToString()}");
                    break;
            }
        }

        /// <summary>
        /// Virtual so a subclass can report a different height; RefreshScrollBar uses it for the
        /// vertical fit test.
        /// </summary>
        protected virtual float ContentRectHeight => contentRect.sizeDelta.y;
        public float ScrollAreaHeight => scrollAreaHeight;
        public bool IsScrollBarEnable => scrollBarEnable;

        void Update()
        {
            if (isPressing)
            {
                // Hand-tracking rays take priority whenever either hand is detected, even if the
                // drag began with a controller.
                bool isHandTracking = HandTrackingSystem.instance.RightHandManager.IsHandDetected || HandTrackingSystem.instance.LeftHandManager.IsHandDetected;
                Transform controllerTransform = isHandTracking ? GetHandTrackingRayTransform() : GetControllerPointerTransform();
                // With no ray transform the frame is skipped and the drag stays active, because
                // the release check below is also skipped.
                if (controllerTransform == null)
                {
                    return;
                }

                controllerPos = controllerTransform.position;
                controllerPointerDir = controllerTransform.forward;

                Vector3 RaycastWorldSpace = Vector3.zero;
                // Intersects the pointer ray with the plane through the bar's origin that faces
                // back along -forward, then maps that point the same way as the press handler.
                if (IsRayIntersectWithPlane(controllerPos, controllerPointerDir, this.transform.position, -this.transform.forward, out RaycastWorldSpace))
                {
                    Vector3 pointInLocal = this.transform.InverseTransformPoint(RaycastWorldSpace);
                    float value = 0;

                    switch (direction)
                    {
                        case ScrollBarDirection.Vertical:
                            value = (pointInLocal.y - initValueTransformMarker.localPosition.y) / (endValueTransformMarker.localPosition.y - initValueTransformMarker.localPosition.y);
                            break;
                        case ScrollBarDirection.Horizontal:
                            value = (pointInLocal.x - initValueTransformMarker.localPosition.x) / (endValueTransformMarker.localPosition.x - initValueTransformMarker.localPosition.x);
                            break;
                    }

                    SetScrollValue(value);
                }

                // The drag ends on a pinch release or a trigger release of the pressing hand,
                // depending on the current input mode.
                if ((isHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(controlHand)) ||
                    (!isHandTracking && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, controlHand)))
                {
                    isPressing = false;
                }
            }
        }

        private Transform GetControllerPointerTransform()
        {
            IControllerManager controlMgr = null;
            if (Hand.LEFT == controlHand)
            {
                controlMgr = CommonComponent.VRSystem.instance.LeftControllerManager;
            }
            else if (Hand.RIGHT == controlHand)
            {
                controlMgr = CommonComponent.VRSystem.instance.RightControllerManager;
            }

            if (null != controlMgr)
            {
                if (null != controlMgr.Pointer)
                {
                    return controlMgr.Pointer.pointer.transform;
                }
                else
                {
                    Debug.LogError("[GetControllerTransform] The pointer is null");
                }
            }
            else
            {
                Debug.LogError("[GetControllerTransform] The controller manager is null");
            }

            return null;
        }

        private Transform GetHandTrackingRayTransform()
        {
            IHandTrackingHandManager controlMgr = null;
            if (Hand.LEFT == controlHand)
            {
                controlMgr = HandTrackingSystem.instance.LeftHandManager;
            }
            else if (Hand.RIGHT == controlHand)
            {
                controlMgr = HandTrackingSystem.instance.RightHandManager;
            }

            if (null != controlMgr)
            {
                if (null != controlMgr.HandRayObj)
                {
                    return controlMgr.HandRayObj.transform;
                }
                else
                {
                    Debug.LogError("[GetHandTrackingRayTransform] The HandRayObj is null");
                }
            }
            else
            {
                Debug.LogError("[GetHandTrackingRayTransform] The HandTrackingHandManager is null");
            }

            return null;
        }

        public void OnSingleHandButtonPressUp(Hand inHand, CommonComponent.InputInfo inInfo)
        {
            // A release from the other hand does not end the drag.
            if (controlHand == inHand)
            {
                isPressing = false;
            }
        }

        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);
            float distance = 0;
            // Plane.Raycast fails when the ray is parallel to the plane or the plane lies behind
            // the ray origin; the caller then skips updating the value for that frame.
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

        public void OnScrollUpBtnClick()
        {
            // Each button click moves by one tenth of the full range, and the result is clamped at
            // the ends.
            float targetValue = scrollValue - 0.1f;
            SetScrollValue(targetValue);
        }

        public void OnScrollDownBtnClick()
        {
            float targetValue = scrollValue + 0.1f;
            SetScrollValue(targetValue);
        }

        public void RefreshScrollBar()
        {
            // Always returns to the start, even when the helper below is missing.
            SetScrollValue(0);
            // Without a button helper, the enable flag and the visibility of the colliders,
            // background and mask are left as they were.
            if (scrollBarButtonHelper != null)
            {
                scrollBarButtonHelper.RefreshScrollButton();
                // The bar is enabled only when the content overflows the area on the active axis.
                scrollBarEnable = direction == ScrollBarDirection.Horizontal
                    ? contentRect.sizeDelta.x > scrollAreaRect.sizeDelta.x
                    : ContentRectHeight > scrollAreaRect.sizeDelta.y;
                scrollBarButtonHelper.SetActive(scrollBarEnable);

                //As newly created content is not in the interactive layer, it won't pass UI.BaseWidget.GetRaycastTargetObject check for now. Update to make sure the collider is enabled/disabled accordingly for now.
                if (scrollAreaCollider != null)
                {
                    scrollAreaCollider.gameObject.SetActive(scrollBarEnable);
                }

                if (scrollBarBGObj != null)
                {
                    scrollBarBGObj.SetActive(scrollBarEnable);
                }

                if (scrollViewMask != null)
                {
                    // When the content fits, both the Mask and its Image are disabled, so the
                    // content is shown unclipped.
                    UnityEngine.UI.Mask maskComponent = scrollViewMask.GetComponent<UnityEngine.UI.Mask>();
                    if (maskComponent != null)
                    {
                        maskComponent.enabled = scrollBarEnable;
                    }

                    UnityEngine.UI.Image maskImage = scrollViewMask.GetComponent<UnityEngine.UI.Image>();
                    if (maskImage != null)
                    {
                        maskImage.enabled = scrollBarEnable;
                    }
                }
            }
        }

        public void SetEnable(bool isEnable)
        {
            // Only toggles colliders and buttons; a drag already in progress keeps running in
            // Update.
            if (null != triggerCollider)
            {
                triggerCollider.enabled = isEnable;
            }

            if (scrollBarButtonHelper != null)
            {
                scrollBarButtonHelper.SetEnable(isEnable);
            }

            if (scrollAreaCollider != null)
            {
                scrollAreaCollider.enabled = isEnable;
            }
        }
    }
}
