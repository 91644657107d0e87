/*
 * Maps a pointer press and drag on a UI Slider to vertical movement, working in the slider's own
 * local space. A press from the HoverInteractable casts the hand's ray onto the slider's plane,
 * converts the hit to local coordinates and sets normalizedValue from its local Y between the
 * collider's local Y limits. Each Update adds the local-Y travel since the press, as a fraction of
 * that span, to the press-time normalized value. The drag ends on trigger release, or on pinch
 * release under hand tracking. IsDragging exposes whether either hand is dragging.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace VRMeeting.ScreenCapture
{
    public class ScreenCaptureFovVerticalScrollBarHelper : MonoBehaviour
    {
        /// <summary>
        /// The Slider, BoxCollider and HoverInteractable are each fetched from this GameObject once
        /// and then cached.
        /// </summary>
        private Slider selfSliderCache;
        private Slider selfSlider
        {
            get
            {
                return selfSliderCache ?? (selfSliderCache = GetComponent<Slider>());
            }
        }
        private BoxCollider selfColliderCache;
        private BoxCollider selfCollider
        {
            get
            {
                return selfColliderCache ?? (selfColliderCache = GetComponent<BoxCollider>());
            }
        }
        private HoverInteractable selfInteractableCache;
        private HoverInteractable selfInteractable
        {
            get
            {
                return selfInteractableCache ?? (selfInteractableCache = GetComponent<HoverInteractable>());
            }
        }

        /// <summary>
        /// At most one flag is set at a time, because a press is refused while the other hand
        /// drags.
        /// </summary>
        private bool isRightPressed = false;
        private bool isLeftPressed = false;
        private bool isUseHandTracking = false;

        /// <summary>
        /// The press-time hit is kept in local space, together with the normalized value it
        /// produced, as the base for each frame's drag.
        /// </summary>
        private Vector3 scrollStartLocalPoint = Vector3.zero;
        private float scrollStartNormalValue;

        void Start()
        {
            selfInteractable.buttonPressDownEvents.AsObservable().Subscribe(x =>
            {
                OnPressDown(x.Item1, x.Item2);
            });
        }

        public bool IsDragging()
        {
            return isRightPressed || isLeftPressed;
        }

        /// <summary>
        /// Refuses a press from the second hand during a drag, and returns silently when the
        /// pressing side has no controller or hand manager.
        /// </summary>
        void OnPressDown(Hand inHand, InputInfo inInfo)
        {
            bool isRightCtrlManagerNull = null == inInfo.RightControl.controlManager;
            bool isLeftCtrlManagerNull = null == inInfo.LeftControl.controlManager;
            bool isRightHandManagerNull = null == inInfo.RightControl.handManager;
            bool isLeftHandManagerNull = null == inInfo.LeftControl.handManager;

            bool isReqRightPress = Hand.RIGHT == inHand;
            bool isReqLeftPress = Hand.LEFT == inHand;

            if ((isReqRightPress && isLeftPressed) || (isReqLeftPress && isRightPressed)) return;           // if another controller/hand pressed already, skip

            bool isManagerNull = (isReqRightPress && isRightCtrlManagerNull && isRightHandManagerNull) ||
                                 (isReqLeftPress && isLeftCtrlManagerNull && isLeftHandManagerNull);
            if (isManagerNull)
            {
                return;
            }

            isUseHandTracking = (isReqRightPress && isRightHandManagerNull == false) ||
                                (isReqLeftPress && isLeftHandManagerNull == false);

            // The same hand-tracking choice picks the ray here and during the drag, so both use
            // the same source.
            Transform rayTrans = GetControlTrans(inHand, isUseHandTracking);
            if (IsRayIntersectWithPlane(rayTrans, transform.position, -transform.forward, out Vector3 intersectionPoint) == false)        // if not intersected with scrollbar, skip
            {
                return;
            }

            // Converting to local space makes the vertical position independent of how the slider
            // is rotated in the world.
            Vector3 intersectionPointOnSecondaryPlane = transform.InverseTransformPoint(intersectionPoint);
            var (localBoundMin, localBoundMax) = GetBoundsLocalMinAndMaxVectorComponents();
            // With local limits -0.5..0.5 and a hit at local y 0.1, the slider's normalizedValue
            // becomes 0.6.
            float lerpPercentage = Mathf.InverseLerp(localBoundMin, localBoundMax, intersectionPointOnSecondaryPlane.y);
            selfSlider.normalizedValue = lerpPercentage;
            scrollStartLocalPoint = intersectionPointOnSecondaryPlane;
            scrollStartNormalValue = lerpPercentage;

            // Dragging starts only after a successful hit, since every earlier return skips these
            // lines.
            if (isReqRightPress && isRightPressed == false) isRightPressed = true;
            if (isReqLeftPress && isLeftPressed == false) isLeftPressed = true;
        }

        void Update()
        {
            // The right hand is served first, and ref lets the handler clear whichever flag was
            // passed in.
            if (isRightPressed)
            {
                HandlePressDown(Hand.RIGHT, ref isRightPressed);
            }
            else if (isLeftPressed)
            {
                HandlePressDown(Hand.LEFT, ref isLeftPressed);
            }
        }

        void HandlePressDown(Hand hand, ref bool isPressed)
        {
            float scrollNormalDelta = CalcScrollNormalDelta(hand, isUseHandTracking);
            // The delta is added to the press-time value rather than accumulated. The slider's
            // normalizedValue setter clamps the result to its range.
            selfSlider.normalizedValue = scrollStartNormalValue + scrollNormalDelta;
            if ((isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(hand)) ||
                VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, hand))
            {
                isPressed = false;
            }
        }

        /// <summary>
        /// Returns (current local y − start local y) / (max − min). Starting at 0.6 with limits
        /// -0.5..0.5, moving from y 0.1 to 0.3 gives 0.2, so the value becomes 0.8. A missed ray
        /// returns 0 and restores the start value.
        /// </summary>
        float CalcScrollNormalDelta(Hand hand, bool useHandTracking)
        {
            var (localBoundMin, localBoundMax) = GetBoundsLocalMinAndMaxVectorComponents();
            float normalizedOffset = 0f;

            Transform rayTrans = GetControlTrans(hand, useHandTracking);
            bool isIntersected = IsRayIntersectWithPlane(rayTrans, transform.position, -transform.forward, out Vector3 intersectionPoint);
            if (isIntersected)
            {
                float intersectionPointOnPrimaryPlane = transform.InverseTransformPoint(intersectionPoint).y;
                normalizedOffset = (intersectionPointOnPrimaryPlane - scrollStartLocalPoint.y) / (localBoundMax - localBoundMin);
            }
            return normalizedOffset;
        }

        (float, float) GetBoundsLocalMinAndMaxVectorComponents()
        {
            // The world bounds' lowest and highest points along world Y through its center are
            // converted into this transform's local space, and their local y values are returned
            // as (min, max).
            var bounds = selfCollider.bounds;
            Vector3 yAxisMinWorldPosition = bounds.center - new Vector3(0, bounds.extents.y, 0);
            Vector3 yAxisMaxWorldPosition = bounds.center + new Vector3(0, bounds.extents.y, 0);
            Vector3 yAxisMinLocalPosition = transform.InverseTransformPoint(yAxisMinWorldPosition);
            Vector3 yAxisMaxLocalPosition = transform.InverseTransformPoint(yAxisMaxWorldPosition);
            return (yAxisMinLocalPosition.y, yAxisMaxLocalPosition.y);
        }

        bool IsRayIntersectWithPlane(Transform rayTrans, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(rayTrans.position, rayTrans.forward);
            // The raycast fails for a ray parallel to the plane or pointing away from it. The out
            // point is then the zero vector.
            bool isIntersected = plane.Raycast(ray, out float enter);
            if (isIntersected)
            {
                outIntersectPoint = ray.GetPoint(enter);
                return true;
            }
            outIntersectPoint = Vector3.zero;
            return false;
        }

        Transform GetControlTrans(Hand hand, bool useHandTracking)
        {
            // Any value other than LEFT or RIGHT yields null.
            Transform controlTrans = hand switch
            {
                Hand.LEFT => useHandTracking ? GetHandRay_L() : GetControllerPointer_L(),
                Hand.RIGHT => useHandTracking ? GetHandRay_R() : GetControllerPointer_R(),
                _ => null,
            };
            return controlTrans;
        }

        Transform GetHandRay_L() { return HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform; }
        Transform GetHandRay_R() { return HandTrackingSystem.instance.RightHandManager.HandRayObj.transform; }
        Transform GetControllerPointer_L() { return VRSystem.instance.LeftControllerManager.Pointer.pointer.transform; }
        Transform GetControllerPointer_R() { return VRSystem.instance.RightControllerManager.Pointer.pointer.transform; }
    }

}
