/*
 * Turns the camera rig in 45-degree steps, either from a horizontal trackpad swipe or from a
 * sideways or backward joystick push, while keeping the rig on the ground and fading the screen
 * while it falls or climbs. A TeleportCommand registered with the hot-key manager calls back into
 * ShowTeleportVisualization, DoRayCasting and DoTeleport, and UpdateSwiping polls trackpad touches
 * every frame. Both paths end in DoRotation, which raises a StartTeleportingEvent carrying a
 * rotation angle. The shared blockTeleportFunction flag holds off further actions until
 * OnSwipingEnded or a later DoTeleport clears it. EnterState wires the command callbacks and
 * ExitState undoes them.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Events;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.Teleport.States
{
    /// <summary>
    /// A state object driven through EnterState, UpdateState and ExitState, which reads the sibling
    /// Teleporter for its camera rig adjuster and hand-tracking controller.
    /// </summary>
    [RequireComponent(typeof(Teleporter))]
    public class TeleporterIdleRotationOnlyState : CommonComponent.IState
    {
        // When wants to rotate the camera rig, the user swipes in index controller or trackpad in Vive Wand, too quickly can't trigger the callback,  so need to define a swiping time threshold and accumulat swiping delta to calculate the swiping value.
        private Teleporter teleporter;

        private enum TouchingHand
        {
            NONE,
            LEFT,
            RIGHT,
            BOTH
        }

        /// <summary>
        /// Which way the next rotation goes: LEFT maps to -45 degrees and RIGHT to +45 degrees in
        /// DoRotation.
        /// </summary>
        private enum TouchingPart
        {
            NONE,
            LEFT,
            RIGHT
        }

        private Vector3 nextTargetPosition;
        private bool canTeleport;
        /// <summary>
        /// Set by DoRotation so that the command callbacks ignore input until OnSwipingEnded runs
        /// or DoTeleport consumes the flag once.
        /// </summary>
        private bool blockTeleportFunction;
        private TeleportCommand teleportCommand;
        /// <summary>
        /// True from touch-down until the one-second window runs out or a command callback fires;
        /// OnSwipingEnded rotates only while this is still true.
        /// </summary>
        private bool leftSwipingWorked;
        private bool rightSwipingWorked;
        private float leftSwipingElapse;
        private float rightSwipingElapse;
        /// <summary>
        /// Written after each teleport or rotation but not read anywhere in this class.
        /// </summary>
        private Hand prevTriggeredHandId = Hand.RIGHT;
        private Hand triggeredHandId = Hand.RIGHT;
        /// <summary>
        /// Seconds a swipe may last; UpdateSwiping clears the worked flag once the elapsed time
        /// reaches this value.
        /// </summary>
        private const float SWIPING_TIME_THRESHOLD = 1f;
        /// <summary>
        /// Sum of the per-frame touch moves in which horizontal travel beat vertical travel, in
        /// trackpad axis units.
        /// </summary>
        private Vector2 accumulatedLeftSwipingDelta = Vector2.zero;
        private Vector2 accumulatedRightSwipingDelta = Vector2.zero;
        private Vector2 currentLeftSwipingLocation = Vector2.zero;
        private Vector2 currentRightSwipingLocation = Vector2.zero;
        private bool leftHandHovered;
        private bool rightHandHovered;
        /// <summary>
        /// Set by DoRayCasting when the joystick leaves the forward cone, so that the next
        /// non-teleporting DoTeleport turns the rig instead.
        /// </summary>
        private bool doRotationByJoystick;
        private bool isUIDragged;
        private bool isFadeOutScreen = false;
        /// <summary>
        /// Holds the pending delayed fader removal so a new fade-out can cancel it instead of
        /// adding a second fader.
        /// </summary>
        private IEnumerator removeScreenFaderCoroutine = null;
        private TouchingPart currentTouchingPart = TouchingPart.NONE;
        private TeleportableTarget currentTeleportableTarget = null;
        /// <summary>
        /// Guards against registering the command twice and lets OnDisable unregister it if
        /// ExitState never ran.
        /// </summary>
        private bool isRegisteredCmd = false;
        /// <summary>
        /// A zero fade-out makes the screen cover at once; the fade-in back to the scene takes one
        /// second and starts half a second after the fall or climb ends.
        /// </summary>
        private static readonly float FadeOutDuration = 0.0f;
        private static readonly float FadeInDuration = 1.0f;
        private static readonly float FadeInDelayTime = 0.5f;
        /// <summary>
        /// True between AddScreenFader and the fade back to the scene, so that OnDisable can
        /// restore the view if the object goes away mid-fade.
        /// </summary>
        private bool isInScreenFader = false;

        private void Awake()
        {
            Debug.Log("[TeleporterIdleRotationOnlyState][Awake]");
            teleporter = GetComponent<Teleporter>();
            // The command is built once per object and reused across every enter and exit of the
            // state.
            teleportCommand = new TeleportCommand(VRMeetingControllerModelManager.instance.GetDominantHandControllerRenderType());

            teleportCommand.CurrentTriggerHand = Command.TriggerHand.Either;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ScreenContentInteractableHoverStartEvent>(OnBigScreenHoverStarted);
            EventBus.StartListeningEvent<ScreenContentInteractableHoverEndEvent>(OnBigScreenHoverEnded);
            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDragged);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDragged);
        }

        private void OnDisable()
        {
            // Unregistering must use the same touch-or-press variant chosen at registration, so
            // the joystick check is repeated here.
            if (isRegisteredCmd)
            {
                Debug.Log("[TeleporterIdleRotationOnlyState][OnDisable] Registered command when enter state, but this object was destroyed with exit state, so need to unreg command when destroy");

                if (ControllerInfoUtils.IsJoystickTypeController())
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonTouchCommand(teleportCommand, Command.TriggerHand.Either);
                }
                else
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonPressCommand(teleportCommand, Command.TriggerHand.Either);
                }
                isRegisteredCmd = false;
            }

            EventBus.StopListeningEvent<ScreenContentInteractableHoverStartEvent>(OnBigScreenHoverStarted);
            EventBus.StopListeningEvent<ScreenContentInteractableHoverEndEvent>(OnBigScreenHoverEnded);
            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDragged);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDragged);

            // Without this the fader added by SetScreenFadeOut would stay on screen after this
            // object is gone.
            if (isInScreenFader)
            {
                Debug.Log("[TeleporterIdleRotationOnlyState][OnDisable] Still in screen fader. Disable the screen fader!");
                VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            }
        }

        public override void EnterState()
        {
            Debug.Log("[TeleporterIdleRotationOnlyState][EnterState]");
            // Callbacks are added here and removed in ExitState, so the command drives this state
            // only while it is active.
            teleportCommand.ShowTeleportVisualizationCallback += ShowTeleportVisualization;

            teleportCommand.RayCastCallback += DoRayCasting;
            teleportCommand.DoTeleportCallback += DoTeleport;

            // Starting with canTeleport false means DoTeleport raises no position teleport until
            // something sets it.
            canTeleport = false;
            nextTargetPosition = Vector3.zero;

            currentTouchingPart = TouchingPart.NONE;

            // Joystick controllers hook the command to pad touch, while other controllers hook it
            // to a full pad press.
            if (!isRegisteredCmd)
            {
                if (ControllerInfoUtils.IsJoystickTypeController())
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonTouchCommand(teleportCommand, Command.TriggerHand.Either);
                }
                else
                {
                    // Touchpad down.
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonPressCommand(teleportCommand, Command.TriggerHand.Either);
                }

                isRegisteredCmd = true;
            }

            teleporter.HandTrackingTeleportController.OnEnterTeleporterIdleRotationOnlyState();
        }

        public override void ExitState()
        {
            Debug.Log("[TeleporterIdleRotationOnlyState][ExitState]");
            teleportCommand.ShowTeleportVisualizationCallback -= ShowTeleportVisualization;
            teleportCommand.RayCastCallback -= DoRayCasting;
            teleportCommand.DoTeleportCallback -= DoTeleport;

            // Starts the delayed fade-in if the screen was faded out, so leaving the state
            // mid-fall does not leave the view covered.
            SetScreenFadeOut(false);

            if (isRegisteredCmd)
            {
                if (ControllerInfoUtils.IsJoystickTypeController())
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonTouchCommand(teleportCommand, Command.TriggerHand.Either);
                }
                else
                {
                    // Touchpad down.
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonPressCommand(teleportCommand, Command.TriggerHand.Either);
                }
                isRegisteredCmd = false;
            }

            teleporter.HandTrackingTeleportController.OnExitTeleporterIdleRotationOnlyState();
        }

        public override void UpdateState()
        {
            // Swipes are read before the rig is grounded, and the fade follows whether the
            // adjuster reports the rig as still moving vertically.
            UpdateSwiping();
            teleporter.CameraRigPosAdjuster.UpdateCameraRigPositionToGround();
            SetScreenFadeOut(teleporter.CameraRigPosAdjuster.IsFallingOrAscending);
        }

        private void OnBigScreenHoverStarted(ScreenContentInteractableHoverStartEvent evt)
        {
            if (evt.hand == Hand.LEFT)
            {
                leftHandHovered = true;
            }
            else
            {
                rightHandHovered = true;
            }
        }

        private void OnBigScreenHoverEnded(ScreenContentInteractableHoverEndEvent evt)
        {
            if (evt.hand == Hand.LEFT)
            {
                leftHandHovered = false;
            }
            else
            {
                rightHandHovered = false;
            }
        }

        private void OnUiStartDragged(UiStartDragEvent evt)
        {
            isUIDragged = true;
        }

        private void OnUiStopDragged(UiStopDragEvent evt)
        {
            isUIDragged = false;
        }

        /// <summary>
        /// Expire each hand's swipe window first, so that a touch held for one second or more can
        /// no longer rotate when it is lifted.
        /// </summary>
        private void UpdateSwiping()
        {
            if (leftSwipingWorked)
            {
                leftSwipingElapse += Time.deltaTime;

                if (leftSwipingElapse >= SWIPING_TIME_THRESHOLD)
                {
                    leftSwipingWorked = false;
                }
            }

            if (rightSwipingWorked)
            {
                rightSwipingElapse += Time.deltaTime;

                if (rightSwipingElapse >= SWIPING_TIME_THRESHOLD)
                {
                    rightSwipingWorked = false;
                }
            }

            if (VRSystem.instance != null && VRSystem.instance.Input != null)
            {
                // Joystick controllers rotate through DoRayCasting instead, so swipe polling runs
                // only for trackpads. Down, hold and up are checked in that order, so a touch that
                // starts and ends in one frame is still started before it is ended.
                if (!ControllerInfoUtils.IsJoystickTypeController())
                {
                    // Only control camera rig's rotation when use touch pad.
                    if (VRSystem.instance.Input.GetTouchDown(ButtonId.TOUCH_PAD, Hand.LEFT))
                    {
                        OnSwipingStarted(Hand.LEFT);
                    }
                    if (VRSystem.instance.Input.GetTouchDown(ButtonId.TOUCH_PAD, Hand.RIGHT))
                    {
                        OnSwipingStarted(Hand.RIGHT);
                    }
                    if (VRSystem.instance.Input.GetTouch(ButtonId.TOUCH_PAD, Hand.LEFT))
                    {
                        OnSwiping(Hand.LEFT);
                    }
                    if (VRSystem.instance.Input.GetTouch(ButtonId.TOUCH_PAD, Hand.RIGHT))
                    {
                        OnSwiping(Hand.RIGHT);
                    }
                    if (VRSystem.instance.Input.GetTouchUp(ButtonId.TOUCH_PAD, Hand.LEFT))
                    {
                        OnSwipingEnded(Hand.LEFT);
                    }
                    if (VRSystem.instance.Input.GetTouchUp(ButtonId.TOUCH_PAD, Hand.RIGHT))
                    {
                        OnSwipingEnded(Hand.RIGHT);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the hand's timer and sum and records the first touch point, so later frame deltas
        /// measure from where the finger landed.
        /// </summary>
        private void OnSwipingStarted(Hand handId)
        {
            if (handId == Hand.LEFT)
            {
                leftSwipingWorked = true;
                leftSwipingElapse = 0;
                accumulatedLeftSwipingDelta = Vector2.zero;
                currentLeftSwipingLocation = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
            }

            if (handId == Hand.RIGHT)
            {
                rightSwipingWorked = true;
                rightSwipingElapse = 0;
                accumulatedRightSwipingDelta = Vector2.zero;
                currentRightSwipingLocation = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
            }
        }

        /// <summary>
        /// Adds a frame's move only when its horizontal part is larger, e.g. (0.10, 0.05) counts
        /// but (0.02, 0.10) does not; the stored location updates either way so the next delta
        /// stays one frame long.
        /// </summary>
        private void OnSwiping(Hand handId)
        {
            Vector2 tempCurrentSwipingLocation =
                VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

            if (handId == Hand.LEFT)
            {
                Vector2 tempSwipingDelta = tempCurrentSwipingLocation - currentLeftSwipingLocation;

                if (Mathf.Abs(tempSwipingDelta.x) > Mathf.Abs(tempSwipingDelta.y))
                {
                    accumulatedLeftSwipingDelta += tempSwipingDelta;
                }

                currentLeftSwipingLocation = tempCurrentSwipingLocation;
            }

            if (handId == Hand.RIGHT)
            {
                Vector2 tempSwipingDelta = tempCurrentSwipingLocation - currentRightSwipingLocation;

                if (Mathf.Abs(tempSwipingDelta.x) > Mathf.Abs(tempSwipingDelta.y))
                {
                    accumulatedRightSwipingDelta += tempSwipingDelta;
                }

                currentRightSwipingLocation = tempCurrentSwipingLocation;
            }
        }

        /// <summary>
        /// Any command touch or press cancels a swipe in progress, so a pad press cannot also turn
        /// into a swipe rotation.
        /// </summary>
        private void ShowTeleportVisualization(Hand handId, bool isHandTracking)
        {
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            if (blockTeleportFunction)
            {

                return;
            }

            triggeredHandId = handId;
            EventBus.TriggerEvent(new StartSearchingTeleportingPointEvent(triggeredHandId));

            if (VRSystem.instance != null && VRSystem.instance.Input != null)
            {
                Vector2 rightTouchPadAxisDelta =
                    VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

                // The current pad position picks the side: x above zero gives RIGHT, and zero or
                // negative gives LEFT.
                currentTouchingPart = rightTouchPadAxisDelta.x > 0
                    ? TouchingPart.RIGHT
                    : TouchingPart.LEFT;
            }
        }

        /// <summary>
        /// Runs when the command fires its teleport callback and also directly from DoRayCasting;
        /// it clears pending swipes first.
        /// </summary>
        private void DoTeleport()
        {
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            // A rotation set the block, so this call only uses up the block and returns, and the
            // release that follows a joystick turn does not act twice.
            if (blockTeleportFunction)
            {
                blockTeleportFunction = false;
                return;
            }

            EventBus.TriggerEvent(new StopSearchingTeleportingPointEvent(triggeredHandId));

            // The target's hover state is cleared whether or not a teleport follows.
            if (currentTeleportableTarget != null)
            {
                currentTeleportableTarget.OnHoverExitThisTarget();
            }

            if (canTeleport)
            {
                EventBus.TriggerEvent(new StartTeleportingEvent(nextTargetPosition)); //We're teleporting, so no rotation
                if (currentTeleportableTarget != null)
                {
                    currentTeleportableTarget.OnTeleportingToThisTarget();
                }
            }
            else
            {
                // No teleport is pending, so a joystick pushed outside the forward cone turns the
                // rig from the pad's current x instead.
                if (doRotationByJoystick)
                {
                    DoRotation(triggeredHandId, true);
                }
            }

            currentTeleportableTarget = null;   // Reset back to NULL
            prevTriggeredHandId = triggeredHandId;
        }

        /// <summary>
        /// With needCalculateDelta the side comes from the hand's live pad x; otherwise from the
        /// sign of delta, so a swipe sum of x = 0.7 turns +45 degrees and x = -0.6 turns -45
        /// degrees.
        /// </summary>
        private void DoRotation(Hand handId, bool needCalculateDelta, float delta = 0f)
        {
            triggeredHandId = handId;
            doRotationByJoystick = false;

            if (needCalculateDelta)
            {
                if (VRSystem.instance != null && VRSystem.instance.Input != null)
                {
                    Vector2 rightTouchPadAxisDelta =
                        VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

                    currentTouchingPart = rightTouchPadAxisDelta.x > 0
                        ? TouchingPart.RIGHT
                        : TouchingPart.LEFT;
                }
                else
                {
                    // Without input there is no axis to read, so no rotation or event is raised.
                    return;
                }
            }
            else
            {
                currentTouchingPart = delta > 0 ? TouchingPart.RIGHT : TouchingPart.LEFT;
            }

            // Searching stops and teleporting is blocked, so the StartTeleportingEvent below only
            // turns the rig at the current nextTargetPosition.
            EventBus.TriggerEvent(new StopSearchingTeleportingPointEvent(triggeredHandId));
            canTeleport = false; // We won't teleport this frame.
            blockTeleportFunction = true;//Block teleportation or swiping function until swiping's ended
            EventBus.TriggerEvent(
                new StartTeleportingEvent(nextTargetPosition,
                    isWantToRotate: true,
                    rotateAngle: currentTouchingPart == TouchingPart.LEFT ? -45f : 45f));

            prevTriggeredHandId = triggeredHandId;
        }

        /// <summary>
        /// Rotates only if the swipe ended within the time window, its summed move reached 0.5,
        /// that hand is not hovering the big screen and no UI drag is active; e.g. x going from
        /// -0.4 to 0.3 in 0.6 seconds sums to about 0.7 and turns right.
        /// </summary>
        private void OnSwipingEnded(Hand handId)
        {
            if (handId == Hand.LEFT)
            {
                if (leftSwipingWorked &&
                    accumulatedLeftSwipingDelta.magnitude >= 0.5f
                    && !leftHandHovered && !isUIDragged
                    )
                {
                    // Passes triggeredHandId, which only decides the hand reported in the
                    // stop-searching event; the turn direction comes from the left sum's x.
                    DoRotation(triggeredHandId, false, accumulatedLeftSwipingDelta.x);
                }

                leftSwipingWorked = false;
            }

            if (handId == Hand.RIGHT)
            {
                if (rightSwipingWorked &&
                     accumulatedRightSwipingDelta.magnitude >= 0.5f
                    && !rightHandHovered && !isUIDragged
                    )
                {
                    DoRotation(triggeredHandId, false, accumulatedRightSwipingDelta.x);
                }

                rightSwipingWorked = false;
            }

            // Cleared after either hand's release, even when no rotation happened.
            blockTeleportFunction = false;//if we trigger some teleport/swiping function just now , release it
        }

        /// <summary>
        /// Clears swipe flags and, for joysticks only, reads the stick each time the command's
        /// ray-cast callback fires; trackpads do nothing here.
        /// </summary>
        private void DoRayCasting()
        {
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            if (blockTeleportFunction)
            {
                return;
            }

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                Vector2 joystickAxis =
                    VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(triggeredHandId);

                float join = Mathf.Sqrt(joystickAxis.x * joystickAxis.x + joystickAxis.y * joystickAxis.y);

                // A stick at rest counts as a release: DoTeleport runs with nothing to teleport
                // to, and any pending joystick turn is dropped.
                if (join < float.Epsilon)
                {
                    canTeleport = false;
                    DoTeleport();
                    doRotationByJoystick = false;
                    return;
                }

                // cos is the x share of the stick direction; |cos| above 0.866 means within about
                // 30 degrees of horizontal. E.g. (0.9, 0.1) gives cos ≈ 0.99, which turns +45
                // degrees; (0.2, 0.9) gives ≈ 0.22 and stays forward; (0, -1) is backward and,
                // with x not above zero, turns -45 degrees.
                float cos = joystickAxis.x / join;
                doRotationByJoystick = (joystickAxis.y < 0) ||
                                       (cos < -0.866f) || (cos > 0.866f);

                // Outside the forward range.
                if (!(joystickAxis.y >= 0) || !(cos <= 0.866f) || !(cos >= -0.866f))
                {
                    canTeleport = false;
                    DoTeleport();
                }
            }
        }

        /// <summary>
        /// Acts only when the wanted state changes, so calling it every frame from UpdateState adds
        /// at most one fader per fall.
        /// </summary>
        private void SetScreenFadeOut(bool isEnable)
        {
            if (isEnable != isFadeOutScreen)
            {
                if (isEnable)
                {
                    // A removal still waiting means the fader is still up, so cancelling the
                    // removal keeps that fader instead of adding another.
                    if (removeScreenFaderCoroutine != null)
                    {
                        StopCoroutine(removeScreenFaderCoroutine);
                        removeScreenFaderCoroutine = null;
                    }
                    else
                    {
                        isInScreenFader = true;
                        VRMeetingScreenFaderManager.instance.AddScreenFader(this, FadeOutDuration, FadeInDuration, false);
                    }
                }
                else
                {
                    // Removal is delayed by FadeInDelayTime, so a new fall within half a second
                    // reuses the current fader.
                    removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                    StartCoroutine(removeScreenFaderCoroutine);
                }

                isFadeOutScreen = isEnable;
            }
        }

        /// <summary>
        /// Clears its own handle when done, so the next fade-out in SetScreenFadeOut adds a new
        /// fader rather than trying to cancel a finished one.
        /// </summary>
        private IEnumerator RemoveScreenFaderCoroutine(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            isInScreenFader = false;
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            removeScreenFaderCoroutine = null;
        }
    }
}
