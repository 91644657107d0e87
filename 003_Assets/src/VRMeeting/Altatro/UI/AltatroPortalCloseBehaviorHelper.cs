/*
 * Lets the user close a portal by grabbing its ring with one hand, via the tracked hand ray or the
 * controller pointer, and dragging toward the center, which scrubs a close animation. On press the
 * ray is intersected with the ring plane and the hit's distance from the center is stored; each
 * Update re-intersects and sets ratio to current distance over press distance, clamped to 0..1,
 * holding the animation at length × (1 − ratio). Falling below closeThreshold plays the rest
 * forward and, after it stops, raises events that hide the portal and show its pod or close the
 * super-app portal, while releasing plays it backward and re-enables colliders and menu buttons.
 * Only one hand can hold the ring at a time, and the hover helper supplies the intersection math
 * and reads the pressed flags. Awake removes the component unless SocialManager reports the
 * current room's creator as the signed-in account.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Portal.Menu;
using VRMeeting.Altatro.Events;
using VRMeeting.Events;

namespace VRMeeting.Altatro.UI
{
    public class AltatroPortalCloseBehaviorHelper : MonoBehaviour
    {
        [SerializeField] private AltatroDestSelectionMenuView selectionMenuView;
        /// <summary>
        /// When set, a completed close hides this portal and shows its parent pod.
        /// </summary>
        [SerializeField] private AltatroPortalTransitionHelper portalController;
        /// <summary>
        /// When set, a completed close raises the super-app close event; if both controllers are
        /// set, both sets of events fire.
        /// </summary>
        [SerializeField] private AltatroSuperAppPortalController superAppPortalController;
        /// <summary>
        /// Supplies the ray-plane intersection used on every press and every held frame.
        /// </summary>
        [SerializeField] private AltatroPortalRingHoverBehaviorHelper ringHoverHelper;
        [SerializeField] private Animation closeAnimation;
        [SerializeField] private string closeAnimationName;
        [SerializeField] private Transform centerPivot;
        /// <summary>
        /// Fallback press radius, used only when radiusWhenPressed is negative.
        /// </summary>
        [SerializeField] private float ringRadius;
        [SerializeField] private Transform closeHintArrowsRoot;
        [SerializeField] private Collider[] collidersToDisableWhenStartClose;
        [SerializeField] private Collider centerPortalPreviewCollider;
        /// <summary>
        /// Ratio below which the close is committed; with 0.5, a grab pressed 0.4 from the center
        /// closes once dragged under 0.2.
        /// </summary>
        [SerializeField] private float closeThreshold = 0.5f;

        #region runtime use
        private bool isRightHandPressed = false;
        /// <summary>
        /// Read each frame by the hover helper to hide its grab icon during a drag.
        /// </summary>
        public bool IsRightHandPressed
        {
            get { return isRightHandPressed; }
        }

        private bool isLeftHandPressed = false;
        public bool IsLeftHandPressed
        {
            get { return isLeftHandPressed; }
        }

        /// <summary>
        /// Filled in Awake from the named clip, so closeAnimation must contain a clip called
        /// closeAnimationName.
        /// </summary>
        private float closeAnimLength = 0f;
        private AnimationClip closeAnimClip = null;

        /// <summary>
        /// Distance from the center to the grab point at press time, the denominator of the drag
        /// ratio; it keeps its prior value, initially 1, when the press ray misses the plane.
        /// </summary>
        private float radiusWhenPressed = 1f;

        private Vector3 initPressedPoint;

        /// <summary>
        /// Overwritten on press and on every held Update, from the hand ray when hand tracking is
        /// detected, otherwise from the controller pointer.
        /// </summary>
        private Vector3 pressedHandPosition;

        private Vector3 pressedHandDir;

        /// <summary>
        /// True from the commit until the close coroutine finishes; Update does nothing meanwhile.
        /// </summary>
        private bool isClosing = false;

        private Coroutine waitPortalCloseAnimThenCloseCoroutine = null;
        #endregion

        private void Awake()
        {
            closeAnimClip = closeAnimation.GetClip(closeAnimationName);
            closeAnimLength = closeAnimClip.length;

            bool isSignIn = false;
            // Check if VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator is current sign in account
            if (null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData) 
            {
                isSignIn = SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }

            // Destroy(this) removes only this component, at the end of the frame; it happens when
            // there is no room data or the creator is not the signed-in account.
            if(!isSignIn)
            {
                Destroy(this);
            }
        }

        public void OnPortalRingPress(Hand inHand, InputInfo inInfo)
        {
            Debug.Log($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] hand : {inHand}");
            // Each hand branch ignores the press while the other hand holds the ring, and a
            // repeated press of the same hand does nothing, so the start-grab event fires once per
            // grab.
            if (Hand.RIGHT == inHand)
            {
                if(isLeftHandPressed)
                {
                    Debug.Log($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] left hand already pressed, do nothing");
                    return;
                }

                if (!isRightHandPressed)
                {
                    isRightHandPressed = true;

                    EventBus.TriggerEvent(new AltatroPortalStartGrabRingEvent());

                    if(HandTrackingSystem.instance.IsDetectedHandTracking)
                    {
                        pressedHandPosition = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                        pressedHandDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                    }
                    else
                    {
                        pressedHandPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        pressedHandDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                    }

                    // Calculate pressed point with ray-plane intersection.
                    Vector3 pressedPoint = Vector3.zero;
                    // The plane passes through centerPivot with normal -forward; the hit's
                    // distance from the center becomes the reference radius for the drag ratio.
                    if (ringHoverHelper.IsRayIntersectWithPlane(pressedHandPosition, pressedHandDir, centerPivot.transform.position, -centerPivot.forward, out pressedPoint))
                    {
                        radiusWhenPressed = (centerPivot.transform.position - pressedPoint).magnitude;
                        Debug.Log($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] radiusWhenPressed : {radiusWhenPressed}");
                    }
                    else
                    {
                        Debug.LogError($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] Impossible situation, press on the ring but controller not point on the plane");
                    }

                    // While the ring is held the listed colliders and the destination menu's ring
                    // collider and buttons are off, so the ray cannot hit them; release turns them
                    // back on.
                    SetCollidersEnable(false);

                    if (null != selectionMenuView)
                    {
                        selectionMenuView.SetDestMenuRingColliderActive(false);
                        selectionMenuView.SetAllDestBtnsEnable(false);
                    }
                }
            }

            // Same steps as the right-hand branch, mirrored for the left hand.
            if (Hand.LEFT == inHand)
            {
                if(isRightHandPressed)
                {
                    Debug.Log($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] right hand already pressed, do nothing");
                    return;
                }
                if (!isLeftHandPressed)
                {
                    isLeftHandPressed = true;

                    EventBus.TriggerEvent(new AltatroPortalStartGrabRingEvent());

                    if (HandTrackingSystem.instance.IsDetectedHandTracking)
                    {
                        pressedHandPosition = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                        pressedHandDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                    }
                    else
                    {
                        pressedHandPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        pressedHandDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                    }

                    // Calculate pressed point with ray-plane intersection.
                    Vector3 pressedPoint = Vector3.zero;
                    if (ringHoverHelper.IsRayIntersectWithPlane(pressedHandPosition, pressedHandDir, centerPivot.transform.position, -centerPivot.forward, out pressedPoint))
                    {
                        radiusWhenPressed = (centerPivot.transform.position - pressedPoint).magnitude;
                        Debug.Log($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] radiusWhenPressed : {radiusWhenPressed}");
                    }
                    else
                    {
                        Debug.LogError($"[AltatroPortalCloseBehaviorHelper][OnPortalRingPress] Impossible situation, press on the ring but controller not point on the plane");
                    }

                    SetCollidersEnable(false);

                    if (null != selectionMenuView)
                    {
                        selectionMenuView.SetDestMenuRingColliderActive(false);
                        selectionMenuView.SetAllDestBtnsEnable(false);
                    }
                }
            }
        }

        // Dragging ring changes animation time
        private void Update()
        {
            if (!isRightHandPressed && !isLeftHandPressed)
            {
                return;
            }

            if(isClosing)
            {
                return;
            }

            // Right hand is checked first, though press handling keeps at most one flag set at a
            // time.
            if (isRightHandPressed)
            {
                if(HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    pressedHandPosition = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    pressedHandDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    pressedHandPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    pressedHandDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (isLeftHandPressed)
            {
                if (HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    pressedHandPosition = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    pressedHandDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    pressedHandPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    pressedHandDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 pointOnTheRing = Vector3.zero;
            // If the ray misses the plane, ratio stays 1 and pointOnTheRing stays zero, so this
            // frame cannot commit a close.
            float ratio = 1f;
            // Example: pressed 0.4 from the center and now at 0.3 gives ratio 0.75; with a 2 s
            // clip the animation is held at speed 0 at 2 × (1 − 0.75) = 0.5 s. Dragging outward
            // past the press radius clamps the ratio to 1, time 0.
            if (ringHoverHelper.IsRayIntersectWithPlane(pressedHandPosition, pressedHandDir, centerPivot.transform.position, -centerPivot.forward, out pointOnTheRing))
            {
                float diffKeepDragMagnitude = (pointOnTheRing - centerPivot.transform.position).magnitude;
                if (radiusWhenPressed < 0f)
                {
                    radiusWhenPressed = ringRadius;
                }
                ratio = diffKeepDragMagnitude / radiusWhenPressed;
                if (ratio > 1f)
                {
                    ratio = 1f;
                }
                if (ratio < 0f)
                {
                    ratio = 0f;
                }

                closeAnimation[closeAnimationName].speed = 0f;
                closeAnimation[closeAnimationName].time = closeAnimLength * (1f - ratio);
                closeAnimation.Play(closeAnimationName);
            }

            if (isRightHandPressed)
            {
                // Arrows follow the grab point before the threshold test, so they also update on
                // the commit frame.
                RotateArrows(pointOnTheRing, centerPivot.position);

                // Commit example: ratio 0.45 under threshold 0.5 resumes the clip at normal speed
                // from 0.55 of its length; the hand flag clears and the return skips the release
                // check, so no release event is raised and the colliders stay off.
                if (ratio < closeThreshold)
                {
                    isClosing = true;

                    isRightHandPressed = false;

                    // Complete the animation quickly
                    closeAnimation[closeAnimationName].speed = 1f;
                    closeAnimation[closeAnimationName].time = closeAnimLength * (1 - ratio);
                    closeAnimation.Play(closeAnimationName);

                    // Stopping any previous waiter first keeps a single close coroutine running.
                    if (null != waitPortalCloseAnimThenCloseCoroutine)
                    {
                        StopCoroutine(waitPortalCloseAnimThenCloseCoroutine);
                        waitPortalCloseAnimThenCloseCoroutine = null;
                    }
                    waitPortalCloseAnimThenCloseCoroutine = StartCoroutine(WaitPortalCloseAnimThenClose());

                    return;
                }

                // Release is a pinch-up of the tracked right hand or a trigger-up on the right
                // controller.
                if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT) || VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    isRightHandPressed = false;

                    EventBus.TriggerEvent(new AltatroPortalReleaseGrabRingEvent());

                    // Negative speed plays backward from the current time toward 0, the pose shown
                    // at ratio 1.
                    closeAnimation[closeAnimationName].speed = -1f;
                    closeAnimation[closeAnimationName].time = closeAnimLength * (1 - ratio);
                    closeAnimation.Play(closeAnimationName);

                    SetCollidersEnable(true);

                    if (null != selectionMenuView)
                    {
                        selectionMenuView.SetDestMenuRingColliderActive(true);
                        selectionMenuView.SetAllDestBtnsEnable(true);
                    }
                }
            }
            else if (isLeftHandPressed)
            {
                // Left-hand mirror of the right-hand block above.
                RotateArrows(pointOnTheRing, centerPivot.position);

                if (ratio < closeThreshold)
                {
                    isClosing = true;

                    isLeftHandPressed = false;

                    // Complete the animation quickly
                    closeAnimation[closeAnimationName].speed = 1f;
                    closeAnimation[closeAnimationName].time = closeAnimLength * (1 - ratio);
                    closeAnimation.Play(closeAnimationName);

                    if (null != waitPortalCloseAnimThenCloseCoroutine)
                    {
                        StopCoroutine(waitPortalCloseAnimThenCloseCoroutine);
                        waitPortalCloseAnimThenCloseCoroutine = null;
                    }
                    waitPortalCloseAnimThenCloseCoroutine = StartCoroutine(WaitPortalCloseAnimThenClose());

                    return;
                }

                if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT) || VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    isLeftHandPressed = false;

                    EventBus.TriggerEvent(new AltatroPortalReleaseGrabRingEvent());

                    closeAnimation[closeAnimationName].speed = -1f;
                    closeAnimation[closeAnimationName].time = closeAnimLength * (1 - ratio);
                    closeAnimation.Play(closeAnimationName);

                    SetCollidersEnable(true);

                    if (null != selectionMenuView)
                    {
                        selectionMenuView.SetDestMenuRingColliderActive(true);
                        selectionMenuView.SetAllDestBtnsEnable(true);
                    }
                }
            }
        }

        // Just in case if the close animation is interrupted by animation complete event.
        private IEnumerator WaitPortalCloseAnimThenClose()
        {
            Debug.Log($"[AltatroPortalCloseBehaviorHelper][WaitPortalCloseAnimThenClose][Enter] Time : {Time.realtimeSinceStartup.ToString()}");

            // Polls each frame until the clip stops playing, then waits one more frame before
            // acting.
            while (closeAnimation.IsPlaying(closeAnimationName))
            {
                yield return null;
            }

            // Just in case if the close animation is interrupted by animation complete event.
            yield return null;
            
            // Both pressed flags are already false here, so Update keeps returning early after
            // this reset.
            isClosing = false;

            if (null != portalController)
            {
                // Raised with a false flag and the portal object's instance ID, followed by a pod
                // show event for the portal's parent pod positioner.
                EventBus.TriggerEvent(new AltatroPortalShowEvent(null, false, Vector3.zero, Vector3.zero, Vector3.zero, null, portalController.gameObject.GetInstanceID()));

                Debug.Log($"[AltatroPortalCloseBehaviorHelper][WaitPortalCloseAnimThenClose][Leave] Wait close animation complete, time : {Time.realtimeSinceStartup.ToString()}");

                EventBus.TriggerEvent(new AltatroPodShowEvent(true, portalController.ParentPodPositioner, 0));
            }

            if(null != superAppPortalController)
            {
                EventBus.TriggerEvent(new AltatroCloseSuperAppPortalEvent());
            }
        }

        /// <summary>
        /// Turns the grab point into an angle around the center: Vector3.Angle from the pivot's up
        /// gives 0 to 180 and the sign of the dot with right picks the side. Up gives 90, right 0,
        /// left 180 and down −90, which matches 270, so the arrows' z rotation follows the grab
        /// point's angle measured from right.
        /// </summary>
        private void RotateArrows(Vector3 inPointOnTheRing, Vector3 inCenterPoint)
        {
            Vector3 intersectDiff = inPointOnTheRing - inCenterPoint;

            float angle = Vector3.Angle(centerPivot.up, intersectDiff);
            float dot = Vector3.Dot(centerPivot.right, intersectDiff);

            if (null != closeHintArrowsRoot)
            {
                if (dot >= 0f)
                {
                    closeHintArrowsRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 90f - angle);
                }
                else
                {
                    closeHintArrowsRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 90f + angle);
                }
            }
        }

        /// <summary>
        /// A null array and null entries are skipped.
        /// </summary>
        private void SetCollidersEnable(bool inEnable)
        {
            if(null != collidersToDisableWhenStartClose)
            {
                for(int i = 0; i < collidersToDisableWhenStartClose.Length; ++i)
                {
                    if(null != collidersToDisableWhenStartClose[i])
                    {
                        collidersToDisableWhenStartClose[i].enabled = inEnable;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the collider's whole game object, not only the component.
        /// </summary>
        public void SetCenterPortalPreviewColliderActive(bool inActive)
        {
            if(null != centerPortalPreviewCollider)
            {
                centerPortalPreviewCollider.gameObject.SetActive(inActive);
            }
        }
    }
}
