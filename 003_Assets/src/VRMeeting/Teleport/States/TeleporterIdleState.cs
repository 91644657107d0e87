/*
 * Turns controller, touchpad and hand-tracking input into a teleport search and then a teleport.
 * While the idle state is active, a straight laser or a parabolic arc looks for teleportable
 * surfaces. EnterState wires the teleport command and the hand-tracking controller to three
 * callbacks that share state. ShowTeleportVisualization records the hand and touch side.
 * DoRayCasting updates canTeleport, nextTargetPosition and the hovered target or elevator on each
 * call. DoTeleport reads those fields, raises StartTeleportingEvent and resets them. Quick
 * horizontal touchpad swipes, or a joystick pushed sideways or back, raise a 45-degree snap turn
 * instead, and blockTeleportFunction then swallows the release that follows.
 */
namespace VRMeeting.Teleport.States
{

    using System.Collections;
    using CommonComponent;
    using CommonComponent.HandTracking;
    using UnityEngine;
    using VRMeeting.Commands;
    using VRMeeting.Door;
    using VRMeeting.Events;
    using VRMeeting.Events.HostControl;
    using VRMeeting.Events.SyncMenu;
    using VRMeeting.Events.TeleportEvents;
    using VRMeeting.Events.UI;
    using VRMeeting.GroupTeleportSummon;
    using VRMeeting.Tutorial.Event;
    using VRMeeting.TransformPose;
    using VRMeeting.Altatro;
    using VRMeeting.Altatro.Tutorial;

    /// <summary>
    /// Teleporter is required because Awake fetches it with GetComponent, and the states read its
    /// raycast mask, materials, parabola settings, camera-rig adjuster and hand-tracking controller
    /// from it.
    /// </summary>
    [RequireComponent(typeof(Teleporter))]
    public class TeleporterIdleState : IState
    {
        private enum TouchingHand
        {
            NONE,
            LEFT,
            RIGHT,
            BOTH
        }

        /// <summary>
        /// Records which half of the touchpad (or which sign of a swipe delta) was used. DoRotation
        /// turns it into -45 degrees for LEFT or +45 for RIGHT.
        /// </summary>
        private enum TouchingPart
        {
            NONE,
            LEFT,
            RIGHT,
        }

        /// <summary>
        /// Holds the hand and input mode that the current pointer was built for. ShowLaserPointer
        /// compares them with triggeredHandId and isHandTracking and destroys the pointer so it is
        /// rebuilt on the new hand or hand ray.
        /// </summary>
        private Hand prevTriggeredHandId = Hand.RIGHT;

        /// <summary>
        /// The hand whose controller or hand ray is the origin of the search.
        /// ShowTeleportVisualization and DoRotation set it.
        /// </summary>
        private Hand triggeredHandId = Hand.RIGHT;

        private Teleporter teleporter;
        /// <summary>
        /// Changes only on a Valid hit, so after an invalid or missed hit it still holds the older
        /// destination. DoTeleport and the elevator icon use it; DoTeleport reads it only while
        /// canTeleport is true.
        /// </summary>
        private Vector3 nextTargetPosition;

        /// <summary>
        /// Set to true only when the latest search hit a TeleportableObject tagged Valid.
        /// DoTeleport reads it on release to choose between teleporting, rotating and reporting a
        /// failed teleport.
        /// </summary>
        private bool canTeleport;

        /// <summary>
        /// DoRotation sets it so the search is suppressed after a turn. DoTeleport clears it and
        /// returns early, and any touchpad release clears it in OnSwipingEnded.
        /// </summary>
        private bool blockTeleportFunction;

        /// <summary>
        /// Copied from the teleporter on every EnterState and used by both the straight raycast and
        /// the arc linecasts.
        /// </summary>
        private int layerMask;
        private int parabolaArcTargetLayerMask;

        /// <summary>
        /// Cube beam used in straight-laser mode. It is parented to the hand object so it follows
        /// the controller without per-frame positioning.
        /// </summary>
        private GameObject pointer;

        [SerializeField]
        private Color invalidColor = new Color(100f / 255f, 100f / 255f, 100f / 255f, 0.5f);

        private Color validColor = Color.cyan;

        /// <summary>
        /// Prefab instance created on first use and reused afterwards. It is moved to
        /// nextTargetPosition when the hit object asks for a hub.
        /// </summary>
        private GameObject teleportHub;

        /// <summary>
        /// isHandTracking is the input mode reported by the last ShowTeleportVisualization;
        /// GetControllerobject uses it to pick a hand ray or a controller.
        /// </summary>
        private bool isHandTracking;
        private bool isPrevHandTracking;

        /// <summary>
        /// Built in Awake and registered with the hot-key manager in OnEnable. EnterState and
        /// ExitState add and remove its callbacks, so presses only drive this state while it is
        /// active.
        /// </summary>
        private TeleportCommand teleportCommand;

        /// <summary>
        /// Root object of the arc in parabola mode. It is not parented to the hand, because the arc
        /// points are written in world space.
        /// </summary>
        private GameObject parabola;

        private LineRenderer parabolaLine;

        /// <summary>
        /// A flag stays true from touch-down until SWIPING_TIME_THRESHOLD seconds pass, the touch
        /// lifts, or a teleport callback clears it. Only while it is true can a release become a
        /// rotation.
        /// </summary>
        private bool leftSwipingWorked;
        private bool rightSwipingWorked;
        private float leftSwipingElapse;
        private float rightSwipingElapse;
        /// <summary>
        /// In seconds, summed from Time.deltaTime. At about 0.016 s per frame a swipe has roughly
        /// 63 frames to finish before it can no longer rotate.
        /// </summary>
        private const float SWIPING_TIME_THRESHOLD = 1.0f;

        /// <summary>
        /// Sum of only the per-frame touchpad moves whose horizontal part outweighs the vertical
        /// part. OnSwipingEnded compares its magnitude with 0.5.
        /// </summary>
        private Vector2 accumulatedLeftSwipingDelta = Vector2.zero;
        private Vector2 accumulatedRightSwipingDelta = Vector2.zero;

        /// <summary>
        /// Touchpad position from the previous sample, used to form each frame's delta.
        /// </summary>
        private Vector2 currentLeftSwipingLocation = Vector2.zero;
        private Vector2 currentRightSwipingLocation = Vector2.zero;

        /// <summary>
        /// Set by big-screen hover events per hand. While a hand hovers a screen, its swipes are
        /// not treated as rotations.
        /// </summary>
        private bool leftHandHovered;
        private bool rightHandHovered;

        /// <summary>
        /// Set by DoRayCasting when the joystick points backwards or within 30 degrees of
        /// horizontal. DoTeleport then rotates instead of raising TutorialCannotTeleportEvent.
        /// </summary>
        private bool doRotationByJoystick;
        private bool isUIDragged;

        /// <summary>
        /// Last value applied by SetScreenFadeOut, so the fader is only added or removed when the
        /// requested value changes.
        /// </summary>
        private bool isFadeOutScreen;
        /// <summary>
        /// Non-null while a delayed fader removal is pending. SetScreenFadeOut(true) can then
        /// cancel it and keep the existing fader instead of adding a second one.
        /// </summary>
        private IEnumerator removeScreenFaderCoroutine;

        /// <summary>
        /// The TeleportableTarget under the laser. Hover enter and exit are sent only when it
        /// changes, and DoTeleport clears it after a search.
        /// </summary>
        private TeleportableTarget currentTeleportableTarget = null;
        private TeleportableElevator currentTeleportableElevatorObj = null;
        /// <summary>
        /// DoTeleport sets this when it commits to an elevator with ElevatorTransfer. The next
        /// EnterState consumes it to send a follow-up teleport to the elevator's next transform.
        /// </summary>
        private bool doElevator = false;

        /// <summary>
        /// Local-space offsets from the controller origin to the laser start, chosen per controller
        /// model by SetTeleportArcOffset.
        /// </summary>
        private Vector3 leftTeleportArcOffset;
        private Vector3 rightTeleportArcOffset;

        /// <summary>
        /// Per-model offsets. They are applied with TransformDirection, so they rotate with the
        /// controller; each pair holds a left-hand and a right-hand value.
        /// </summary>
        private Vector3 viveTeleportArcOffsetL = new Vector3(0.001f, 0.013f, -0.01f);
        private Vector3 viveTeleportArcOffsetR = new Vector3(0.001f, 0.013f, -0.01f);

        private Vector3 focusFinchTeleportArcOffsetL = new Vector3(0.001f, 0.008f, -0.03f);
        private Vector3 focusFinchTeleportArcOffsetR = new Vector3(0.001f, 0.008f, -0.03f);

        private Vector3 focusTeleportArcOffsetL = new Vector3(0.001f, 0.007f, -0.015f);
        private Vector3 focusTeleportArcOffsetR = new Vector3(0.001f, 0.007f, -0.015f);

        private Vector3 joystickTeleportArcOffsetL = new Vector3(-0.011f, 0.005f, -0.04f);
        private Vector3 joystickTeleportArcOffsetR = new Vector3(0.011f, 0.005f, -0.04f);

        private Vector3 questTeleportArcOffsetL = new Vector3(-0.01f, 0.005f, -0.04f);
        private Vector3 questTeleportArcOffsetR = new Vector3(0.01f, 0.005f, -0.04f);

        private Vector3 phoneTeleportArcOffsetL = new Vector3(0.001f, 0.011f, 0.05f);
        private Vector3 phoneTeleportArcOffsetR = new Vector3(0.001f, 0.011f, 0.05f);

        /// <summary>
        /// Set to false when a pause or focus loss interrupts a search, and set back to true on
        /// resume or focus. DoRayCasting does nothing while it is false.
        /// </summary>
        private bool isInFocus = true;

        private TeleporterIdleState.TouchingPart currentTouchingPart = TeleporterIdleState.TouchingPart.NONE;

        // Record pose component holds up when user do HP to keep laser tracking their hands
        private TransformPoseDetector rightHandPoseDetector;
        private TransformPoseDetector leftHandPoseDetector;
        /// <summary>
        /// Pose name compared with TransformPoseDetector.GetCurrentPose(). While the triggering
        /// controller reports it, the laser is hidden or left uncoloured, but hit testing still
        /// runs.
        /// </summary>
        private const string micPose = "MicPose";

        /// <summary>
        /// Builds the command before OnEnable registers it with the hot-key manager. It is created
        /// with the dominant hand's controller render type and accepts a press from either hand.
        /// </summary>
        private void Awake()
        {
            teleporter = GetComponent<Teleporter>();

            teleportCommand = new TeleportCommand(VRMeetingControllerModelManager.instance.GetDominantHandControllerRenderType());
            teleportCommand.CurrentTriggerHand = Commands.Command.TriggerHand.Either;
        }

        /// <summary>
        /// FadeOutDuration and FadeInDuration are passed to AddScreenFader. FadeInDelayTime is the
        /// wait in seconds before RemoveScreenFaderCoroutine asks the fader manager to return to
        /// the screen.
        /// </summary>
        private static readonly float FadeOutDuration = 0.0f;
        private static readonly float FadeInDuration = 1.0f;
        private static readonly float FadeInDelayTime = 0.5f;

        /// <summary>
        /// Ensures the pause callback and the focus listener are registered once per EnterState.
        /// ExitState or OnDisable, whichever runs first, clears it so the other skips the
        /// unregister.
        /// </summary>
        private bool isListeningInputFocusChangedEvent = false;
        /// <summary>
        /// True from ShowTeleportVisualization until DoTeleport, so pause and focus loss only
        /// cancel a search that is actually running.
        /// </summary>
        private bool doSearching;
        /// <summary>
        /// On pause during a search, clears canTeleport and calls DoTeleport(true): the laser and
        /// hub are hidden and no teleport, rotation or failure event happens. isInFocus stays false
        /// until resume, so later raycasts are ignored. A pause with no search running leaves
        /// isInFocus unchanged.
        /// </summary>
        void ApplicationPause(bool pause)
        {
            Debug.Log("[TeleporterIdleState][ApplicationPause] Pause: " + pause);
            if (pause)
            {
                if (doSearching)
                {
                    Debug.Log("[TeleporterIdleState][ApplicationPause] Cancel teleporting arc.");
                    isInFocus = false;
                    this.canTeleport = false;
                    this.DoTeleport(true);
                }
            }
            else
            {
                isInFocus = true;
            }
            return;
        }

        /// <summary>
        /// Mirrors ApplicationPause for input-focus events. Losing focus mid-search cancels it
        /// through DoTeleport(true), and regaining focus re-enables DoRayCasting.
        /// </summary>
        void OnInputFocusChanged(InputFocusChangedEvent theEvent)
        {
            Debug.Log("[TeleporterIdleState][OnInputFocusChanged] In Focus: " + theEvent.inFocus);
            if (theEvent.inFocus)
            {
                isInFocus = true;
            }
            else
            {
                if (doSearching)
                {
                    Debug.Log("[TeleporterIdleState][OnInputFocusChanged] Not in focus, so cancel teleporting arc.");
                    isInFocus = false;
                    this.canTeleport = false;
                    this.DoTeleport(true);
                }
            }
            return;
        }

        /// <summary>
        /// Adds the command callbacks with += on each entry. ExitState must run before the next
        /// EnterState, or every press would invoke the handlers twice.
        /// </summary>
        public override void EnterState()
        {
            // If no any input focus event has been listened
            if (isListeningInputFocusChangedEvent == false)
            {
                // Start listen to input focus event
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.Teleporter, ApplicationPause);
                CommonComponent.EventBus.StartListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);
                isListeningInputFocusChangedEvent = true;
            }

            this.teleportCommand.ShowTeleportVisualizationCallback += ShowTeleportVisualization;
            this.teleportCommand.RayCastCallback += DoRayCasting;
            this.teleportCommand.DoTeleportCallback += DoTeleport;

            Debug.Log("[TeleporterIdleState][EnterState] Registered teleport command");

            // Clears the previous search result, so a release right after entry cannot teleport to
            // an old position.
            canTeleport = false;
            nextTargetPosition = Vector3.zero;
            layerMask = teleporter.TargetRaycastLayerMask;
            // NameToLayer returns -1 for an unknown name, and a C# int shift by -1 uses a count of
            // 31, which gives bit 31 instead of no bit.
            parabolaArcTargetLayerMask = 1 << LayerMask.NameToLayer("ParabolaArcTarget");
            currentTouchingPart = TouchingPart.NONE;

            // Enter teleporter idle state
            teleporter.HandTrackingTeleportController.OnEnterTeleporterIdleState(ShowTeleportVisualization, DoRayCasting, DoTeleport, HideTeleportVisualization, CancelTeleport, this.EndRayCast);


            // Runs only on the entry that follows a DoTeleport that flagged an elevator. It sends
            // a second StartTeleportingEvent to the elevator's next transform, facing that
            // transform's forward with the rotate flag false, then closes the sync menu and starts
            // the elevator effect.
            if (doElevator && currentTeleportableElevatorObj != null)
            {
                Transform nextPosition = currentTeleportableElevatorObj.GetNextTransform();
                Vector3 targetPosition = nextPosition.position;
                // The destination passed to StartTeleportingEvent is the out value of
                // ExpandSpawnLocationArea for the next transform's position, not the raw position.
                VRMeetingAvatarSpawnLocationManager.instance.ExpandSpawnLocationArea(nextPosition.position,
                                                                                out targetPosition);
                EventBus.TriggerEvent(new StartTeleportingEvent(targetPosition, nextPosition.forward, false));
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                currentTeleportableElevatorObj.PlayElevatorEffect();
                // Clearing both fields makes the elevator hop one-shot, so the following entry
                // behaves normally.
                currentTeleportableElevatorObj = null;
                doElevator = false;
                return;
            }

        }

        /// <summary>
        /// Undoes EnterState. The pointer is destroyed rather than hidden, so the next entry
        /// rebuilds it on whichever hand triggers.
        /// </summary>
        public override void ExitState()
        {
            this.teleportCommand.ShowTeleportVisualizationCallback -= ShowTeleportVisualization;
            this.teleportCommand.RayCastCallback -= DoRayCasting;
            this.teleportCommand.DoTeleportCallback -= DoTeleport;

            Debug.Log("[TeleporterIdleState][ExitState] Unregistered teleport command");

            // Hide the laser pointer so it is not left in front of the user.
            DestroyLaserPointer();
            HideTeleportHub();
            // If a fade is up, this schedules its delayed removal; otherwise it does nothing
            // because the value is unchanged.
            SetScreenFadeOut(false);

            // Exit teleporter idle state
            teleporter.HandTrackingTeleportController.OnExitTeleporterIdleState();

            // Not listening ivent any more
            if (isListeningInputFocusChangedEvent == true)
            {
                // Same unregistration as OnDisable. The flag prevents a second StopListeningEvent
                // when the component is later disabled.
                CommonComponent.EventBus.StopListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.Teleporter, ApplicationPause);
                isListeningInputFocusChangedEvent = false;
            }
        }

        /// <summary>
        /// Each call first advances swipe timers and touchpad sampling, then snaps the camera rig
        /// to the ground.
        /// </summary>
        public override void UpdateState()
        {
            UpdateSwiping();

            teleporter.CameraRigPosAdjuster.UpdateCameraRigPositionToGround();
            // Keeps the screen faded while the rig is falling or ascending. SetScreenFadeOut acts
            // only when this value flips.
            SetScreenFadeOut(teleporter.CameraRigPosAdjuster.IsFallingOrAscending);
        }

        /// <summary>
        /// These listeners follow component enablement, not state entry, so hover, drag and
        /// group-teleport events are tracked even outside the idle state. In non-VR mode the hot
        /// keys are instead registered and removed by the 2D-menu close and open events.
        /// </summary>
        private void OnEnable()
        {
            if ((VRSystem.instance != null) && !VRSystem.instance.IsNonVRMode)
            {
                RegisterControllerHotKeyEvent();
            }
            EventBus.StartListeningEvent<ScreenContentInteractableHoverStartEvent>(OnBigScreenHoverStarted);
            EventBus.StartListeningEvent<ScreenContentInteractableHoverEndEvent>(OnBigScreenHoverEnded);
            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDragged);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDragged);
            EventBus.StartListeningEvent<HostControlBeRequestedToGroupTeleportEvent>(OnHostControlBeRequestedToGroupTeleportEvent);
            EventBus.StartListeningEvent<SummonToTeleportEvent>(OnBeRequestedToGroupTeleportSummonEvent);
            EventBus.StartListeningEvent<Open2DMenuEvent>(OnOpen2DMenuEvent);
            EventBus.StartListeningEvent<Close2DMenuEvent>(OnClose2DMenuEvent);
        }
        /// <summary>
        /// UnregisterControllerHotKeyEvent is guarded, so it is harmless when OnEnable skipped
        /// registration in non-VR mode.
        /// </summary>
        private void OnDisable()
        {
            UnregisterControllerHotKeyEvent();

            EventBus.StopListeningEvent<ScreenContentInteractableHoverStartEvent>(OnBigScreenHoverStarted);
            EventBus.StopListeningEvent<ScreenContentInteractableHoverEndEvent>(OnBigScreenHoverEnded);
            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDragged);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDragged);
            EventBus.StopListeningEvent<HostControlBeRequestedToGroupTeleportEvent>(OnHostControlBeRequestedToGroupTeleportEvent);
            EventBus.StopListeningEvent<SummonToTeleportEvent>(OnBeRequestedToGroupTeleportSummonEvent);
            EventBus.StopListeningEvent<Open2DMenuEvent>(OnOpen2DMenuEvent);
            EventBus.StopListeningEvent<Close2DMenuEvent>(OnClose2DMenuEvent);

            #region Clear screen fader if components is being destroyed
            // isInScreenFader stays true from AddScreenFader until RemoveScreenFaderCoroutine
            // finishes. A fader added by this state is therefore asked to fade back to the screen
            // when the component is disabled mid-fade or during the removal delay.
            if (isInScreenFader == true)
            {
                Debug.Log("[TeleporterIdleState][OnDisable] Still in screen fader. Disable the screen fader!");
                VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            }
            #endregion

            // Not listening ivent any more
            if (isListeningInputFocusChangedEvent == true)
            {
                CommonComponent.EventBus.StopListeningEvent<InputFocusChangedEvent>(OnInputFocusChanged);
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.Teleporter, ApplicationPause);

                isListeningInputFocusChangedEvent = false;
            }
        }

        /// <summary>
        /// Any hand other than LEFT counts as the right hand.
        /// </summary>
        private void OnBigScreenHoverStarted(ScreenContentInteractableHoverStartEvent evt)
        {
            if (evt.hand == Hand.LEFT)
                leftHandHovered = true;
            else
                rightHandHovered = true;
        }

        private void OnBigScreenHoverEnded(ScreenContentInteractableHoverEndEvent evt)
        {
            if (evt.hand == Hand.LEFT)
                leftHandHovered = false;
            else
                rightHandHovered = false;
        }

        /// <summary>
        /// Any active UI drag blocks swipe rotation for both hands until UiStopDragEvent arrives.
        /// </summary>
        private void OnUiStartDragged(UiStartDragEvent evt)
        {
            isUIDragged = true;
        }

        private void OnUiStopDragged(UiStopDragEvent evt)
        {
            isUIDragged = false;
        }

        /// <summary>
        /// Teleports immediately to a host-requested pose, bypassing the search and canTeleport,
        /// with the rotate flag set.
        /// </summary>
        private void OnHostControlBeRequestedToGroupTeleportEvent(HostControlBeRequestedToGroupTeleportEvent inEvent)
        {
            Debug.Log("[TeleporterIdleState][OnHostControlBeRequestedToGroupTeleportEvent] try to teleport to pos : (" + inEvent.posX + ", " + inEvent.posY + ", " + inEvent.posZ + ")");
            Debug.Log("[TeleporterIdleState][OnHostControlBeRequestedToGroupTeleportEvent] try to teleport to rot : (" + inEvent.rotX + ", " + inEvent.rotY + ", " + inEvent.rotZ + ")");

            bool shouldRotate = true;
            Vector3 targetPosition = new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ);
            Quaternion targetHorRot = Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ);
            // The Euler angles are applied to +Z to get a facing direction. For example, rotX 0,
            // rotY 90, rotZ 0 gives forward (1, 0, 0).
            Vector3 targetForward = targetHorRot * new Vector3(0, 0, 1);
            EventBus.TriggerEvent(new StartTeleportingEvent(targetPosition, targetForward, shouldRotate));
        }

        /// <summary>
        /// Teleport to summon spot , when a group teleport send event back
        /// </summary>
        /// <param name="inEvent">from groupteleport summon system</param>
        private void OnBeRequestedToGroupTeleportSummonEvent(SummonToTeleportEvent inEvent)
        {
            Debug.Log("[TeleporterIdleState][OnHostControlBeRequestedToGroupTeleportEvent] teleport to summon spot: Pos:("
                + inEvent.posX + ", " + inEvent.posY + ", " + inEvent.posZ + "), Rot:("
                + inEvent.rotX + ", " + inEvent.rotY + ", " + inEvent.rotZ + ")");

            // Uses the same pose-to-forward conversion and rotate flag as the host-control
            // handler, so a summon also sets the user's facing.
            bool shouldRotate = true;
            Vector3 targetPosition = new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ);
            Quaternion targetHorRot = Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ);
            Vector3 targetForward = targetHorRot * new Vector3(0, 0, 1);

            EventBus.TriggerEvent(new StartTeleportingEvent(targetPosition, targetForward, shouldRotate));
        }

        /// <summary>
        /// Only in non-VR mode: opening a 2D menu removes the teleport hot key so menu input does
        /// not start a search. In VR mode the event is ignored.
        /// </summary>
        private void OnOpen2DMenuEvent(Open2DMenuEvent inEvent)
        {
            if (!VRSystem.instance.IsNonVRMode)
            {
                return;
            }

            this.UnregisterControllerHotKeyEvent();
        }

        /// <summary>
        /// Counterpart of OnOpen2DMenuEvent. It restores the hot key in non-VR mode, and the
        /// registration flag prevents a double registration.
        /// </summary>
        private void OnClose2DMenuEvent(Close2DMenuEvent inEvent)
        {
            if (!VRSystem.instance.IsNonVRMode)
            {
                return;
            }

            this.RegisterControllerHotKeyEvent();
        }

        /// <summary>
        /// Called from UpdateState. Expiring the flags first means a swipe already older than one
        /// second cannot rotate, even if it is released in this same frame.
        /// </summary>
        private void UpdateSwiping()
        {
            //1. count down timeout timer
            if (leftSwipingWorked)
            {
                leftSwipingElapse += Time.deltaTime;
                if (leftSwipingElapse >= SWIPING_TIME_THRESHOLD)
                    leftSwipingWorked = false;
            }
            if (rightSwipingWorked)
            {
                rightSwipingElapse += Time.deltaTime;
                if (rightSwipingElapse >= SWIPING_TIME_THRESHOLD)
                    rightSwipingWorked = false;
            }

            //2. check swipe
            if ((VRSystem.instance != null) && (VRSystem.instance.Input != null) && !ControllerInfoUtils.IsJoystickTypeController())
            {
                // Touchpad swipes apply only to non-joystick controllers; joystick controllers
                // rotate through the stick check in DoRayCasting. Down, held and up are checked in
                // that order, so on a touch-down frame the start sample is taken before the first
                // delta.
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

        /// <summary>
        /// Restarts the one-second window and the accumulated delta for that hand, and samples the
        /// start position so the first OnSwiping delta is measured from where the finger landed.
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
        /// Frames where vertical motion dominates are dropped, but the sample position still
        /// advances. For example, from (0.1, 0) to (0.3, 0.05) adds (0.2, 0.05); a next move to
        /// (0.3, 0.4) gives (0, 0.35), which is skipped.
        /// </summary>
        private void OnSwiping(Hand handId)
        {
            if (handId == Hand.LEFT)
            {
                Vector2 touchpadPosition = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
                Vector2 delta = touchpadPosition - currentLeftSwipingLocation;
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    accumulatedLeftSwipingDelta += delta;
                }
                currentLeftSwipingLocation = touchpadPosition;
            }
            if (handId == Hand.RIGHT)
            {
                Vector2 touchpadPosition = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
                Vector2 delta = touchpadPosition - currentRightSwipingLocation;
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    accumulatedRightSwipingDelta += delta;
                }
                currentRightSwipingLocation = touchpadPosition;
            }
        }

        /// <summary>
        /// Instantiates the hub prefab once on first use and only re-activates it afterwards.
        /// </summary>
        private void ShowTeleportHub()
        {
            if (teleportHub == null)
            {
                GameObject hubPrefab = VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.teleportHubPrefab;
                teleportHub = Object.Instantiate(hubPrefab);
            }

            if (!teleportHub.activeSelf)
                teleportHub.SetActive(true);
        }

        /// <summary>
        /// Returns silently if the hub was never created, which is why the callers call
        /// ShowTeleportHub first.
        /// </summary>
        private void SetTeleportHubPosition(Vector3 position)
        {
            if (!teleportHub)
                return;

            if (!teleportHub.activeSelf)
                ShowTeleportHub();

            teleportHub.transform.position = position;
        }

        /// <summary>
        /// Only deactivates the hub; the instance is kept for reuse.
        /// </summary>
        private void HideTeleportHub()
        {
            if (!teleportHub)
                return;

            if (teleportHub.activeSelf)
                teleportHub.SetActive(false);
        }

        // Start trigger target search
        private void ShowTeleportVisualization(Hand handId, bool isHandTracking)
        {

            Debug.Log(string.Format("[TeleporterIdleState][ShowTeleportVisualization] blockTeleportFunction: {0}", blockTeleportFunction));
            // doSearching is set before the block check, so a press swallowed after a rotation
            // still counts as a search for pause and focus handling.
            doSearching = true;

            // If joystick could call 'ShowTeleportVisualization', that means user pressed XBOX button right now.
            // We can assume that this event is not swiping event. Therefore, we need to clear these two flag directly.
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            // After a rotation the press does not update the hand, touch side or input mode; the
            // matching release in DoTeleport clears the block.
            if (blockTeleportFunction)
                return;

            this.triggeredHandId = handId;

            // Check touching which part for doing further.
            if ((VRSystem.instance != null) && (VRSystem.instance.Input != null))
            {
                Vector2 touchpadPosition = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

                // x <= 0 counts as LEFT, so a touch exactly at the centre is treated as the left
                // half.
                currentTouchingPart = (touchpadPosition.x <= 0 ? TouchingPart.LEFT : TouchingPart.RIGHT);
            }

            // Saving the old mode here lets ShowLaserPointer detect a switch between controller
            // and hand tracking and rebuild the pointer.
            isPrevHandTracking = this.isHandTracking;
            this.isHandTracking = isHandTracking;
        }

        /// <summary>
        /// Hides the laser and hub without destroying them and without ending the search state.
        /// </summary>
        private void HideTeleportVisualization()
        {
            HideLaserPointer();
            HideTeleportHub();
        }

        /// <summary>
        /// Clearing canTeleport first sends DoTeleport down the no-teleport branch: it rotates if
        /// doRotationByJoystick is set, otherwise it raises TutorialCannotTeleportEvent.
        /// </summary>
        private void CancelTeleport()
        {
            canTeleport = false;
            DoTeleport();
        }

        // Do teleporting
        private void DoTeleport()
        {
            DoTeleport(false);
        }
        // Do teleporting
        private void DoTeleport(bool isCancel)
        {

            Debug.Log(string.Format("[TeleporterIdleState][DoTeleport] isCancel: {0}, isInFocus: {1}, canTeleport: {2}, blockTeleportFunction: {3}, doRotationByJoystick: {4}", isCancel, isInFocus, canTeleport, blockTeleportFunction, doRotationByJoystick));

            // Finish teleporting process
            doSearching = false;

            // If joystick could call 'DoTeleport', that means user released joystick right now.
            // We can assume that this event is not swiping event. Therefore, we need to clear these two flag directly.
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            // A release right after a rotation only clears the block. It returns before the
            // visuals are hidden and before the hovered target and previous-hand fields are reset.
            if (blockTeleportFunction)
            {
                Debug.Log("[TeleporterIdleState][DoTeleport] blockTeleportFunction: " + blockTeleportFunction + ", set as false and early return.");
                blockTeleportFunction = false;
                return;
            }

            // Hidden before the branch, so the beam and hub disappear whether the user teleports,
            // rotates or fails.
            HideLaserPointer();
            HideTeleportHub();

            if (currentTeleportableTarget != null)
            {
                currentTeleportableTarget.OnHoverExitThisTarget();
            }

            // With isCancel true, which is used on pause and focus loss, only the cleanup below
            // runs: no teleport, rotation or tutorial event.
            if (!isCancel)
            {
                if (canTeleport)
                {
                    // A portal target gets OnTeleportingToThisTarget but no StartTeleportingEvent,
                    // so the user is not moved by this state.
                    AltatroTeleportablePortal portal = null;
                    if (null != currentTeleportableTarget)
                    {
                        Debug.Log("[TeleporterIdleState][DoTeleport] currentTeleportableTarget: " + currentTeleportableTarget.gameObject.name);
                        portal = currentTeleportableTarget as AltatroTeleportablePortal;
                    }

                    if (null == portal)
                    {
                        Debug.Log("[TeleporterIdleState][DoTeleport] StartTeleport to position " + nextTargetPosition);

                        // A zero forward with the rotate flag false asks for a move without a
                        // facing change.
                        CommonComponent.EventBus.TriggerEvent(new StartTeleportingEvent(nextTargetPosition, Vector3.zero, false));
                    }
                    else
                    {
                        Debug.Log("[TeleporterIdleState][DoTeleport] Teleport to portal, no need to move the user");
                    }

                    if (currentTeleportableTarget != null)
                    {
                        currentTeleportableTarget.OnTeleportingToThisTarget();
                    }

                    // The elevator hop is only flagged here. The next EnterState performs it,
                    // after the first teleport has taken the state machine out of idle.
                    if ((currentTeleportableElevatorObj != null) && currentTeleportableElevatorObj.ElevatorTransfer)
                    {
                        Debug.Log("[TeleporterIdleState][DoTeleport] This is elevator.");
                        doElevator = true;
                        currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                    }

                }
                else if (doRotationByJoystick)
                {
                    Debug.Log("[TeleporterIdleState][DoTeleport] Do rotation by joystick");
                    // Passing true makes DoRotation read the stick's current x again to choose the
                    // turn direction.
                    DoRotation(triggeredHandId, true);
                }
                else
                {
                    Debug.Log("[TeleporterIdleState][DoTeleport] Cannot teleport");
                    // Raised when the release had no valid target and no joystick rotation was
                    // pending.
                    CommonComponent.EventBus.TriggerEvent(new TutorialCannotTeleportEvent());
                }
            }

            // Resets for the next search. The hand and mode are copied so the next
            // ShowLaserPointer sees no change unless the next press uses a different hand or mode.
            currentTeleportableTarget = null;
            prevTriggeredHandId = triggeredHandId;
            isPrevHandTracking = isHandTracking;
            Debug.Log("[TeleporterIdleState][DoTeleport] Finish logics.");
        }

        /// <summary>
        /// Gets the turn direction from either the live touchpad x (needCalculateDelta true) or the
        /// given swipe delta, and raises StartTeleportingEvent with a ±45 value. For example, a
        /// swipe delta of -0.7 maps to LEFT and -45. Setting blockTeleportFunction makes the search
        /// ignore input until the next DoTeleport or touchpad release.
        /// </summary>
        private void DoRotation(Hand handId, bool needCalculateDelta, float delta = 0.0f)
        {
            Debug.Log("[TeleporterIdleState][DoRotation]");

            // While the tutorial locks teleporting, turning is refused too, and
            // doRotationByJoystick is left as it was.
            if (TutorialFundation.IsLockTeleportTurn)
            {
                Debug.Log("[TeleporterIdleState][DoRotation] Ignore due to TutorialFundation.IsLockTeleportTurn: " 
                          + TutorialFundation.IsLockTeleportTurn);
                return;
            }

            triggeredHandId = handId;
            // Cleared before any early return, so a pending joystick rotation is consumed at most
            // once.
            doRotationByJoystick = false;
            if (needCalculateDelta)
            {
                if ((VRSystem.instance != null) && (VRSystem.instance.Input != null))
                {
                    Vector2 touchpadPosition = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

                    currentTouchingPart = (touchpadPosition.x <= 0 ? TouchingPart.LEFT : TouchingPart.RIGHT);
                }
                else
                {
                    // Without an input system no rotation happens and blockTeleportFunction stays
                    // unchanged.
                    return;
                }
            }
            else
            {
                // A delta of exactly 0 maps to LEFT, matching the touchpad rule in
                // ShowTeleportVisualization.
                currentTouchingPart = (delta <= 0 ? TouchingPart.LEFT : TouchingPart.RIGHT);
            }

            HideLaserPointer();
            HideTeleportHub();

            canTeleport = false;

            // Set just before the event, so DoRayCasting calls in the same press return early
            // instead of showing the laser again.
            blockTeleportFunction = true;
            CommonComponent.EventBus.TriggerEvent(new StartTeleportingEvent(nextTargetPosition, Vector3.zero, false, true,
                                            currentTouchingPart == TouchingPart.LEFT ? -45f : 45f));

            prevTriggeredHandId = triggeredHandId;
            isPrevHandTracking = isHandTracking;
        }

        /// <summary>
        /// A release rotates only if the swipe began less than one second ago, its
        /// horizontal-dominant movement sums to a magnitude of at least 0.5, that hand is not
        /// hovering a big screen and no UI is being dragged. For example, an accumulated (-0.6,
        /// 0.1) has magnitude about 0.61 and turns -45 degrees. The turn is attributed to
        /// triggeredHandId, while its direction comes from this swipe's x.
        /// </summary>
        private void OnSwipingEnded(Hand handId)
        {
            if (handId == Hand.LEFT)
            {
                if ((leftSwipingWorked)
                    && (accumulatedLeftSwipingDelta.magnitude >= 0.5f)
                    && (!leftHandHovered)
                    && (!isUIDragged))
                {
                    DoRotation(triggeredHandId, false, accumulatedLeftSwipingDelta.x);
                }

                leftSwipingWorked = false;
            }

            if (handId == Hand.RIGHT)
            {
                if ((rightSwipingWorked)
                    && (accumulatedRightSwipingDelta.magnitude >= 0.5f)
                    && (!rightHandHovered)
                    && (!isUIDragged))
                {
                    DoRotation(triggeredHandId, false, accumulatedRightSwipingDelta.x);
                }

                rightSwipingWorked = false;
            }

            // This runs after any DoRotation above, so a swipe rotation does not leave the block
            // set. Any touchpad release also clears a block left by a joystick rotation.
            blockTeleportFunction = false;
        }

        /// <summary>
        /// Returns the hand-ray object in hand-tracking mode and the controller object otherwise.
        /// For a Hand value other than LEFT or RIGHT it returns null.
        /// </summary>
        private GameObject GetControllerobject(Hand handId)
        {
            GameObject handObj = null;
            if (isHandTracking)
            {
                if (handId == Hand.LEFT)
                    handObj = HandTrackingSystem.instance.LeftHandManager.HandRayObj;
                else if (handId == Hand.RIGHT)
                    handObj = HandTrackingSystem.instance.RightHandManager.HandRayObj;
            }
            else
            {
                if (handId == Hand.LEFT)
                    handObj = VRSystem.instance.LeftControllerManager.ControllerObj;
                else if (handId == Hand.RIGHT)
                    handObj = VRSystem.instance.RightControllerManager.ControllerObj;
            }

            return handObj;
        }

        /// <summary>
        /// With hand tracking detected, both offsets are zeroed so the laser starts at the hand ray
        /// itself. Otherwise only the given hand's offset is set, and render types not listed in
        /// the switch keep the previous value.
        /// </summary>
        private void SetTeleportArcOffset(Hand handId)
        {
            if (HandTrackingSystem.instance.IsDetectedHandTracking == true)
            {
                this.leftTeleportArcOffset = Vector3.zero;
                this.rightTeleportArcOffset = Vector3.zero;
                return;
            }

            VRControllerRenderModelType controllerRenderType =
                (handId == Hand.LEFT) ? VRSystem.instance.LeftControllerManager.GetRenderModelType() :
                                        VRSystem.instance.RightControllerManager.GetRenderModelType();

            switch (controllerRenderType)
            {
                case VRControllerRenderModelType.NotDefined:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = Vector3.zero;
                    else
                        this.rightTeleportArcOffset = Vector3.zero;
                    break;
                case VRControllerRenderModelType.Vive:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.viveTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.viveTeleportArcOffsetR;
                    break;
                case VRControllerRenderModelType.Phone:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.phoneTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.phoneTeleportArcOffsetR;
                    break;
                case VRControllerRenderModelType.FocusFinch:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.focusFinchTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.focusFinchTeleportArcOffsetR;
                    break;
                case VRControllerRenderModelType.Focus:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.focusTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.focusTeleportArcOffsetR;
                    break;
                // These three controller types share the joystick offsets, which are mirrored in x
                // between the hands.
                case VRControllerRenderModelType.Horus:
                case VRControllerRenderModelType.Oculus:
                case VRControllerRenderModelType.Index:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.joystickTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.joystickTeleportArcOffsetR;
                    break;
                case VRControllerRenderModelType.OculusQuest:
                    if (handId == Hand.LEFT)
                        this.leftTeleportArcOffset = this.questTeleportArcOffsetL;
                    else
                        this.rightTeleportArcOffset = this.questTeleportArcOffsetR;
                    break;
            }
        }

        /// <summary>
        /// Each call redoes the whole search. The guards come first: focus, rotation block,
        /// tutorial lock, then the home room, followed by the joystick direction check. The laser
        /// is then placed, and either a 40-unit straight raycast or a segmented parabola is tested
        /// against layerMask, updating hover, validity, hub and elevator state.
        /// </summary>
        void DoRayCasting()
        {
            // 1. Check conditions of teleporing by mouse or hands if needed

            if (isInFocus == false)
            {
                Debug.Log("[TeleporterIdleState][DoRayCasting] Not in focus, ignore!");
                return;
            }

            // If joystick could call 'DoRayCasting', that means user pressed XBOX button right now.
            // We can assume that this event is not swiping event. Therefore, we need to clear these two flag directly.
            leftSwipingWorked = false;
            rightSwipingWorked = false;

            // If blockTeleportFunction is true, that means player is swiping on the other join.
            // In that case, the laser should not appear.
            if (blockTeleportFunction)
            {
                Debug.Log("[TeleporterIdleState][DoRayCasting] blockTeleportFunction, ignore!");
                return;
            }

            if (TutorialFundation.IsLockTeleportTurn)
            {
                Debug.Log("[TeleporterIdleState][DoRayCasting] Tutorial locks teleport, ignore!");
                return;
            }

            // Returns before any laser is shown, so in the home room canTeleport stays at its
            // previous value.
            if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MyHome)
            {
                // At my home scene, Should not searching tele-port
                return;
            }

            // 2. Check joystick's rotation if needed

            // If you are with keyboard & mouse or you with hand tracking, doRotationByJoystick always is false.
            if ((isHandTracking == false) && ControllerInfoUtils.IsJoystickTypeController())
            {
                // Check joystick's rotation if needed
                Vector2 touchpadPosition = CommonComponent.VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(triggeredHandId);
                // A stick at rest ends the search through DoTeleport with canTeleport false.
                // doRotationByJoystick is cleared only after that call.
                float dist = touchpadPosition.magnitude;
                if (dist < float.Epsilon)
                {
                    canTeleport = false;
                    DoTeleport();
                    doRotationByJoystick = false;
                    return;
                }

                // dotResult is the cosine of the stick's angle from the +x axis, and cos 30° ≈
                // 0.866. The stick rotates when pushed backwards or within 30 degrees of left or
                // right. For example, (0.9, 0.3) gives 0.949, which rotates; (0.3, 0.9) gives
                // 0.316 and searches.
                float dotResult = touchpadPosition.x / dist;
                doRotationByJoystick = (touchpadPosition.y < 0) || (dotResult < -0.866f) || (dotResult > 0.866f);

                // Same test as above. Because doRotationByJoystick was just set, DoTeleport with
                // canTeleport false performs the turn at once, and the block it sets stops further
                // turns until the stick is released.
                if ((touchpadPosition.y < 0) || (dotResult > 0.866f) || (dotResult < -0.866f))
                {
                    canTeleport = false;
                    DoTeleport();

                    return;
                }
            }

            // After we get the hand, we could get trasform for the searching laser's origin used calculation.
            GameObject srcHandObj = GetControllerobject(this.triggeredHandId);

            // Pose detectors are looked up lazily from the controller objects, not the hand rays.
            // The lookup is retried on later calls while a controller object is missing.
            if (rightHandPoseDetector == null)
            {
                rightHandPoseDetector = VRSystem.instance.RightControllerManager.ControllerObj == null ? null :
                            VRSystem.instance.RightControllerManager.ControllerObj.GetComponent<TransformPoseDetector>();
            }
            if (leftHandPoseDetector == null)
            {
                leftHandPoseDetector = VRSystem.instance.LeftControllerManager.ControllerObj == null ? null :
                              VRSystem.instance.LeftControllerManager.ControllerObj.GetComponent<TransformPoseDetector>();
            }
            var handPoseDetector = (triggeredHandId == Hand.LEFT) ? leftHandPoseDetector : rightHandPoseDetector;

            SetTeleportArcOffset(triggeredHandId);
            Vector3 laserOffset = (triggeredHandId == Hand.LEFT) ? leftTeleportArcOffset : rightTeleportArcOffset;
            // The offset is rotated into the controller's orientation before being added, so the
            // laser start tracks the model's tip as the hand turns.
            Vector3 rayPoint = srcHandObj.transform.position + srcHandObj.transform.TransformDirection(laserOffset);
            Vector3 laserForward = srcHandObj.transform.forward;

            // In the mic pose the beam is hidden but hit testing continues. In straight mode a
            // Valid hit calls UpdateLaserPointerColor(true), which calls ShowLaserPointer.
            if (null != handPoseDetector && handPoseDetector.GetCurrentPose() == micPose)
            {
                HideLaserPointer();
            }
            else
            {
                ShowLaserPointer();
            }

            // 3. Check if laser hit anything
            if (Teleporter.UseParabola == false)
            {
                RaycastHit hitInfo;
                // The straight laser tests only the first collider within 40 units in layerMask. A
                // miss takes the no-hit branch at the end.
                if (Physics.Raycast(new Ray(rayPoint, laserForward), out hitInfo, 40.0f, layerMask))
                {
                    TeleportableObject objectHit = hitInfo.collider.gameObject.GetComponent<TeleportableObject>();

                    bool isManipulateTeleportableTarget = false;

                    if (objectHit != null)
                    {
                        if (objectHit is TeleportableTarget)
                        {
                            TeleportableTarget tempHighlightCheck = objectHit as TeleportableTarget;

                            // Hover exit for the old target and hover enter for the new one are
                            // sent only when the target changes, so holding the laser on one
                            // target sends a single enter.
                            if (currentTeleportableTarget != null)
                            {
                                if (currentTeleportableTarget != tempHighlightCheck)
                                {
                                    currentTeleportableTarget.OnHoverExitThisTarget();
                                }
                            }

                            if (currentTeleportableTarget != tempHighlightCheck)
                            {
                                tempHighlightCheck.OnHoverEnterThisTarget();
                            }

                            currentTeleportableTarget = tempHighlightCheck;

                            isManipulateTeleportableTarget = true;
                        }
                        else
                        {
                            // A teleportable object that is not a TeleportableTarget ends any
                            // current hover.
                            if (currentTeleportableTarget != null)
                            {
                                currentTeleportableTarget.OnHoverExitThisTarget();
                            }

                            currentTeleportableTarget = null;
                        }

                    }



                    // Only objects tagged Valid can be teleported to; anything else, including a
                    // collider without TeleportableObject, gives a non-teleportable beam.
                    if ((objectHit != null) && (objectHit.CurrentTeleportingTag == TeleportingTag.Valid))
                    {
                        // A target with UseTeleportTargetPosition sends the user to its fixed spot
                        // instead of the exact hit point.
                        nextTargetPosition = (isManipulateTeleportableTarget && currentTeleportableTarget.UseTeleportTargetPosition) ?
                                                                                            currentTeleportableTarget.TeleportTargetPosition : hitInfo.point;
                        // show hub and update color on both hand
                        canTeleport = true;

                        UpdateLaserPointerLength(hitInfo.point);
                        UpdateLaserPointerColor(true);

                        if (objectHit.ShowTeleportHub)
                        {
                            ShowTeleportHub();
                            SetTeleportHubPosition(nextTargetPosition);
                        }

                    }
                    else
                    {
                        // nextTargetPosition is left untouched here. canTeleport being false stops
                        // DoTeleport from using it.
                        canTeleport = false;
                        if (null == handPoseDetector || handPoseDetector.GetCurrentPose() != micPose)
                        {
                            UpdateLaserPointerLength(hitInfo.point);
                            UpdateLaserPointerColor(false);
                        }
                        HideTeleportHub();

                        if (currentTeleportableElevatorObj != null)
                        {
                            currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                        }

                    }
                    // Elevator tracking does not depend on validity. The icon gets
                    // nextTargetPosition, which still holds the last Valid destination if this hit
                    // was not Valid.
                    if ((objectHit != null) && (objectHit is TeleportableElevator))
                    {
                        if (currentTeleportableElevatorObj == null)
                        {
                            currentTeleportableElevatorObj = objectHit as TeleportableElevator;
                        }
                        else if (currentTeleportableElevatorObj != null && (currentTeleportableElevatorObj != (objectHit as TeleportableElevator)))
                        {
                            currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                            currentTeleportableElevatorObj = objectHit as TeleportableElevator;

                        }
                        if (currentTeleportableElevatorObj.ElevatorTransfer)
                        {
                            currentTeleportableElevatorObj.SetTeleportableElevator();
                            currentTeleportableElevatorObj.ShowTeleportableElevatorIcon(nextTargetPosition);
                        }
                        else
                        {
                            currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                        }

                    }
                    else
                    {
                        if (currentTeleportableElevatorObj != null)
                        {
                            currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                            currentTeleportableElevatorObj = null;
                        }
                    }
                }
                else
                {
                    // Nothing within range, so the beam is reset to its default 100-unit length.
                    canTeleport = false;
                    // no hit: hide hub, update color on both hand
                    if (null == handPoseDetector || handPoseDetector.GetCurrentPose() != micPose)
                    {
                        UpdateLaserPointerLength(null);
                        UpdateLaserPointerColor(false);
                    }
                    HideTeleportHub();

                    if (currentTeleportableElevatorObj != null)
                    {
                        currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                    }
                }
            }
            else
            {
                // Each point is p(t) = rayPoint + forward·t·velocity − (0, gravity, 0)·t², with t
                // = i·density. For example, density 0.1, velocity 10 and gravity 5 place point 2
                // (t = 0.2) 2 units along forward and 0.2 units down.
                Vector3 laserFarPoint = Vector3.zero;
                laserFarPoint.y = teleporter.ParabolaGravity;
                // In the mic pose ShowLaserPointer was skipped, so the line may not exist yet. It
                // is created here, hidden, before points are written.
                if (null == parabolaLine)
                {
                    InitializeLaserPointer(this.triggeredHandId);
                }
                // Restores the full point count, because a hit on an earlier call may have
                // shortened the line.
                parabolaLine.positionCount = teleporter.ParabolaLinePosCount;
                float yPoint_min = rayPoint.y;
                float yPoint_max = rayPoint.y;
                for (int i = 0; i < teleporter.ParabolaLinePosCount; i++)
                {
                    float _t = i * teleporter.ParabolaDensity;
                    Vector3 _localParPos = rayPoint + (laserForward * _t * teleporter.ParabolaVelocity) - (laserFarPoint * _t * _t);

                    yPoint_min = Mathf.Min(yPoint_min, _localParPos.y);
                    yPoint_max = Mathf.Max(yPoint_max, _localParPos.y);

                    parabolaLine.SetPosition(i, _localParPos);
                }

                // here we approximately measure arc box hit size....

                Vector3 hitCenter = parabolaLine.GetPosition(teleporter.ParabolaLinePosCount - 1);
                // The box centre is halfway between the start and the last arc point horizontally,
                // and at the middle of the arc's height range vertically. horrHaloSize holds
                // half-extents: 0.1 in x, half the height range in y, and half the horizontal
                // start-to-end distance in z.
                Vector3 tp_hitCenter = Vector3.zero;
                tp_hitCenter.x = (rayPoint.x + hitCenter.x) * 0.5f;
                tp_hitCenter.y = (yPoint_min + yPoint_max) * 0.5f;
                tp_hitCenter.z = (rayPoint.z + hitCenter.z) * 0.5f;

                Vector3 horrHaloSize = Vector3.zero;
                horrHaloSize.x = 0.1f;
                horrHaloSize.y = (yPoint_max - yPoint_min) * 0.5f;
                horrHaloSize.z = Mathf.Abs(Vector3.Distance(Vector3.ProjectOnPlane(rayPoint, Vector3.up), Vector3.ProjectOnPlane(hitCenter, Vector3.up)) * 0.5f);

                // Door pass: every segment is linecast on the TeleportInteractable layer and each
                // door handler hit is told it is pointed at. Unlike the search below, this loop
                // does not stop at the first hit.
                for (int i = 1; i < teleporter.ParabolaLinePosCount; i++)
                {
                    Vector3 _curPos = parabolaLine.GetPosition(i);
                    RaycastHit hitInfo_portal;

                    if (Physics.Linecast(parabolaLine.GetPosition(i - 1), _curPos, out hitInfo_portal, 1 << LayerMask.NameToLayer("TeleportInteractable")))
                    {
                        CampusDoorAnimationHandler cda = hitInfo_portal.collider.GetComponent<CampusDoorAnimationHandler>();

                        if (cda != null)
                        {
                            cda.Pointed();
                        }
                    }
                }

                // Reset before the search, so any path that ends without a Valid hit leaves it
                // false for DoTeleport.
                canTeleport = false;
                for (int i = 1; i < teleporter.ParabolaLinePosCount; i++)
                {
                    Vector3 _curPos = parabolaLine.GetPosition(i);
                    RaycastHit hitInfo;
                    // Segments are tested in order from the hand outward, so the first collider
                    // along the arc wins.
                    if (Physics.Linecast(parabolaLine.GetPosition(i - 1), _curPos, out hitInfo, layerMask))
                    {

                        TeleportableObject objectHit = hitInfo.collider.GetComponent<TeleportableObject>();
                        bool isManipulateTeleportableTarget = false;
                        if (null != objectHit)
                        {
                            if (objectHit is TeleportableTarget)
                            {
                                TeleportableTarget tempHighlightCheck = objectHit as TeleportableTarget;

                                if (currentTeleportableTarget != null)
                                {
                                    if (currentTeleportableTarget != tempHighlightCheck)
                                    {
                                        currentTeleportableTarget.OnHoverExitThisTarget();
                                    }
                                }

                                if (currentTeleportableTarget != tempHighlightCheck)
                                {
                                    tempHighlightCheck.OnHoverEnterThisTarget();
                                }

                                currentTeleportableTarget = tempHighlightCheck;

                                isManipulateTeleportableTarget = true;
                            }
                            else
                            {
                                if (currentTeleportableTarget != null)
                                {
                                    currentTeleportableTarget.OnHoverExitThisTarget();
                                }

                                currentTeleportableTarget = null;
                            }
                        }


                        // The loop stops only on a collider that has a TeleportableObject. Hits on
                        // other colliders in layerMask are passed over and the arc continues
                        // beyond them.
                        if (null != objectHit)
                        {
                            if (objectHit.CurrentTeleportingTag == TeleportingTag.Valid)
                            {

                                nextTargetPosition = (isManipulateTeleportableTarget && currentTeleportableTarget.UseTeleportTargetPosition) ?
                                                                                                   currentTeleportableTarget.TeleportTargetPosition : hitInfo.point;
                                canTeleport = true;

                                UpdateLaserPointerColor(true);

                                if (objectHit.ShowTeleportHub)
                                {
                                    ShowTeleportHub();
                                    SetTeleportHubPosition(nextTargetPosition);
                                }
                            }

                            // The arc is cut at the hit point for Valid and non-Valid objects
                            // alike, so the line ends where it lands.
                            parabolaLine.SetPosition(i, hitInfo.point);
                            parabolaLine.positionCount = i + 1;

                            if (objectHit is TeleportableElevator)
                            {
                                if (currentTeleportableElevatorObj == null)
                                {
                                    currentTeleportableElevatorObj = objectHit as TeleportableElevator;
                                }
                                else if (currentTeleportableElevatorObj != null && (currentTeleportableElevatorObj != (objectHit as TeleportableElevator)))
                                {
                                    currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                                    currentTeleportableElevatorObj = objectHit as TeleportableElevator;

                                }
                                if (currentTeleportableElevatorObj.ElevatorTransfer)
                                {
                                    currentTeleportableElevatorObj.SetTeleportableElevator();
                                    currentTeleportableElevatorObj.ShowTeleportableElevatorIcon(nextTargetPosition);
                                }
                                else
                                {
                                    currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                                }

                            }
                            else
                            {
                                if (currentTeleportableElevatorObj != null)
                                {
                                    currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                                    currentTeleportableElevatorObj = null;
                                }
                            }

                            // hit teleportable target, break the finding loop
                            break;
                        }
                    }
                }

                // canTeleport still is false
                if (canTeleport == false)
                {
                    // Runs when no segment produced a Valid hit, including a hit on a non-Valid
                    // object. The arc turns non-teleportable unless the mic pose is active, and
                    // the hub and elevator icon are hidden.
                    if (null == handPoseDetector || handPoseDetector.GetCurrentPose() != micPose)
                    {
                        UpdateLaserPointerColor(false);
                    }

                    HideTeleportHub();

                    if (currentTeleportableElevatorObj != null)
                    {
                        currentTeleportableElevatorObj.HideTeleportableElevatorIcon();
                    }

                }

            }
        }

        private void EndRayCast(Hand handId)
        {

        }

        /// <summary>
        /// Creates at most one pointer per mode. The straight beam is a cube parented to the hand,
        /// 0.006 thick and 100 long, shifted 50 forward so it starts at the hand. The arc is a bare
        /// LineRenderer object whose points DoRayCasting fills.
        /// </summary>
        void InitializeLaserPointer(Hand handId)
        {
            if (Teleporter.UseParabola == false)
            {
                if (null != pointer)
                {
                    return;
                }

                GameObject handObj = GetControllerobject(handId);

                pointer = GameObject.CreatePrimitive(PrimitiveType.Cube);
                pointer.transform.parent = handObj.transform;
                pointer.transform.localScale = new Vector3(0.006f, 0.006f, 100f);
                pointer.transform.localPosition = new Vector3(0f, 0f, 50f);
                pointer.transform.localRotation = Quaternion.identity;
                // Get rid of the very dangerous and annoying box collider.
                BoxCollider _tp_boxCol = pointer.GetComponent<BoxCollider>();
                if (_tp_boxCol)
                {
                    Object.Destroy(_tp_boxCol);
                }
                var mat = teleporter.NonteleportableMat;

                MeshRenderer meshRen = pointer.GetComponent<MeshRenderer>();
                meshRen.material = mat;
            }
            else
            {
                if (null != parabola)
                {
                    return;
                }

                parabola = new GameObject("ParabolaArc");
                // The arc is put on the MirrorCameraIgnore layer.
                parabola.layer = LayerMask.NameToLayer("MirrorCameraIgnore");
                parabolaLine = parabola.AddComponent<LineRenderer>();
                parabolaLine.sharedMaterial = teleporter.NonteleportableMat;
                parabolaLine.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                parabolaLine.receiveShadows = false;
                parabolaLine.allowOcclusionWhenDynamic = false;
                parabolaLine.widthMultiplier = 0.01f;
            }
            // The new pointer starts hidden. ShowLaserPointer activates it, so the start-searching
            // event fires only on that transition.
            HideLaserPointer();
        }

        /// <summary>
        /// In straight mode the beam is stretched from its parent to the hit: scale z equals the
        /// distance and local z is half of it. For example, a distance of 3 gives scale z 3 at z
        /// 1.5. A null hit restores the 100-unit default. Parabola mode is not affected.
        /// </summary>
        void UpdateLaserPointerLength(Vector3? hitPosition)
        {
            if (null == pointer)
            {
                return;
            }

            if (Teleporter.UseParabola == false)
            {
                Vector3 srcPoint = pointer.transform.parent.transform.position;
                if (hitPosition != null)
                {
                    float distance = Vector3.Magnitude((Vector3)hitPosition - srcPoint);
                    pointer.transform.localScale = new Vector3(0.006f, 0.006f, distance);
                    pointer.transform.localPosition = new Vector3(0f, 0f, distance * 0.5f);
                }
                else
                {
                    pointer.transform.localScale = new Vector3(0.006f, 0.006f, 100f);
                    pointer.transform.localPosition = new Vector3(0f, 0f, 50f);
                }
            }
        }

        /// <summary>
        /// Swaps between the teleportable and non-teleportable materials. In straight mode it also
        /// makes sure the beam is shown.
        /// </summary>
        void UpdateLaserPointerColor(bool valid)
        {
            if (Teleporter.UseParabola == false)
            {
                ShowLaserPointer();
                if (null != pointer)
                {
                    MeshRenderer meshRen = pointer.GetComponent<MeshRenderer>();
                    meshRen.material = (valid == true ? teleporter.TeleportableMat : teleporter.NonteleportableMat);
                }
            }
            else if (null != parabolaLine)
            {
                parabolaLine.material = (valid == true ? teleporter.TeleportableMat : teleporter.NonteleportableMat);
            }
        }

        void ShowLaserPointer()
        {
            // A change of hand or input mode since the pointer was built destroys it, so it is
            // re-created on the current hand's object below.
            if (prevTriggeredHandId != triggeredHandId || isPrevHandTracking != isHandTracking)
            {
                prevTriggeredHandId = triggeredHandId;
                isPrevHandTracking = isHandTracking;

                DestroyLaserPointer();
            }

            if (Teleporter.UseParabola == false)
            {
                if (null == pointer)
                {
                    InitializeLaserPointer(this.triggeredHandId);
                }

                // The start-searching event is raised only when the pointer goes from inactive to
                // active, so repeated calls each frame do not repeat it.
                if (!pointer.activeSelf)
                {
                    EventBus.TriggerEvent(
                        new StartSearchingTeleportingPointEvent(this.triggeredHandId));

                    pointer.SetActive(true);
                }
            }
            else
            {
                if (null == parabola)
                {
                    InitializeLaserPointer(this.triggeredHandId);
                }

                if ((null != parabola) && !parabola.activeSelf)
                {
                    EventBus.TriggerEvent(
                        new StartSearchingTeleportingPointEvent(this.triggeredHandId));
                    parabola.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The stop event fires only when a visible pointer is hidden, which pairs it with the
        /// start event in ShowLaserPointer.
        /// </summary>
        void HideLaserPointer()
        {
            if (Teleporter.UseParabola == false)
            {
                if ((null != pointer) && pointer.activeSelf)
                {
                    EventBus.TriggerEvent(
                        new StopSearchingTeleportingPointEvent(this.triggeredHandId));

                    pointer.SetActive(false);
                }
            }
            else
            {
                if ((null != parabola) && parabola.activeSelf)
                {
                    EventBus.TriggerEvent(
                        new StopSearchingTeleportingPointEvent(this.triggeredHandId));

                    parabola.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The stop event is sent for each existing pointer object even if it was already hidden.
        /// parabolaLine is nulled with its object so DoRayCasting re-creates it.
        /// </summary>
        void DestroyLaserPointer()
        {
            if (null != pointer)
            {
                EventBus.TriggerEvent(
                    new StopSearchingTeleportingPointEvent(this.triggeredHandId));

                Object.Destroy(pointer);
                pointer = null;
            }

            if (null != parabola)
            {
                EventBus.TriggerEvent(
                    new StopSearchingTeleportingPointEvent(this.triggeredHandId));

                Object.Destroy(parabola);
                parabola = null;
                parabolaLine = null;
            }
        }

        /// <summary>
        /// True from AddScreenFader until RemoveScreenFaderCoroutine finishes; OnDisable uses it to
        /// remove a fader still in place.
        /// </summary>
        private bool isInScreenFader = false;
        /// <summary>
        /// Acts only when the value changes. For example, falling sets true and adds the fader.
        /// Landing sets false and schedules removal after FadeInDelayTime. If falling resumes
        /// within that delay, the pending removal is stopped and the existing fader is kept without
        /// a second AddScreenFader.
        /// </summary>
        private void SetScreenFadeOut(bool isEnable)
        {
            if (isEnable == isFadeOutScreen)
            {
                return;
            }

            if (isEnable)
            {
                if (removeScreenFaderCoroutine != null)
                {
                    StopCoroutine(removeScreenFaderCoroutine);
                    removeScreenFaderCoroutine = null;
                }
                else
                {
                    // It seems it is better to manually add/remove screen fader.
                    // In this way, we won't mistakenly destroy the screen fader
                    // after the whole idle state is destroyed.
                    // Only, since the screen fader is destroyed after idle state,
                    // we have to fade-in (instead of fade-out) here.
                    isInScreenFader = true;
                    VRMeetingScreenFaderManager.instance.AddScreenFader(this, FadeOutDuration, FadeInDuration);
                }
            }
            else
            {
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                StartCoroutine(removeScreenFaderCoroutine);
            }

            isFadeOutScreen = isEnable;
        }

        /// <summary>
        /// Removal is delayed so that short pauses between falls do not flash the screen back.
        /// Clearing the coroutine field at the end tells SetScreenFadeOut that nothing is pending.
        /// </summary>
        IEnumerator RemoveScreenFaderCoroutine(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            isInScreenFader = false;
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            removeScreenFaderCoroutine = null;
        }

        /// <summary>
        /// Makes registration and unregistration idempotent, because OnEnable, OnDisable and the
        /// 2D-menu events can all call them.
        /// </summary>
        private bool isControllerHotKeyRegistered;
        private void RegisterControllerHotKeyEvent()
        {
            if (this.isControllerHotKeyRegistered == true)
            {
                return;
            }

            Debug.Log("[TeleporterIdleState][RegisterControllerHotKeyEvent]");

            this.isControllerHotKeyRegistered = true;

            // Joystick-type controllers register the command on a whole-button touch, and other
            // controllers on a whole-button press. Unregistering has to take the same branch to
            // remove the matching command.
            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonTouchCommand(this.teleportCommand, VRMeeting.Commands.Command.TriggerHand.Either);
                return;
            }

            VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonPressCommand(this.teleportCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }

        private void UnregisterControllerHotKeyEvent()
        {
            if (this.isControllerHotKeyRegistered == false)
            {
                return;
            }

            Debug.Log("[TeleporterIdleState][UnregisterControllerHotKeyEvent]");

            this.isControllerHotKeyRegistered = false;

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonTouchCommand(this.teleportCommand, VRMeeting.Commands.Command.TriggerHand.Either);
                return;
            }

            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonPressCommand(this.teleportCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }
    }
}
