/*
 * Lets a VR user scroll a UI panel by pointing at its collider with a controller ray or a
 * tracked-hand ray. Each frame Update raycasts from each hand. While a hand points at
 * targetCollider, Update registers one input path for it with the hot-key manager, and it
 * unregisters that path when the ray leaves. The path is a pinch-gesture command when the hand is
 * tracked, a touch command when a Phone-type controller is present (the PAC path), and touch-pad
 * up/down button commands otherwise. Button and touch callbacks read the scroll bar value,
 * recompute step sizes from the content height, and write the value back shifted by one step. A
 * held pinch instead moves scrollingTarget vertically to follow where the hand ray meets its
 * plane. Per-hand flags make every register and unregister call a no-op when repeated, and
 * OnDisable and OnDestroy release what is held.
 */
#region namespace

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.Events;

using UnityEngine;
using UnityEngine.Events;
using CommonComponent.HandTracking;

#endregion // namespace

namespace VRMeeting.Menu
{
    public class PDSPointAtUiAndScrollHelper : MonoBehaviour
    {
        #region for hand gesture handing

        /// <summary>
        /// Set only by DelayPinchToStartDragging, after the hold, when the right hand ray's nearest
        /// hit is the target. It is cleared one frame after the pinch is released. While either
        /// pinched flag is true, a new pinch on either hand is ignored.
        /// </summary>
        bool handTrackingRightPinched = false;

        /// <summary>
        /// Read-only view so other components can tell whether a right-hand pinch drag is active.
        /// </summary>
        public bool HandTrackingRightPinched
        {
            get{
                return handTrackingRightPinched;
            }
        }

        /// <summary>
        /// Left-hand counterpart of handTrackingRightPinched, set and cleared at the matching
        /// points.
        /// </summary>
        bool handTrackingLeftPinched = false;

        public bool HandTrackingLeftPinched
        {
            get{
                return handTrackingLeftPinched;
            }
        }

        /// <summary>
        /// Captured when a pinch drag starts: the world position of scrollingTarget and its negated
        /// forward axis. Together they define the plane the hand ray is intersected with on every
        /// drag update. Both hands share these values, and only one pinch drag can be active at a
        /// time.
        /// </summary>
        Vector3 scrollingTargetPos = Vector3.zero;
        Vector3 scrollingTargetNormal = Vector3.zero;

        /// <summary>
        /// Vertical gap between scrollingTarget and the first ray hit when the drag starts, so the
        /// target keeps that gap instead of jumping to the hand. Example: target y 1.2 and hit y
        /// 1.0 give 0.2; a later contact at y 1.1 puts the target at y 1.3.
        /// </summary>
        float handTrackingStartDraggingOffsetY = 0f;

        #endregion

        /// <summary>
        /// The collider that rays must hit; when null, Update returns at once and nothing
        /// registers.
        /// </summary>
        [SerializeField] private Collider targetCollider;
        /// <summary>
        /// Layer name turned into a ray mask with LayerMask.NameToLayer for every cast.
        /// </summary>
        [SerializeField] private string targetColliderLayerName;
        /// <summary>
        /// When true, pointing is tested with IsPointToCollider, which accepts the target anywhere
        /// among the hits. When false, the nearest hit among the target layer and the "UI" layer
        /// must be the target, so a UI element in front blocks it.
        /// </summary>
        [SerializeField] private bool noNeedToCheckUiLayer = true;
        /// <summary>
        /// Read and written by every button and touch scroll handler; it is not null-checked here.
        /// </summary>
        [SerializeField] private IScrollBarHelper scrollBar;
        /// <summary>
        /// While this reports IsDragging, Update drops touch-pad or PAC scroll registrations for
        /// both hands and skips the pointing checks.
        /// </summary>
        [SerializeField] private ObjUserSphereDragHelper dragger;
        /// <summary>
        /// Object moved vertically by pinch dragging; its forward axis defines the drag plane.
        /// </summary>
        [SerializeField] private GameObject scrollingTarget;

        /// <summary>
        /// Scroll-bar fraction per touch-pad step in VR mode. When a content rect is set and tall
        /// enough, it is replaced by scrollStepInLengthForVrMode divided by the content height.
        /// </summary>
        [SerializeField]
        float scrollStep = 0.015f;
        /// <summary>
        /// Step used when VRSystem reports non-VR mode. Up subtracts it and down adds it, so its
        /// sign sets the direction. It is replaced by a positive value once the content is at least
        /// scrollStepInLengthForViewerMode tall.
        /// </summary>
        [SerializeField]
        float scrollStepForViewer = -0.075f;

        /// <summary>
        /// Fraction moved per touch-move event on the PAC path; recomputed alongside scrollStep
        /// from scrollStepInLengthForPac.
        /// </summary>
        [SerializeField]
        float pacScrollStep = 0.015f;

        /// <summary>
        /// When non-zero, the touch-pad directions in this mask are turned off by event on touch
        /// down and back on at touch up. This applies to the PAC path only.
        /// </summary>
        [SerializeField]
        CommonComponent.IInputManager.TouchPadDirectionMask disableTouchPadOnHoverMask;

        /// <summary>
        /// When set, teleporting is disabled on touch down and enabled on touch up, on the PAC path
        /// only.
        /// </summary>
        [SerializeField]
        bool disableTeleportWhenTouching;


        /// <summary>
        /// Optional content rect whose height converts the length-based steps below into scroll-bar
        /// fractions.
        /// </summary>
        [SerializeField]
        [Header("Scroll value settings")]
        RectTransform targetContentRectTransform;

        /// <summary>
        /// Distance in content units per step in non-VR mode. Example: 100 over content 2000 tall
        /// gives a step of 0.05.
        /// </summary>
        [SerializeField]
        float scrollStepInLengthForViewerMode = 100f;

        /// <summary>
        /// Distance per touch-pad step in VR mode; 20 over content 2000 tall gives 0.01.
        /// </summary>
        [SerializeField]
        float scrollStepInLengthForVrMode  = 20f;

        /// <summary>
        /// Distance per PAC touch move, converted in the same branch as the VR step.
        /// </summary>
        [SerializeField]
        float scrollStepInLengthForPac  = 20f;

        /// <summary>
        /// Four touch-pad button commands, built in Awake only when no Phone controller is present,
        /// each wired to one scroll handler. The up and down commands of a hand are registered and
        /// unregistered together.
        /// </summary>
        ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByRightHandControllerButtonCommand;
        ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByRightHandControllerButtonCommand;
        ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByLeftHandControllerButtonCommand;
        ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByLeftHandControllerButtonCommand;

        /// <summary>
        /// True while that hand has scroll input registered with the hot-key manager. The touch-pad
        /// and PAC paths share these flags, so what they stand for depends on IsControllerPAC at
        /// the time of the call.
        /// </summary>
        bool isRegisteredScrollCommandForRightHand = false;
        bool isRegisteredScrollCommandForLeftHand = false;

        /// <summary>
        /// True while a pinch gesture command for that hand is registered; checked so the command
        /// is never registered twice.
        /// </summary>
        bool isHandTrackingCmdForRightHandRegistered = false;
        bool isHandTrackingCmdForLeftHandRegistered = false;

        /// <summary>
        /// Reused hit buffer for RaycastNonAlloc, sized to five in Awake; hits beyond five are not
        /// returned.
        /// </summary>
        RaycastHit[] raycastHits;

        /// <summary>
        /// Single touch command shared by both hands on the PAC path; the hand arrives as a
        /// callback argument.
        /// </summary>
        PACTouchCommand pacTouchCommand;

        /// <summary>
        /// Created fresh on each pinch registration and dropped on unregistration.
        /// </summary>
        PDSUiPointAtScrollHandGestureCommand rightHandGestureCmd = null, leftHandGestureCmd = null;

        /// <summary>
        /// Decides once, at wake time, whether to build the PAC touch command or the four touch-pad
        /// button commands. Only one of the two sets is built.
        /// </summary>
        void Awake()
        {   
            raycastHits = new RaycastHit[5];

            // When this is true the early return leaves the button commands null.
            if (IsControllerPAC())
            {
                BuildPACCommand();
                return;
            }

            scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            scrollBarScrollUpByRightHandControllerButtonCommand.Callback += RightHandScrollUp;
            scrollBarScrollDownByRightHandControllerButtonCommand.Callback += RightHandScrollDown;

            scrollBarScrollUpByLeftHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByLeftHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            scrollBarScrollUpByLeftHandControllerButtonCommand.Callback += LeftHandScrollUp;
            scrollBarScrollDownByLeftHandControllerButtonCommand.Callback += LeftHandScrollDown;

        }

        /// <summary>
        /// Unregisters from the hot-key manager, then unsubscribes callbacks and drops the
        /// commands, choosing the path from the current PAC check as Awake does.
        /// </summary>
        void OnDestroy()
        {
            if (IsControllerPAC())
            {
                DestroyPACCommand();
                return;
            }
            
            // Unregistering comes first, while the command references are still set, because
            // unregistration passes these same objects to the hot-key manager.
            UnregisterScrollCommand(Hand.RIGHT);
            UnregisterScrollCommand(Hand.LEFT);

            if (scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByRightHandControllerButtonCommand.Callback -= RightHandScrollUp;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.Callback -= RightHandScrollDown;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByLeftHandControllerButtonCommand.Callback -= LeftHandScrollUp;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.Callback -= LeftHandScrollDown;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            // Reached only on the non-PAC path.
            UnRegisterRightHandPinchGestureCommand();
            UnRegisterLeftHandPinchGestureCommand();
        }


        /// <summary>
        /// Drops the registrations but keeps the command objects and their callbacks, so Update can
        /// register them again once the component is enabled.
        /// </summary>
        void OnDisable()
        {
            if (IsControllerPAC())
            {
                UnRegisterPACCommand(Hand.RIGHT);
                UnRegisterPACCommand(Hand.LEFT);
                return;
            }

            UnregisterScrollCommand(Hand.RIGHT);
            UnregisterScrollCommand(Hand.LEFT);

            UnRegisterRightHandPinchGestureCommand();
            UnRegisterLeftHandPinchGestureCommand();
        }

        /// <summary>
        /// Per-frame routing for each hand. The hit test decides between register and unregister.
        /// The input source picks the path in a fixed priority: tracked hand first, then PAC, then
        /// touch pad.
        /// </summary>
        void Update()
        {
            if (null == targetCollider)
            {
                return;
            }
            bool isPAC = IsControllerPAC();

            // Same as dragger != null && dragger.IsDragging. While dragging, scroll input for both
            // hands is removed and the per-hand checks are skipped for this frame.
            if (!(null == dragger || !dragger.IsDragging))
            {
                if (isPAC)
                {
                    UnRegisterPACCommand(Hand.RIGHT);
                    UnRegisterPACCommand(Hand.LEFT);
                    return;
                }

                UnregisterScrollCommand(Hand.RIGHT);
                UnregisterScrollCommand(Hand.LEFT);
                return;
            }

            // right controller
            if (IsRightControllerPointToCollider())
            {
                // A detected hand takes the pinch path even on a PAC device. In this branch, any
                // touch-pad or PAC registration this hand already holds is left unchanged.
                if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    RegisterRightHandPinchGestureCommand();
                }
                else if (isPAC)
                {
                    RegisterPACCommand(Hand.RIGHT);
                }
                else
                {
                    RegisterScrollCommand(Hand.RIGHT);
                }
            }
            else
            {
                // When the ray is off the target, only the path chosen by the current input source
                // is unregistered.
                if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    UnRegisterRightHandPinchGestureCommand();
                }
                else if (isPAC)
                {
                    UnRegisterPACCommand(Hand.RIGHT);
                }
                else
                {
                    UnregisterScrollCommand(Hand.RIGHT);
                }
            }

            // left controller
            if (IsLeftControllerPointToCollider())
            {
                if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    RegisterLeftHandPinchGestureCommand();
                }
                else if (isPAC)
                {
                    RegisterPACCommand(Hand.LEFT);
                }
                else
                {
                    RegisterScrollCommand(Hand.LEFT);
                }
            }
            else
            {
                if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    UnRegisterLeftHandPinchGestureCommand();
                }
                else if (isPAC)
                {
                    UnRegisterPACCommand(Hand.LEFT);
                }
                else
                {
                    UnregisterScrollCommand(Hand.LEFT);
                }
            }
        }

        /// <summary>
        /// Builds the ray from the tracked hand's ray object when the hand is detected, otherwise
        /// from the controller transform. It then runs the hit test selected by
        /// noNeedToCheckUiLayer.
        /// </summary>
        bool IsRightControllerPointToCollider()
        {
            Vector3 tempOrigPos = Vector3.zero;
            Vector3 tempDir = Vector3.zero;

            if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
            {
                tempOrigPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                tempDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
            }
            else
            {
                tempOrigPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                tempDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
            }

            if (noNeedToCheckUiLayer)
            {
                return IsPointToCollider(tempOrigPos, tempDir);
            }

            // Only the boolean result is used here; the hit point is discarded.
            return IsPointToTargetColliderAndNearest(tempOrigPos, tempDir, out Vector3 hitPoint);
        }

        /// <summary>
        /// Left-hand mirror of IsRightControllerPointToCollider.
        /// </summary>
        bool IsLeftControllerPointToCollider()
        {
            Vector3 tempOrigPos = Vector3.zero;
            Vector3 tempDir = Vector3.zero;

            if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
            {
                tempOrigPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                tempDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
            }
            else
            {
                tempOrigPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                tempDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
            }

            if (noNeedToCheckUiLayer)
            {
                return IsPointToCollider(tempOrigPos, tempDir);
            }

            return IsPointToTargetColliderAndNearest(tempOrigPos, tempDir, out Vector3 hitPoint);
        }

        /// <summary>
        /// Casts up to 100 units against the target layer only. It returns true when any returned
        /// hit is targetCollider, whatever its order and whatever other colliders on that layer lie
        /// in front.
        /// </summary>
        bool IsPointToCollider(Vector3 inOrigPoint, Vector3 inDir)
        {
            int uiLayer = 1 << LayerMask.NameToLayer(targetColliderLayerName);
            int hitTargetCount = Physics.RaycastNonAlloc(inOrigPoint, inDir, raycastHits, 100f, uiLayer);

            if (hitTargetCount > 0)
            {
                // RaycastNonAlloc never returns more hits than the buffer holds, so the i < 5
                // check repeats that bound.
                for (int i = 0; i < hitTargetCount && i < 5 /* max hit count is 5 as length of array raycastHits*/ ; i++)
                {
                    if(raycastHits[i].collider == targetCollider)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Casts against the target layer, plus the "UI" layer when noNeedToCheckUiLayer is false,
        /// picks the hit nearest the ray origin and returns true only if that hit is
        /// targetCollider. outHitPoint is the nearest hit's point even when it belongs to another
        /// collider, and Vector3.zero when nothing was hit.
        /// </summary>
        bool IsPointToTargetColliderAndNearest(Vector3 inOrigPoint, Vector3 inDir, out Vector3 outHitPoint)
        {
            outHitPoint = Vector3.zero;

            int layerMask = 0;

            if (!noNeedToCheckUiLayer)
            {
                layerMask = (1 << LayerMask.NameToLayer(targetColliderLayerName)) | (1 << LayerMask.NameToLayer("UI"));
            }

            else
            {
                layerMask = (1 << LayerMask.NameToLayer(targetColliderLayerName));
            }

            int hitTargetCount = Physics.RaycastNonAlloc(inOrigPoint, inDir, raycastHits, 100f, layerMask);

            if (hitTargetCount > 0)
            {
                // Only the first hitTargetCount entries are valid; later slots may still hold hits
                // from earlier casts.
                RaycastHit nearestHit = GetNearestHits(inOrigPoint, raycastHits.Take(hitTargetCount).ToArray());

                outHitPoint = nearestHit.point;

                if (nearestHit.collider == targetCollider)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the hit closest to inOrigPoint by turning each distance into an integer key in
        /// millionths and sorting the keys. A key that collides is bumped by one, up to ten times;
        /// a hit still colliding after that is skipped. Example: hits at 1.5 and 0.75 give keys
        /// 1500000 and 750000, so the second hit is returned.
        /// </summary>
        RaycastHit GetNearestHits(Vector3 inOrigPoint, RaycastHit[] inHits)
        {
            List<int> tempDistances = new List<int>();
            Dictionary<int /* distance */, RaycastHit> tempRayCastHitDict = new Dictionary<int, RaycastHit>();

            for (int i = 0; i < inHits.Length; i++)
            {
                // Distance in millionths of a unit; the 100-unit cast range keeps keys at or below
                // 100000000, inside int range.
                int tempDistance = (int)(Vector3.Magnitude(inHits[i].point - inOrigPoint) * 1000000f);
                for (int j = 0; tempRayCastHitDict.ContainsKey(tempDistance) && j < 10; ++tempDistance, ++j) { }

                if (!tempRayCastHitDict.ContainsKey(tempDistance))
                {
                    tempDistances.Add(tempDistance);
                    tempRayCastHitDict.Add(tempDistance, inHits[i]);
                }
            }

            int[] tempSortOrder = tempDistances.ToArray().OrderBy(a => a).ToArray();

            // Returns the hit with the smallest key. The fallbacks, the first input hit or a
            // default RaycastHit, apply only when no key was stored, which needs an empty input.
            return 0 < tempSortOrder.Length ? tempRayCastHitDict[tempSortOrder[0]] : 0 < inHits.Length ? inHits[0] : new RaycastHit();
        }
        #region Register scroll command if controller can point to collider.

        /// <summary>
        /// Binds this hand's up and down commands to the touch pad's two-way buttons, limited to
        /// that hand. It does this once until unregistered.
        /// </summary>
        void RegisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (!isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                }
            }
            else if(Hand.LEFT == inHand) 
            {
                if (!isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                }
            }
            else
            {
                Debug.LogError("[PDSPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// Reverses RegisterScrollCommand with the same command objects and hand filter. It does
        /// nothing when the flag is clear, so Update and teardown can call it freely.
        /// </summary>
        void UnregisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                }
            }
            else if(Hand.LEFT == inHand) 
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                }
            }
            else
            {
                Debug.LogError("[PDSPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        #endregion
        /// <summary>
        /// All four button handlers share one scroll bar. Each recomputes the steps from the
        /// current content height before applying one. Up subtracts the step and down adds it.
        /// </summary>
        void RightHandScrollUp()
        {
            float tempScrollValue = scrollBar.GetScrollValue();

           OverwriteScrollStepsBasedOnRectHeight();

            if (VRSystem.instance.IsNonVRMode)
            {
                scrollBar.SetScrollValue(tempScrollValue - scrollStepForViewer);
            }
            else
            {
                scrollBar.SetScrollValue(tempScrollValue - scrollStep);
            }
        }

        /// <summary>
        /// Same as RightHandScrollUp but adds the step.
        /// </summary>
        void RightHandScrollDown()
        {
            float tempScrollValue = scrollBar.GetScrollValue();

            OverwriteScrollStepsBasedOnRectHeight();

            if (VRSystem.instance.IsNonVRMode)
            {
                scrollBar.SetScrollValue(tempScrollValue + scrollStepForViewer);
            }
            else
            {
                scrollBar.SetScrollValue(tempScrollValue + scrollStep);
            }
        }

        /// <summary>
        /// Same behavior as RightHandScrollUp, kept as a separate callback for the left-hand
        /// command.
        /// </summary>
        void LeftHandScrollUp()
        {
            float tempScrollValue = scrollBar.GetScrollValue();

            OverwriteScrollStepsBasedOnRectHeight();

            if (VRSystem.instance.IsNonVRMode)
            {
                scrollBar.SetScrollValue(tempScrollValue - scrollStepForViewer);
            }
            else
            {
                scrollBar.SetScrollValue(tempScrollValue - scrollStep);
            }
        }

        /// <summary>
        /// Same as RightHandScrollDown, bound to the left-hand command.
        /// </summary>
        void LeftHandScrollDown()
        {
            float tempScrollValue = scrollBar.GetScrollValue();
            
            OverwriteScrollStepsBasedOnRectHeight();

            if (VRSystem.instance.IsNonVRMode)
            {
                scrollBar.SetScrollValue(tempScrollValue + scrollStepForViewer);
            }
            else
            {
                scrollBar.SetScrollValue(tempScrollValue + scrollStep);
            }
        }

        void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        #region PAC

        /// <summary>
        /// True when VRSystem reports any controller with the Phone render model. False when
        /// VRSystem or its input is not yet available, which routes Awake and Update to the
        /// touch-pad path.
        /// </summary>
        bool IsControllerPAC()
        {
            if(null == VRSystem.instance || null == VRSystem.instance.Input)
            {
                return false;
            }

            return VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
        }

        /// <summary>
        /// Subscribes the three touch phases. Down stores the start point and suppresses other
        /// touch-pad uses, press scrolls by movement, and up clears the state and restores them.
        /// </summary>
        void BuildPACCommand()
        {
            pacTouchCommand = new PACTouchCommand();
            pacTouchCommand.OnPress += OnTouch;
            pacTouchCommand.OnPressDown += OnTouchDown;
            pacTouchCommand.OnPressUp += OnTouchUp;
        }

        /// <summary>
        /// Unregisters both hands before unsubscribing, and does nothing when the command was never
        /// built.
        /// </summary>
        void DestroyPACCommand()
        {
            if (pacTouchCommand != null)
            {
                UnRegisterPACCommand(Hand.RIGHT);
                UnRegisterPACCommand(Hand.LEFT);
                pacTouchCommand.OnPress -= OnTouch;
                pacTouchCommand.OnPressDown -= OnTouchDown;
                pacTouchCommand.OnPressUp -= OnTouchUp;
                pacTouchCommand = null;
            }
        }

        /// <summary>
        /// Scrolls one pacScrollStep per touch event by the sign of the vertical move since the
        /// last event, not by its size. Example: previous y 0.3 and new y 0.1 give offset y 0.2, so
        /// the value drops by pacScrollStep. The reverse move raises it, and no vertical change
        /// leaves it alone.
        /// </summary>
        void OnTouch(Hand hand, Vector2 pressedPoint)
        {
            Debug.Log(string.Format(
                "PDSPointAtUiAndScrollHelper::OnTouch hand:{0}, pressedPoint:{1}, previousPoint:{2}",
                hand,
                pressedPoint,
                previousPoint)
            );

            // return pressed point by zero in some phone without touchpad devices.
            if (pressedPoint == Vector2.zero)
            {
                // The zero point becomes the reference, and this event does not scroll.
                previousPoint = pressedPoint;
                return;
            }

            // delta
            Vector2 offset = previousPoint - pressedPoint;

            // Stored before scrolling so the next event measures from this point.
            previousPoint = pressedPoint;
            Debug.Log(string.Format("PDSPointAtUiAndScrollHelper::OnTouch hand:{0}, offset:{1}", hand, offset));

            float tempScrollValue = scrollBar.GetScrollValue();

            OverwriteScrollStepsBasedOnRectHeight();

            // Scroll Up
            if (offset.y > 0)
            {
                scrollBar.SetScrollValue(tempScrollValue - pacScrollStep);
            }

            // Scroll Down
            else if (offset.y < 0)
            {
                scrollBar.SetScrollValue(tempScrollValue + pacScrollStep);
            }
        }
        
        /// <summary>
        /// Resets the reference point to zero, then fires the enable events matching what
        /// OnTouchDown suppressed.
        /// </summary>
        private void OnTouchUp(Hand hand, Vector2 pressedPoint)
        {
            Debug.Log(string.Format("PDSPointAtUiAndScrollHelper::OnTouchUp hand:{0}, pressedPoint:{1}", hand, pressedPoint));

            previousPoint = Vector2.zero;

            if(disableTouchPadOnHoverMask != 0)
            {
                EventBus.TriggerEvent(new IInputManager.TouchPadDirectionMaskModificationEvent(true, disableTouchPadOnHoverMask));
            }

            if(disableTeleportWhenTouching)
            {
                Debug.Log("PDSPointAtUiAndScrollHelper OnTouchUp Enable Teleport");
                EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.EnableTeleportingEvent());
            }
        }

        /// <summary>
        /// Seeds the reference point so the first OnTouch measures from where the finger landed.
        /// When configured, it suppresses touch-pad directions and teleporting while touching.
        /// </summary>
        private void OnTouchDown(Hand hand, Vector2 pressedPoint)
        {
            Debug.Log(string.Format("PDSPointAtUiAndScrollHelper::OnTouchDown hand:{0}, pressedPoint:{1}", hand, pressedPoint));

            previousPoint = pressedPoint;

            if(disableTouchPadOnHoverMask != 0)
            {
                EventBus.TriggerEvent(new IInputManager.TouchPadDirectionMaskModificationEvent(false, disableTouchPadOnHoverMask));
            }

            if(disableTeleportWhenTouching)
            {
                Debug.Log("PDSPointAtUiAndScrollHelper OnTouchDown Disable Teleport");
                EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.DisableTeleportingEvent());
            }
        }

        /// <summary>
        /// Registers the single shared touch command for one hand's touch-pad touches, reusing the
        /// scroll registration flags.
        /// </summary>
        void RegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (!isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                }
            }
            else if(Hand.RIGHT == hand) 
            {
                if (!isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                }
            }
        }

        /// <summary>
        /// Inverse of RegisterPACCommand, guarded by the same flags.
        /// </summary>
        void UnRegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                    Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else if(Hand.RIGHT == hand) 
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                    Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
        }
        #endregion

        #region Right Hand Gesture Handling
        /// <summary>
        /// Builds a new gesture command whose down, hold and up callbacks drive the right-hand
        /// drag, and registers it for right-hand pinches. It does nothing while one is already
        /// registered.
        /// </summary>
        void RegisterRightHandPinchGestureCommand()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][RegisterRightHandPinchGestureCommand][Enter] isHandTrackingCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);

            if (isHandTrackingCmdForRightHandRegistered)
            {
                return;
            }

            rightHandGestureCmd = new PDSUiPointAtScrollHandGestureCommand();

            rightHandGestureCmd.PressDownCallback = OnUserRightHandMakePinch;
            rightHandGestureCmd.PressCallback = OnUserRightHandMakePinchUpdate;
            rightHandGestureCmd.PressUpCallback = OnUserRightHandReleasePinch;

            VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(rightHandGestureCmd, Command.TriggerHand.RightOnly);
            isHandTrackingCmdForRightHandRegistered = true;

            Debug.Log("[PDSUiZoomHelper][RegisterRightHandMakeFistGestureCommand][Leave] isHandTrackingCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);
        }

        /// <summary>
        /// Unregisters and drops the current command. It does nothing when none is registered, so
        /// Update can call it on every frame the ray is off the target.
        /// </summary>
        void UnRegisterRightHandPinchGestureCommand()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterRightHandPinchGestureCommand][Enter] isHandTrackingCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);

            if (!isHandTrackingCmdForRightHandRegistered)
            {
                return;
            }
            
            VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(rightHandGestureCmd, Command.TriggerHand.RightOnly);
            
            if (rightHandGestureCmd != null)
            {
                rightHandGestureCmd = null;
            }

            isHandTrackingCmdForRightHandRegistered = false;

            Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterRightHandPinchGestureCommand][Leave] isHandTrackingCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);

        }

        /// <summary>
        /// One delayed-start coroutine is shared by both hands, so a pinch on either hand cancels a
        /// pending start on the other. Separate coroutines clear each hand's pinched flag.
        /// </summary>
        Coroutine delayPinchToStartDraggingCoroutine = null, setRightHandPinchedFlagCoutine = null, setLeftHandPinchedFlagCoutine = null;

        /// <summary>
        /// After a one-second wait, samples the hand ray, records the drag plane and the start
        /// contact, and sets that hand's pinched flag only if the nearest hit is targetCollider. A
        /// release stops this coroutine, so a pinch shorter than a second never starts a drag.
        /// </summary>
        IEnumerator DelayPinchToStartDragging(Hand inHand)
        {
            yield return new WaitForSeconds(1f);

            if (inHand == Hand.RIGHT)
            {
                // The hand ray is sampled after the wait, not at the moment the pinch began.
                Vector3 tempOrigPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                Vector3 tempDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;

                scrollingTargetPos = scrollingTarget.transform.position;

                scrollingTargetNormal = -scrollingTarget.transform.forward;

                // Also writes the start contact point, which is Vector3.zero when nothing was hit;
                // the update handler treats zero as no drag.
                handTrackingRightPinched = IsPointToTargetColliderAndNearest(tempOrigPos, tempDir, out handTrackingRightStartScrollingPos);

                // This offset lets the target follow the ray while keeping its distance from the
                // grabbed point.
                handTrackingStartDraggingOffsetY = scrollingTargetPos.y - handTrackingRightStartScrollingPos.y;

                Debug.Log("[PDSPointAtUiAndScrollHelper][DelayPinchToStartDragging][Leave] "
                +"inHand : "
                + inHand.ToString()
                + ", "
                + "tempOrigPos : "
                + tempOrigPos.ToString()
                + ", "
                + "tempDir : "
                + tempDir.ToString()
                + ", "
                + "handTrackingRightPinched : "
                + handTrackingRightPinched.ToString()
                );
            }
            else
            {
                Vector3 tempOrigPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                Vector3 tempDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;

                scrollingTargetPos = scrollingTarget.transform.position;

                scrollingTargetNormal = -scrollingTarget.transform.forward;

                handTrackingLeftPinched = IsPointToTargetColliderAndNearest(tempOrigPos, tempDir, out handTrackingLeftStartScrollingPos);

                handTrackingStartDraggingOffsetY = scrollingTargetPos.y - handTrackingLeftStartScrollingPos.y;

                Debug.Log("[PDSPointAtUiAndScrollHelper][DelayPinchToStartDragging][Leave] "
                +"inHand : "
                + ", "
                + "tempOrigPos : "
                + tempOrigPos.ToString()
                + ", "
                + "tempDir : "
                + tempDir.ToString()
                + ", "
                + "handTrackingLeftPinched : "
                + handTrackingLeftPinched.ToString()
                );
            }
        }
        /// <summary>
        /// Ignored while any pinch drag is active. Otherwise it stops this hand's pending flag
        /// reset and any pending delayed start, then begins a new one-second delay.
        /// </summary>
        void OnUserRightHandMakePinch()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserRightHandMakePinch][Enter]");

            if (handTrackingRightPinched || handTrackingLeftPinched)
            {
                Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserRightHandMakePinch][Leave] Right or left hand already pinched, handTrackingRightPinched : " + handTrackingRightPinched.ToString() + ", handTrackingLeftPinched : " + handTrackingLeftPinched.ToString());
                return;
            }

             if (setRightHandPinchedFlagCoutine != null)
            {
                StopCoroutine(setRightHandPinchedFlagCoutine);
                setRightHandPinchedFlagCoutine = null;
            }

            if (delayPinchToStartDraggingCoroutine != null)
            {
                StopCoroutine(delayPinchToStartDraggingCoroutine);
                delayPinchToStartDraggingCoroutine = null;
            }

            delayPinchToStartDraggingCoroutine = StartCoroutine(DelayPinchToStartDragging(Hand.RIGHT));

            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserRightHandMakePinch][Leave]");
        }

        /// <summary>
        /// Runs each frame the pinch is held. Once a drag has started, it moves scrollingTarget
        /// along world y only, to the ray's contact with the captured plane plus the stored offset,
        /// keeping x and z. Nothing moves when the ray is parallel to the plane or points away from
        /// it.
        /// </summary>
        void OnUserRightHandMakePinchUpdate()
        {
            if (handTrackingRightStartScrollingPos != Vector3.zero && handTrackingRightPinched)
            {
                // scroll with first contact point on UI view
                Vector3 currentOrigPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                Vector3 currentDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;

                if (IsRayIntersectWithPlane(currentOrigPos, currentDir, scrollingTargetPos, scrollingTargetNormal, out Vector3 currentContactPoint))
                {
                    scrollingTarget.transform.position = new Vector3(
                        scrollingTarget.transform.position.x,
                        handTrackingStartDraggingOffsetY + currentContactPoint.y,
                        scrollingTarget.transform.position.z
                    );
                }
            }
        }

        /// <summary>
        /// Stops a pending delayed start and clears the start contact at once, so updates stop
        /// moving the target. The pinched flag is cleared one frame later.
        /// </summary>
        void OnUserRightHandReleasePinch()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserRightHandReleasePinch][Enter]");

            if (delayPinchToStartDraggingCoroutine != null)
            {
                StopCoroutine(delayPinchToStartDraggingCoroutine);
                delayPinchToStartDraggingCoroutine = null;
            }

            if (setRightHandPinchedFlagCoutine != null)
            {
                StopCoroutine(setRightHandPinchedFlagCoutine);
                setRightHandPinchedFlagCoutine = null;
            }
            
            // Until the coroutine runs, handTrackingRightPinched stays true, so a pinch within
            // this frame is still ignored.
            setRightHandPinchedFlagCoutine = StartCoroutine(DelaySetRightHandPinched());

            handTrackingRightStartScrollingPos = Vector3.zero;
            
            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserRightHandReleasePinch][Leave]");
        }

        /// <summary>
        /// Waits one frame, then clears the right pinched flag, after which a new pinch on either
        /// hand can start.
        /// </summary>
        IEnumerator DelaySetRightHandPinched()
        {
            yield return null;

            handTrackingRightPinched = false;
            Debug.Log("[PDSPointAtUiAndScrollHelper][DelaySetRightHandPinched] handTrackingRightPinched : " + handTrackingRightPinched.ToString());
        }

        #endregion

        #region Left Hand Gesture Handling
        /// <summary>
        /// Left-hand mirror of RegisterRightHandPinchGestureCommand, filtered to left-hand pinches.
        /// </summary>
        void RegisterLeftHandPinchGestureCommand()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][RegisterLeftHandPinchGestureCommand][Enter] isHandTrackingCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);

            if (isHandTrackingCmdForLeftHandRegistered)
            {
                return;
            }

            leftHandGestureCmd = new PDSUiPointAtScrollHandGestureCommand();

            leftHandGestureCmd.PressDownCallback = OnUserLeftHandMakePinch;
            leftHandGestureCmd.PressCallback = OnUserLeftHandMakePinchUpdate;
            leftHandGestureCmd.PressUpCallback = OnUserLeftHandReleasePinch;

            VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(leftHandGestureCmd, Command.TriggerHand.LeftOnly);
            isHandTrackingCmdForLeftHandRegistered = true;

            Debug.Log("[PDSUiZoomHelper][RegisterLeftHandPinchGestureCommand][Leave] isHandTrackingCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
        }

        /// <summary>
        /// Left-hand mirror of UnRegisterRightHandPinchGestureCommand.
        /// </summary>
        void UnRegisterLeftHandPinchGestureCommand()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterLeftHandPinchGestureCommand][Enter] isHandTrackingCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
            
            if (!isHandTrackingCmdForLeftHandRegistered)
            {
                Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterLeftHandPinchGestureCommand][Leave] isHandTrackingCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
                return;
            }
            
            VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(leftHandGestureCmd, Command.TriggerHand.LeftOnly);
            
            if (leftHandGestureCmd != null)
            {
                leftHandGestureCmd = null;
            }

            isHandTrackingCmdForLeftHandRegistered = false;

            Debug.Log("[PDSPointAtUiAndScrollHelper][UnRegisterLeftHandPinchGestureCommand][Leave] isHandTrackingCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
        }

        /// <summary>
        /// Left-hand mirror of OnUserRightHandMakePinch, sharing the same delayed-start coroutine.
        /// </summary>
        void OnUserLeftHandMakePinch()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserLeftHandMakePinch][Enter]");

            if (handTrackingRightPinched || handTrackingLeftPinched)
            {
                Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserLeftHandMakePinch][Leave] Right or left hand already pinched, handTrackingRightPinched : " + handTrackingRightPinched.ToString() + ", handTrackingLeftPinched : " + handTrackingLeftPinched.ToString());

                return;
            }

            if (setLeftHandPinchedFlagCoutine != null)
            {
                StopCoroutine(setLeftHandPinchedFlagCoutine);
                setLeftHandPinchedFlagCoutine = null;
            }

            if (delayPinchToStartDraggingCoroutine != null)
            {
                StopCoroutine(delayPinchToStartDraggingCoroutine);
                delayPinchToStartDraggingCoroutine = null;
            }

            delayPinchToStartDraggingCoroutine = StartCoroutine(DelayPinchToStartDragging(Hand.LEFT));
        }

        /// <summary>
        /// Left-hand mirror of OnUserRightHandMakePinchUpdate, using the same captured plane and
        /// offset.
        /// </summary>
        void OnUserLeftHandMakePinchUpdate()
        {
            if (handTrackingLeftStartScrollingPos != Vector3.zero && handTrackingLeftPinched)
            {
                // scroll with first contact point on UI view
                Vector3 currentOrigPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                Vector3 currentDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;

                if (IsRayIntersectWithPlane(currentOrigPos, currentDir, scrollingTargetPos, scrollingTargetNormal, out Vector3 currentContactPoint))
                {
                    scrollingTarget.transform.position = new Vector3(
                        scrollingTarget.transform.position.x,
                        handTrackingStartDraggingOffsetY + currentContactPoint.y,
                        scrollingTarget.transform.position.z
                    );
                }
            }
        }

        /// <summary>
        /// Left-hand mirror of OnUserRightHandReleasePinch.
        /// </summary>
        void OnUserLeftHandReleasePinch()
        {
            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserLeftHandReleasePinch][Enter]");
            
            if (delayPinchToStartDraggingCoroutine != null)
            {
                StopCoroutine(delayPinchToStartDraggingCoroutine);
                delayPinchToStartDraggingCoroutine = null;
            }

            if (setLeftHandPinchedFlagCoutine != null)
            {
                StopCoroutine(setLeftHandPinchedFlagCoutine);
                setLeftHandPinchedFlagCoutine = null;
            }

            setLeftHandPinchedFlagCoutine = StartCoroutine(DelaySetLeftHandPinched());

            handTrackingLeftStartScrollingPos = Vector3.zero;

            Debug.Log("[PDSPointAtUiAndScrollHelper][OnUserLeftHandReleasePinch][Leave]");
        }
        /// <summary>
        /// Waits one frame, then clears the left pinched flag.
        /// </summary>
        IEnumerator DelaySetLeftHandPinched()
        {
            yield return null;

            handTrackingLeftPinched = false;
            Debug.Log("[PDSPointAtUiAndScrollHelper][DelaySetLeftHandPinched] handTrackingLeftPinched : " + handTrackingLeftPinched.ToString());
        }

        #endregion

        #region common helper function

        
        
        /// <summary>
        /// Uses Unity's Plane.Raycast. It returns true with the hit point when the ray crosses the
        /// plane in front of its origin, and false with Vector3.zero when the ray is parallel to
        /// the plane or the plane lies behind it.
        /// </summary>
        bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);

            Ray ray = new Ray(inRayOrigin, inRayDir);

            float rayDistance = 0f;

            if (plane.Raycast(ray, out rayDistance))
            {
                outIntersectPoint = ray.GetPoint(rayDistance);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        
        }

        /// <summary>
        /// Converts the length settings to scroll-bar fractions by dividing by the content height,
        /// only when the content is at least that length tall; otherwise the previous steps stay.
        /// Example: height 400 with a VR length of 20 gives scrollStep 0.05, and a PAC length of 20
        /// gives 0.05 too. Content 10 tall keeps the old steps.
        /// </summary>
        void OverwriteScrollStepsBasedOnRectHeight()
        {
            if(null != targetContentRectTransform)
            {
                float targetContentHeight = Mathf.Abs(targetContentRectTransform.rect.height);

                // The > 0 test rules out a zero height when the length setting is zero or
                // negative, so the division never uses zero.
                if(targetContentHeight >= scrollStepInLengthForViewerMode && targetContentHeight > 0f)
                {
                    scrollStepForViewer = scrollStepInLengthForViewerMode / targetContentHeight;
                }

                if(targetContentHeight >= scrollStepInLengthForVrMode && targetContentHeight > 0f)
                {
                    scrollStep = scrollStepInLengthForVrMode / targetContentHeight;
                    // The PAC step is updated under the VR threshold, not under a threshold based
                    // on its own length.
                    pacScrollStep = scrollStepInLengthForPac / targetContentHeight;
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Last touch point on the PAC path; set on touch down and reset to zero on touch up.
        /// </summary>
        Vector2 previousPoint=Vector2.zero;
        /// <summary>
        /// Start contact of each hand's drag. Vector3.zero means no drag is in progress, so the
        /// update handlers test it together with the pinched flag.
        /// </summary>
        Vector3 handTrackingRightStartScrollingPos = Vector3.zero;
        Vector3 handTrackingLeftStartScrollingPos = Vector3.zero;
    }
}
