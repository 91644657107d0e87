/*
 * Turns a pointer press and drag on a UI Slider into horizontal slider movement by casting the
 * pressing hand's ray against the slider's plane. A press event from the HoverInteractable jumps
 * the slider to the hit point and records that point and value. Each Update then moves the value
 * by the ray's horizontal travel since the press, measured as a fraction of the collider's world
 * width. The drag ends on trigger release, or on pinch release under hand tracking. Only one hand
 * can drag at a time.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace VRMeeting.ScreenCapture
{
    public class ScreenCaptureFovScrollBarHelper : MonoBehaviour
    {
        /// <summary>
        /// The Slider, BoxCollider and HoverInteractable are each fetched from this GameObject on
        /// first use and then cached.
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
        /// The press check rejects the other hand while one is dragging, so at most one of these
        /// flags is set.
        /// </summary>
        private bool isRightPressed = false;
        private bool isLeftPressed = false;
        private bool isUseHandTracking = false;

        /// <summary>
        /// The start value is in the slider's value units. The start point is the world-space hit
        /// at press time, and each frame's delta is measured from it.
        /// </summary>
        private float scrollbarStartValue = 0f;
        private Vector3 scrollStartPoint3D = Vector3.zero;

        void Start()
        {
            selfInteractable.buttonPressDownEvents.AsObservable().Subscribe(x =>
            {
                OnPressDown(x.Item1, x.Item2);
            });
        }

        /// <summary>
        /// Ignores a press while the other hand is dragging, and logs an error and returns if the
        /// pressing side has neither a controller manager nor a hand manager.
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
                Debug.LogError("[ScreenCaptureFovScrollBarHelper][OnPressDown] Both controlManager and handManager are null");
                return;
            }

            isUseHandTracking = (isReqRightPress && isRightHandManagerNull == false) ||
                                (isReqLeftPress && isLeftHandManagerNull == false);

            // At press time the hand ray is used only when no controller manager is present.
            // Otherwise the controller's pointer is used.
            Transform rayTrans = inHand switch
            {
                Hand.LEFT => isLeftCtrlManagerNull ? GetHandRay_L() : GetControllerPointer_L(),
                Hand.RIGHT => isRightCtrlManagerNull ? GetHandRay_R() : GetControllerPointer_R(),
                _ => null,
            };
            Vector3 intersectionCenter;
            // The plane passes through the slider's position with its normal facing back along
            // -forward. A press whose ray misses it changes nothing.
            if (IsRayIntersectWithPlane(rayTrans, transform.position, -transform.forward, out intersectionCenter) == false)        // if not intersected with scrollbar, skip
            {
                return;
            }

            // Only world X is read, so the mapping follows the slider only while its length runs
            // along world X.
            float boundMax = selfCollider.bounds.max.x;
            float boundMin = selfCollider.bounds.min.x;
            float scrollbarSign = Mathf.Sign(Vector3.Dot(transform.forward, Vector3.forward));
            // InverseLerp from max to min gives 0 at the right edge and 1 at the left. With bounds
            // -0.5..0.5 and a hit at x 0.25, percentage is 0.25. When the slider faces world +Z
            // the value is flipped to 0.75, and when it faces -Z it stays 0.25.
            float percentage = Mathf.InverseLerp(boundMax, boundMin, intersectionCenter.x);
            float normalizedValue = scrollbarSign >= 0f ? 1f - percentage : percentage;
            selfSlider.normalizedValue = normalizedValue;
            scrollStartPoint3D = intersectionCenter;
            scrollbarStartValue = selfSlider.value;

            // The flag is set last, so a press that returned early never starts a drag.
            if (isReqRightPress && isRightPressed == false) isRightPressed = true;
            if (isReqLeftPress && isLeftPressed == false) isLeftPressed = true;
        }

        void Update()
        {
            // The right hand is checked first, and the ref argument lets HandlePressDown clear the
            // matching flag.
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
            // The value is recomputed from the press-time value every frame, not accumulated, so
            // it cannot drift.
            float scrollDelta = CalcScrollDelta(hand, isUseHandTracking);
            selfSlider.value = scrollbarStartValue + scrollDelta;
            if ((isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(hand)) ||
                VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, hand))
            {
                isPressed = false;
            }
        }

        /// <summary>
        /// Computes sign × (hit x − start x) / collider width. For example, a width of 1 and a move
        /// from x 0.0 to 0.2 on a +Z-facing slider gives 0.2. A missed ray returns 0, which puts
        /// the slider back at its press-time value.
        /// </summary>
        float CalcScrollDelta(Hand hand, bool useHandTracking)
        {
            var bounds = selfCollider.bounds;
            float boundMax = bounds.max.x;
            float boundMin = bounds.min.x;
            float normalizedOffset = 0f;

            Transform rayTrans = hand switch
            {
                Hand.LEFT => useHandTracking ? GetHandRay_L() : GetControllerPointer_L(),
                Hand.RIGHT => useHandTracking ? GetHandRay_R() : GetControllerPointer_R(),
                _ => null,
            };
            Vector3 intersectionCenter;
            bool isIntersected = IsRayIntersectWithPlane(rayTrans, transform.position, -transform.forward, out intersectionCenter);
            if (isIntersected)
            {
                float scrollbarSign = Mathf.Sign(Vector3.Dot(transform.forward, Vector3.forward));
                normalizedOffset = scrollbarSign * (intersectionCenter.x - scrollStartPoint3D.x) / (boundMax - boundMin);
            }
            return normalizedOffset;
        }

        bool IsRayIntersectWithPlane(Transform rayTrans, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(rayTrans.position, rayTrans.forward);
            // Plane.Raycast returns false when the ray is parallel to the plane or points away
            // from it, and the out point is then the zero vector.
            bool isIntersected = plane.Raycast(ray, out float enter);
            if (isIntersected)
            {
                outIntersectPoint = ray.GetPoint(enter);
                return true;
            }
            outIntersectPoint = Vector3.zero;
            return false;
        }

        Transform GetHandRay_L() { return HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform; }
        Transform GetHandRay_R() { return HandTrackingSystem.instance.RightHandManager.HandRayObj.transform; }
        Transform GetControllerPointer_L() { return VRSystem.instance.LeftControllerManager.Pointer.pointer.transform; }
        Transform GetControllerPointer_R() { return VRSystem.instance.RightControllerManager.Pointer.pointer.transform; }
    }

}
