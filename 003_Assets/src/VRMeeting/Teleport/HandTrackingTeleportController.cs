/*
 * Drives hand-tracking teleport and snap-turn input as a state machine whose nested states are
 * idle, prepare, ray cast, hand menu, sweep rotate and pinch rotate. Gesture and pinch commands
 * registered with VRMeetingControllerHotKeyManager call the controller's
 * OnPinch/OnGesture/OnRotateMatch handlers, which forward to multicast delegate fields. Each state
 * adds its own handlers to those delegates in StateEnter and removes them in StateExit, so mostly
 * the active state reacts. Ray drawing, teleporting and cancelling are done by callbacks handed in
 * through OnEnterTeleporterIdleState, while turns are raised as StartTeleportingEvent on the
 * EventBus. Update refreshes hover flags and then ticks the current state, and UpdateTeleportMode
 * rebuilds and re-registers the commands for a new mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

using CommonComponent;
using CommonComponent.Events;
using CommonComponent.Events.HandTracking;
using CommonComponent.HandTracking;
using VRMeeting;
using VRMeeting.Commands;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.SyncMenu.Tool;
using VRMeeting.Tutorial.Event;
using VRMeeting.UI;



namespace VRMeeting.Teleport
{
    public class HandTrackingTeleportController : MonoBehaviour
    {
        /// <summary>
        /// Read-only view of the active mode. The mode is changed only through UpdateTeleportMode,
        /// which keeps the hot key registrations in step with it.
        /// </summary>
        public HandTrackingTeleportMode TeleportMode => teleportMode;

        /// <summary>
        /// Per-hand predicate that CheckHandGesture calls once per frame to decide whether that
        /// hand currently matches. The states pass OnCheckPalmStatus here.
        /// </summary>
        public delegate bool GestureConditionCallback(Hand handId);

        /// <summary>
        /// Kind of UI item under the trigger hand's ray, read from HandTrackingUIItem.UIType in
        /// RayCastState.StateUpdate. None means no item was hit, so a pinch teleports instead of
        /// pressing a button.
        /// </summary>
        public enum HandTrackingUIType
        {
            None,
            RightArrow,
            LeftArrow,
            Close,
            Tutorial
        }

        /// <summary>
        /// Starts as Gun. Awake builds the commands from this value, and every state branches on
        /// it, so another mode has to be applied through UpdateTeleportMode rather than by
        /// assigning the field.
        /// </summary>
        private HandTrackingTeleportMode teleportMode = HandTrackingTeleportMode.Gun;

        /// <summary>
        /// Pinch-driven command (OnPinchDown/OnPinch/OnPinchUp) that fires the actual teleport or
        /// turn. RegisterCommand never registers it; SetTeleportModeEnable and SetRotateMode
        /// register it only while a ray cast or rotate state is active.
        /// </summary>
        private HandTrackingTeleportCommand teleportCommand;
        /// <summary>
        /// Start/hold/end gesture command that opens teleport from idle. RegisterCommand binds it
        /// to a mode-specific gesture: Point, Five or Gun.
        /// </summary>
        private HandTrackingTeleportCommand handMenuCommand;
        /// <summary>
        /// The two per-hand palm commands are created only in FistAndSweepMode. They are not
        /// registered with the hot key manager; CheckGesture polls them every frame instead.
        /// </summary>
        private HandTrackingTeleportCommand leftHandRotateCommand;
        private HandTrackingTeleportCommand rightHandRotateCommand;
        /// <summary>
        /// PinchGun command used in Gun mode to enter pinch rotate. Its orientation conditions are
        /// swapped at runtime by addRotateCondition, lowerRotateCondition and
        /// removeRotationCondition.
        /// </summary>
        private HandTrackingTeleportCommand handRotateCommand;

        /// <summary>
        /// Callbacks from the external teleporter. They are non-null only between
        /// OnEnterTeleporterIdleState and OnExitTeleporterIdleState, and every call site uses ?. so
        /// outside that window teleport, ray and cancel calls do nothing.
        /// </summary>
        private UnityAction<Hand, bool> showTeleportVisualizationCallback;
        private UnityAction rayCastCallback;
        private UnityAction doTeleportCallback;
        private UnityAction hideTeleportVisualizationCallback;
        private UnityAction cancelTeleportCallback;
        private UnityAction<Hand> endRayCastCallback;

        /// <summary>
        /// True only while the external teleporter reports idle. It gates entry into ray cast and
        /// pinch rotate, and in ray cast it decides between teleporting and cancelling.
        /// </summary>
        private bool canTeleport;
        /// <summary>
        /// Hand that started the current interaction. States ignore events from the other hand, and
        /// ray, progress bar, menu and tool lookups treat any value other than LEFT as the right
        /// hand.
        /// </summary>
        private Hand currentTriggerHand;
        /// <summary>
        /// Hover flags are set by the hand laser pointer hover events. They are cleared on
        /// hover-out, or by UpdateHandHoverStatus when the hovered object has been destroyed.
        /// </summary>
        private bool isLeftHandHovering;
        private bool isRightHandHovering;
        /// <summary>
        /// Gates DoRotation. It is enabled by either idle entry call (full or rotation-only) and
        /// disabled by either exit call.
        /// </summary>
        private bool canRotate;

        // Teleporter states
        private IdleState idleState;
        /// <summary>
        /// Each state object is created once in Awake and reused across transitions, so per-entry
        /// fields must be reset in StateEnter. curState is the single active one.
        /// </summary>
        private PrepareState prepareState;
        private RayCastState rayCastState;
        private HandMenuState handMenuState;
        private SweepRotateState rotateState;
        private PinchRotateState pinchRotateState;
        private TeleporterState curState;

        /// <summary>
        /// Multicast delegates that the states subscribe to. The controller's input handlers invoke
        /// whatever is attached at that moment, and an empty list invokes nothing.
        /// </summary>
        private UnityAction<Hand> pinchDownCallbacks;
        private UnityAction<Hand> pinchCallbacks;
        private UnityAction<Hand> pinchUpCallbacks;
        private UnityAction<Hand> gestureMatchStartCallbacks;
        private UnityAction<Hand> gestureMatchCallbacks;
        private UnityAction<Hand> gestureMatchEndCallbacks;
        private UnityAction<Hand> palmMatchStartCallbacks;
        private UnityAction<Hand> palmMatchCallbacks;
        private UnityAction<Hand> palmMatchEndCallbacks;
        private UnityAction<Hand> rotateMatchStartCallbacks;
        private UnityAction<Hand> rotateMatchCallbacks;
        private UnityAction<Hand> rotateMatchEndCallbacks;

        /// <summary>
        /// The hovered objects are kept so that UpdateHandHoverStatus can notice a target destroyed
        /// without a hover-out event.
        /// </summary>
        private GameObject leftHandHitObj;
        private GameObject rightHandHitObj;

        /// <summary>
        /// Set true on entering RayCast, SweepRotate or PinchRotate, and false on entering Idle.
        /// PrepareState and HandMenuState read it to decide whether a gesture toggles into ray cast
        /// or back out of it.
        /// </summary>
        private bool isTeleportMode;

        /// <summary>
        /// Commands are built before the states are constructed. PinchRotateState's constructor
        /// already instantiates its UI prefab, so the prefab manager must be available in Awake.
        /// </summary>
        private void Awake()
        {
            CreateCommand();

            // Teleporter states
            idleState = new IdleState(this);
            prepareState = new PrepareState(this);
            rayCastState = new RayCastState(this);
            handMenuState = new HandMenuState(this);
            rotateState = new SweepRotateState(this);
            pinchRotateState = new PinchRotateState(this);

            // With curState still null no exit runs; only IdleState.StateEnter executes, which
            // subscribes its handlers and, in Gun mode, configures pinch input.
            SetState(idleState);
        }

        private void OnEnable()
        {
            // Awake has already run CreateCommand, so the command objects exist before they are
            // registered here on each enable.
            RegisterCommand();

            EventBus.StartListeningEvent<HandLaserPointerHoverInEvent>(OnHandLaserPointerHoverIn);
            EventBus.StartListeningEvent<HandLaserPointerHoverOutEvent>(OnHandLaserPointerHoverOut);
        }

        private void OnDisable()
        {
            // Only commands and hover listeners are removed. The current state is not exited, so
            // its delegate subscriptions stay in place across a disable.
            UnregisterCommand();

            EventBus.StopListeningEvent<HandLaserPointerHoverInEvent>(OnHandLaserPointerHoverIn);
            EventBus.StopListeningEvent<HandLaserPointerHoverOutEvent>(OnHandLaserPointerHoverOut);
        }

        private void Update()
        {
            // Hover flags are refreshed before the state tick, so RayCastState.StateUpdate reads
            // flags that already account for destroyed targets.
            UpdateHandHoverStatus();

            if (curState != null)
            {
                curState.StateUpdate();
            }
        }

        /// <summary>
        /// Called when the external teleporter becomes idle. It stores the teleport callbacks,
        /// allows teleporting and turning, and starts listening for lost hand tracking. It is meant
        /// to be paired with OnExitTeleporterIdleState, which undoes every one of these steps.
        /// </summary>
        public void OnEnterTeleporterIdleState(
            UnityAction<Hand, bool> showTeleportVisualizationCallback,
            UnityAction rayCastCallback,
            UnityAction doTeleportCallback,
            UnityAction hideTeleportVisualizationCallback,
            UnityAction cancelTeleportCallback,
            UnityAction<Hand> endRayCastCallback)
        {
            this.showTeleportVisualizationCallback = showTeleportVisualizationCallback;
            this.rayCastCallback = rayCastCallback;
            this.doTeleportCallback = doTeleportCallback;
            this.hideTeleportVisualizationCallback = hideTeleportVisualizationCallback;
            this.cancelTeleportCallback = cancelTeleportCallback;
            this.endRayCastCallback = endRayCastCallback;

            this.canTeleport = true;
            this.canRotate = true;

            EventBus.StartListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
        }

        /// <summary>
        /// After this call every teleport callback is a no-op and canTeleport is false. Idle then
        /// ignores the open gesture, and a pinch in ray cast goes to the cancel branch.
        /// </summary>
        public void OnExitTeleporterIdleState()
        {
            this.showTeleportVisualizationCallback = null;
            this.rayCastCallback = null;
            this.doTeleportCallback = null;
            this.hideTeleportVisualizationCallback = null;
            this.cancelTeleportCallback = null;
            this.endRayCastCallback = null;

            this.canTeleport = false;
            this.canRotate = false;

            EventBus.StopListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
        }

        /// <summary>
        /// Rotation-only idle: turning is allowed without teleport callbacks and without
        /// canTeleport, so DoRotation works while entering ray cast stays blocked.
        /// </summary>
        public void OnEnterTeleporterIdleRotationOnlyState()
        {
            this.canRotate = true;
        }

        public void OnExitTeleporterIdleRotationOnlyState()
        {
            this.canRotate = false;
        }

        /// <summary>
        /// Exits the old state before entering the new one, because states share the delegate
        /// fields and the hand input settings. For example, RayCast's exit unregisters the pinch
        /// command before the next state's enter may register it again. Passing the current state
        /// exits and re-enters the same object, and null leaves no active state.
        /// </summary>
        private void SetState(TeleporterState state)
        {
            if (curState != null)
            {
                curState.StateExit();
            }
            if (state != null)
            {
                state.StateEnter();
            }

            curState = state;
        }

        private void OnHandLaserPointerHoverIn(HandLaserPointerHoverInEvent eventArg)
        {
            // A hover event without a target changes nothing. Any hand value other than LEFT is
            // treated as the right hand.
            switch (eventArg.handId)
            {
                case Hand.LEFT:
                    if (eventArg.target != null)
                    {
                        isLeftHandHovering = true;
                        leftHandHitObj = eventArg.target.gameObject;
                    }
                    break;
                case Hand.RIGHT:
                default:
                    if (eventArg.target != null)
                    {
                        isRightHandHovering = true;
                        rightHandHitObj = eventArg.target.gameObject;
                    }
                    break;
            }
        }

        private void OnHandLaserPointerHoverOut(HandLaserPointerHoverOutEvent eventArg)
        {
            // Hover-out clears the flag and object whatever the target was.
            switch (eventArg.handId)
            {
                case Hand.LEFT:
                    isLeftHandHovering = false;
                    leftHandHitObj = null;
                    break;
                case Hand.RIGHT:
                default:
                    isRightHandHovering = false;
                    rightHandHitObj = null;
                    break;
            }
        }

        private void OnPinchDown(Hand handId)
        {
            // The delegate field is read once by ?., so if a handler switches state inside this
            // call, handlers added by the new state are not run for this same pinch.
            this.pinchDownCallbacks?.Invoke(handId);

            // The tutorial is notified on every pinch-down, whichever state is active.
            EventBus.TriggerEvent(new TutorialHandTrackingTeleportPinchDownEvent());
        }

        private void OnPinch(Hand handId)
        {
            this.pinchCallbacks?.Invoke(handId);
        }

        private void OnPinchUp(Hand handId)
        {
            this.pinchUpCallbacks?.Invoke(handId);
        }

        private void OnGestureStart(Hand handId)
        {
            this.gestureMatchStartCallbacks?.Invoke(handId);
        }

        private void OnGestureHolding(Hand handId)
        {
            this.gestureMatchCallbacks?.Invoke(handId);
        }

        private void OnGestureEnd(Hand handId)
        {
            this.gestureMatchEndCallbacks?.Invoke(handId);
        }

        /// <summary>
        /// Palm handlers are fed by the polling in CheckHandGesture in FistAndSweepMode, not by the
        /// hot key manager.
        /// </summary>
        private void OnPalmMatchStart(Hand handId)
        {
            Debug.LogError($"[HandTrackingTeleportController::OnPalmMatchStart] hand: {handId}");
            this.palmMatchStartCallbacks?.Invoke(handId);
        }

        private void OnPalmMatchHolding(Hand handId)
        {
            this.palmMatchCallbacks?.Invoke(handId);
        }

        private void OnPalmMatchEnd(Hand handId)
        {
            Debug.LogError($"[HandTrackingTeleportController::OnPalmMatchEnd] hand: {handId}");
            this.palmMatchEndCallbacks?.Invoke(handId);
        }

        /// <summary>
        /// Rotate handlers come from handRotateCommand, the PinchGun gesture registered in Gun
        /// mode.
        /// </summary>
        private void OnRotateMatchStart(Hand handId)
        {
            this.rotateMatchStartCallbacks?.Invoke(handId);
        }

        private void OnRotateMatch(Hand handId)
        {
            this.rotateMatchCallbacks?.Invoke(handId);
        }


        private void OnRotateMatchEnd(Hand handId)
        {
            this.rotateMatchEndCallbacks?.Invoke(handId);
        }


        private void StartRayCast(Hand handId)
        {
            // Passing true shows the teleport visualization for the given hand.
            // OnHandTrackingDetectedChanged passes false to hide it again.
            this.showTeleportVisualizationCallback?.Invoke(handId, true); // Set pinch ray
        }

        private void DoRayCast()
        {
            this.rayCastCallback?.Invoke();
        }

        private void HideTeleportVisualization()
        {
            // hide the ray => still detected the hand
            this.hideTeleportVisualizationCallback?.Invoke();
        }

        private void DoTeleport()
        {
            this.doTeleportCallback?.Invoke();
        }

        private void CancelTeleport()
        {
            this.cancelTeleportCallback?.Invoke();
        }

        private void EndRayCast(Hand handId)
        {
            this.endRayCastCallback?.Invoke(handId);
        }

        /// <summary>
        /// Turns are sent as a StartTeleportingEvent with zero vectors and the angle. Callers pass
        /// +45 for right and -45 for left. When canRotate is false the request is dropped silently.
        /// </summary>
        private void DoRotation(Hand handId, float degree)
        {
            if (canRotate)
                EventBus.TriggerEvent(new StartTeleportingEvent(Vector3.zero, Vector3.zero, false, true, degree));
        }

        /// <summary>
        /// Unity's overloaded == reports a destroyed GameObject as null. A target destroyed while
        /// hovered, which produces no hover-out event, is therefore cleared here on the next frame.
        /// </summary>
        private void UpdateHandHoverStatus()
        {
            if (isLeftHandHovering && leftHandHitObj == null)
            {
                Debug.Log("Left HandLaserPointer hit object is null");
                isLeftHandHovering = false;
            }
            if (isRightHandHovering && rightHandHitObj == null)
            {
                Debug.Log("Right HandLaserPointer hit object is null");
                isRightHandHovering = false;
            }
        }

        /// <summary>
        /// Maps currentTriggerHand to a TriggerHand filter, so in Point and Gun modes only the hand
        /// that opened the ray can pinch. Hand values other than LEFT or RIGHT keep Either. The
        /// disable branch must run with the same hand and mode as the enable call so that it
        /// unregisters exactly what was registered.
        /// </summary>
        private void SetTeleportModeEnable(bool isEnable)
        {
            Command.TriggerHand triggerHand = Command.TriggerHand.Either;
            switch (currentTriggerHand)
            {
                case Hand.LEFT:
                    triggerHand = Command.TriggerHand.LeftOnly;
                    break;
                case Hand.RIGHT:
                    triggerHand = Command.TriggerHand.RightOnly;
                    break;
            }

            Debug.Log($"[HandTrackingTeleportController::SetTeleportModeEnable] isEnable: {isEnable}");
            if (isEnable)
            {
                switch (teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(teleportCommand, triggerHand);
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        // Fist modes trigger the teleport command with a fist from either hand
                        // rather than a pinch. RayCastState then filters by hand itself.
                        VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                        break;
                    case HandTrackingTeleportMode.Gun:
                        VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(teleportCommand, triggerHand);
                        SetShowRaycast(false); // hide the hand pinch ray
                        break;
                    default:
                        break;
                }

                // close tool before teleporting
                CloseTool(currentTriggerHand);
            }
            else
            {
                switch (teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(teleportCommand, triggerHand);
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                        break;
                    case HandTrackingTeleportMode.Gun:
                        VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(teleportCommand, triggerHand);
                        SetShowRaycast(true); // show the hand pinch ray
                        break;
                }
            }

            // Both hands compute their pinch ray only while teleport mode is enabled, whichever
            // hand triggered it.
            HandTrackingSystem.instance.LeftHandManager.IsCalculatePinchRay = isEnable;
            HandTrackingSystem.instance.RightHandManager.IsCalculatePinchRay = isEnable;

            // handTackingTutorial
            EventBus.TriggerEvent(new TutorialHandTrackingTeleportEvent(isEnable, currentTriggerHand == Hand.RIGHT));
        }

        /// <summary>
        /// Rotate-mode counterpart of SetTeleportModeEnable. It announces the start or stop of
        /// rotate mode for the trigger hand and, in Gun mode only, registers the pinch command for
        /// that hand so that PinchRotateState receives pinch down, hold and up.
        /// </summary>
        private void SetRotateMode(bool isEnable)
        {
            Debug.Log($"[HandTrackingTeleportController::SetRotateMode] isEnable: {isEnable}");
            Command.TriggerHand triggerHand = Command.TriggerHand.Either;
            switch (currentTriggerHand)
            {
                case Hand.LEFT:
                    triggerHand = Command.TriggerHand.LeftOnly;
                    break;
                case Hand.RIGHT:
                    triggerHand = Command.TriggerHand.RightOnly;
                    break;
            }

            if (isEnable)
            {
                // Closing the hand's tool happens before rotate mode is announced, the same order
                // SetTeleportModeEnable uses before teleporting.
                CloseTool(currentTriggerHand);
                EventBus.TriggerEvent(new StartRotateModeEvent(currentTriggerHand));
                if (teleportMode == HandTrackingTeleportMode.Gun)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(teleportCommand, triggerHand);
                    SetShowRaycast(false); // hide the hand pinch ray
                }

            }
            else
            {
                EventBus.TriggerEvent(new StopRotateModeEvent(currentTriggerHand));

                if (teleportMode == HandTrackingTeleportMode.Gun)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(teleportCommand, triggerHand);
                    SetShowRaycast(true); // show the hand pinch ray
                }
            }
        }

        /// <summary>
        /// Subscribed only while the teleporter is idle. When tracking is lost, and the tutorial's
        /// hand-tracking step is not running, any non-idle state returns to idle. Ray cast and both
        /// rotate states cancel the teleport first, while prepare and hand menu just switch. The
        /// ray for currentTriggerHand is hidden even if the controller was already idle.
        /// </summary>
        private void OnHandTrackingDetectedChanged(DetectedHandTrackingEvent theEvent)
        {
            if (!theEvent.isDetected)
            {
                // During the survival guide's hand-tracking tutorial the state is kept, so
                // tracking dropouts do not reset the tutorial flow.
                bool isTouchTutorialStartHandTrackingStep = (VRMeeting.Altatro.Tutorial.TutorialFundation.IsSurvivalGuideStart && VRMeeting.Altatro.Tutorial.TutorialFundation.IsStartHandTrackingTutorial);
                if (curState != null && curState != idleState && !isTouchTutorialStartHandTrackingStep)
                {
                    Debug.Log($"[HandTrackingTeleportController::OnHandTrackingDetectedChanged] curState is rayCastState: {curState == rayCastState}");
                    if (curState == rayCastState || curState == rotateState || curState == pinchRotateState)
                    {
                        CancelTeleport();
                    }
                    SetState(idleState);
                }
                this.showTeleportVisualizationCallback?.Invoke(currentTriggerHand, false);  // hide the ray
            }
        }

        /// <summary>
        /// Same reset rule as a tracking loss, keyed on the sync menu opening, but without hiding
        /// the ray.
        /// </summary>
        private void OnSyncMenuIsOpened(VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent inEvent)
        {
            bool isTouchTutorialStartHandTrackingStep = (VRMeeting.Altatro.Tutorial.TutorialFundation.IsSurvivalGuideStart && VRMeeting.Altatro.Tutorial.TutorialFundation.IsStartHandTrackingTutorial);
            if (curState != null && curState != idleState && !isTouchTutorialStartHandTrackingStep)
            {
                Debug.Log($"[HandTrackingTeleportController::OnSyncMenuIsOpened] curState is rayCastState: {curState == rayCastState}");
                if (curState == rayCastState || curState == rotateState || curState == pinchRotateState)
                {
                    CancelTeleport();
                }
                SetState(idleState);
            }
        }

        /// <summary>
        /// Chooses the static selected-tool controller for the given hand, treating anything but
        /// LEFT as right. SelectOnTool is called with a fresh InputInfo only when a controller
        /// exists and is not prohibited; otherwise nothing happens.
        /// </summary>
        private void CloseTool(Hand hand)
        {
            PDSIToolButtonMenuController tool = hand == Hand.LEFT ? VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController.leftSelectedToolMenuController : VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController.rightSelectedToolMenuController;
            if (tool != null && tool.IsProhibited == false)
            {
                Debug.Log($"[HandTrackingTeleportController::CloseTool] hand: {hand}");
                tool.SelectOnTool(hand, new InputInfo());
            }
        }

        #region Hand Commands

        /// <summary>
        /// Unregistration runs while teleportMode still holds the old mode, so the old gesture
        /// types are the ones removed. The commands are then rebuilt and registered for the new
        /// mode. The current state is not re-entered, so setup done under the previous mode stays
        /// until the next transition.
        /// </summary>
        public void UpdateTeleportMode(HandTrackingTeleportMode targetTeleportMode)
        {
            UnregisterCommand();
            teleportMode = targetTeleportMode;
            CreateCommand();
            RegisterCommand();
        }

        /// <summary>
        /// Registers only the gestures that open teleport or rotation. The pinch or fist
        /// teleportCommand is registered later, when ray cast or rotate starts. Fist modes open
        /// teleport with an open hand (Five), Point mode with Point, and Gun mode with Gun, plus
        /// PinchGun for rotation.
        /// </summary>
        private void RegisterCommand()
        {
            switch (teleportMode)
            {
                case HandTrackingTeleportMode.PointMode:
                    VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handMenuCommand, GestureType.Point, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.FistMode:
                    VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handMenuCommand, GestureType.Five, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.FistAndSweepMode:
                    VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handMenuCommand, GestureType.Five, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.Gun:
                    VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handMenuCommand, GestureType.Gun, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handRotateCommand, GestureType.PinchGun, Command.TriggerHand.Either);
                    break;
            }
        }

        /// <summary>
        /// Also unregisters teleportCommand with Either, so a pinch or fist binding left over from
        /// an active ray cast or rotate state is removed along with the opening gestures.
        /// </summary>
        private void UnregisterCommand()
        {
            switch (teleportMode)
            {
                case HandTrackingTeleportMode.PointMode:
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(teleportCommand, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handMenuCommand, GestureType.Point, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.FistMode:
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handMenuCommand, GestureType.Five, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.FistAndSweepMode:
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(teleportCommand, GestureType.Fist, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handMenuCommand, GestureType.Five, Command.TriggerHand.Either);
                    break;
                case HandTrackingTeleportMode.Gun:
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handMenuCommand, GestureType.Gun, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(teleportCommand, Command.TriggerHand.Either);
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handRotateCommand, GestureType.PinchGun, Command.TriggerHand.Either);
                    break;
            }
        }

        // Hand modes
        private void CreateCommand()
        {
            // create all for simplicy
            teleportCommand = new HandTrackingTeleportCommand(OnPinchDown, OnPinch, OnPinchUp);
            handMenuCommand = new HandTrackingTeleportCommand(OnGestureStart, OnGestureHolding, OnGestureEnd);
            handRotateCommand = new HandTrackingTeleportCommand(OnRotateMatchStart, OnRotateMatch, OnRotateMatchEnd);

            switch (teleportMode)
            {
                case HandTrackingTeleportMode.PointMode:
                    // Point mode: the teleport pinch is excluded when the hand is oriented Up
                    // within 45 degrees, and the menu point gesture is allowed Outward within 180
                    // degrees.
                    teleportCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree45,
                        GestureCommand.Condition.Exclude);
                    handMenuCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Outward,
                        GestureCommand.LimitAngle.Degree180,
                        GestureCommand.Condition.Allow);
                    break;
                case HandTrackingTeleportMode.FistMode:
                    // Fist modes accept the fist that fires the teleport within 90 degrees of Up,
                    // but the open hand that starts teleport only within 45 degrees of Up.
                    teleportCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree90,
                        GestureCommand.Condition.Allow);
                    handMenuCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree45,
                        GestureCommand.Condition.Allow);
                    break;
                case HandTrackingTeleportMode.FistAndSweepMode:
                    teleportCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree90,
                        GestureCommand.Condition.Allow);
                    handMenuCommand.AddOrientCondition(
                        GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree45,
                        GestureCommand.Condition.Allow);

                    rightHandRotateCommand = new HandTrackingTeleportCommand(OnPalmMatchStart, OnPalmMatchHolding, OnPalmMatchEnd);
                    leftHandRotateCommand = new HandTrackingTeleportCommand(OnPalmMatchStart, OnPalmMatchHolding, OnPalmMatchEnd);
                    break;
                case HandTrackingTeleportMode.Gun:
                    // Gun mode: the opening Gun gesture must be within 90 degrees of Up and not
                    // within 45 degrees of Side. The PinchGun rotate gesture starts with the same
                    // strict HandUp 35 and Side 45 pair that addRotateCondition restores.
                    handMenuCommand.AddOrientCondition(GestureCommand.HandOrientation.Up,
                        GestureCommand.LimitAngle.Degree90,
                        GestureCommand.Condition.Allow);
                    handMenuCommand.AddOrientCondition(GestureCommand.HandOrientation.Side,
                            GestureCommand.LimitAngle.Degree45,
                            GestureCommand.Condition.Exclude);

                    handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.HandUp,
                            GestureCommand.LimitAngle.Degree35,
                            GestureCommand.Condition.Allow);
                    handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.Side,
                            GestureCommand.LimitAngle.Degree45,
                            GestureCommand.Condition.Allow);
                    break;
            }
        }

        

        /// <summary>
        /// Restores the strict starting conditions for the PinchGun rotate gesture. It clears
        /// first, so repeated calls do not stack conditions. PinchRotateState calls it on exit so
        /// that idle detection is strict again.
        /// </summary>
        public void addRotateCondition()
        {
            removeRotationCondition();
            handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.HandUp,
                            GestureCommand.LimitAngle.Degree35,
                            GestureCommand.Condition.Allow);
            handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.Side,
                            GestureCommand.LimitAngle.Degree45,
                            GestureCommand.Condition.Allow);
        }

        /// <summary>
        /// Widens both limits to 60 degrees so the rotate gesture stays matched more easily while
        /// pinch rotate is active. It is applied on entering the state and again after each pinch
        /// release.
        /// </summary>
        public void lowerRotateCondition()
        {
            removeRotationCondition();
            handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.HandUp,
                            GestureCommand.LimitAngle.Degree60,
                            GestureCommand.Condition.Allow);
            handRotateCommand.AddOrientCondition(GestureCommand.HandOrientation.Side,
                            GestureCommand.LimitAngle.Degree60,
                            GestureCommand.Condition.Allow);
        }

        /// <summary>
        /// Drops every orientation condition. PinchRotateState does this on pinch-down, so moving
        /// the hand during the drag cannot end the rotate gesture.
        /// </summary>
        public void removeRotationCondition()
        {
            handRotateCommand.removeAllCondition();
        }


        #endregion



        #region Gesture command functions

        /// <summary>
        /// Polling path for the palm gesture, used only in FistAndSweepMode; other modes do nothing
        /// here. The right hand is checked before the left, so when both change in one frame the
        /// right hand's transitions are dispatched first.
        /// </summary>
        public void CheckGesture(GestureConditionCallback callback)
        {
            if(teleportMode == HandTrackingTeleportMode.FistAndSweepMode)
            {
                CheckHandGesture(rightHandRotateCommand, Hand.RIGHT, callback);
                CheckHandGesture(leftHandRotateCommand, Hand.LEFT, callback);
            }
        }


        /// <summary>
        /// Converts a per-frame boolean into press-down, hold and press-up calls on the command.
        /// Current true and previous false gives press-down; both true gives hold; current false
        /// and previous true gives press-up; both false gives nothing. The new value is recorded
        /// with SetHandGestureMatch before the previous flag is read.
        /// </summary>
        void CheckHandGesture(GestureCommand gestureCommand, Hand handId, GestureConditionCallback callback)
        {
            bool isPalmOut = callback.Invoke(handId);
            gestureCommand.SetHandGestureMatch(handId, isPalmOut);

            bool previous = (handId == Hand.RIGHT) ? gestureCommand.IsPreviousRightHandGestureMatch : gestureCommand.IsPreviousLeftHandGestureMatch;
            bool prev2Curr = isPalmOut && !previous;
            bool prev2prev = isPalmOut && previous;
            bool curr2prev = !isPalmOut && previous;

            if (prev2Curr)
            {
                gestureCommand.ExecuteCommandPressDown(handId);
            }
            if (prev2prev)
            {
                gestureCommand.ExecuteCommandPress(handId);
            }
            if (curr2prev)
            {
                gestureCommand.ExecuteCommandPressUp(handId);
            }
        }
        #endregion

        private void SetShowRaycast(bool show)
        {
            // Acts only on the trigger hand's manager. Gun mode hides this ray while ray cast or
            // rotate is active and shows it again when they end.
            var handManager = currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
            handManager.SetShowRaycast(show);
        }

        #region State: Idle
        /// <summary>
        /// Common base for the states. Being nested, the states can read and write the controller's
        /// private fields and call its private methods. Overrides must keep StateEnter and
        /// StateExit symmetric in what they subscribe.
        /// </summary>
        private abstract class TeleporterState
        {
            protected HandTrackingTeleportController teleportController;

            public TeleporterState(HandTrackingTeleportController teleportController)
            {
                this.teleportController = teleportController;
            }

            public virtual void StateEnter()
            {
            }

            public virtual void StateUpdate()
            {
            }

            public virtual void StateExit()
            {
            }

            /// <summary>
            /// Returns true when the hand is detected and its forward axis lies within 30 degrees
            /// of a horizontal direction perpendicular to the head-to-hand line. With the hand
            /// straight ahead along +z, aroundDir is (0,0,1), and Cross(up, aroundDir) gives
            /// (1,0,0). The left hand must therefore point toward +x, and the right hand, which
            /// uses -aroundDir, toward -x. Other hand values return false.
            /// </summary>
            protected bool OnCheckPalmStatus(Hand handId)
            {
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                if (!handManager.IsHandDetected) return false;

                GestureType curGestureType = HandTrackingSystem.instance.Input.GetGesture(handId);

                float threshold = 30;
                Transform handTransform = handManager.HandObj.transform;
                Vector3 aroundDir = (handTransform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
                // Zeroing y before normalizing keeps the reference direction horizontal, so
                // raising or lowering the hand does not tilt it.
                aroundDir.y = 0; aroundDir.Normalize();
                float angle;
                Vector3 dir;
                switch (handId)
                {
                    case Hand.LEFT:
                        dir = Vector3.Cross(Vector3.up, aroundDir);
                        angle = Vector3.Angle(handTransform.forward, dir);
                        break;
                    case Hand.RIGHT:
                        dir = Vector3.Cross(Vector3.up, -aroundDir);
                        angle = Vector3.Angle(handTransform.forward, dir);
                        break;
                    default:
                        return false;
                }

                return angle <= threshold;
            }

            /// <summary>
            /// True when the hand's forward points well downward. A dot product below -0.55 means
            /// the forward axis is more than about 123 degrees from world up. Hand detection is not
            /// checked here.
            /// </summary>
            protected bool IsHandFlipDown(Hand handId)
            {
                var hand = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager.HandObj.transform : HandTrackingSystem.instance.RightHandManager.HandObj.transform;
                return Vector3.Dot(hand.forward, Vector3.up) < -0.55f;
            }
        }

        /// <summary>
        /// Waits for the gesture that starts teleport or rotation. It resets isTeleportMode and, in
        /// Gun mode, puts the hand input into its no-pinch configuration.
        /// </summary>
        private class IdleState : TeleporterState
        {
            /// <summary>
            /// Vertical gap in world units between head and hand. The hand must be less than this
            /// far below the head for the start gesture to count in the other idle handlers.
            /// </summary>
            private const float handOffsetThreshold = 0.4f;

            public IdleState(HandTrackingTeleportController teleportController) : base(teleportController)
            {

            }

            /// <summary>
            /// The open gesture is subscribed on the hold delegate rather than the start delegate,
            /// so the transition happens on the first hold callback, including after re-entry while
            /// the gesture is still held. Gun mode likewise enters pinch rotate from the PinchGun
            /// hold callback.
            /// </summary>
            public override void StateEnter()
            {
                Debug.Log("HandDebug::IdleState::StateEnter");
                teleportController.isTeleportMode = false;
                teleportController.gestureMatchCallbacks += OnGestureMatchStart;
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.palmMatchStartCallbacks += OnPalmMatchStart;
                        break;
                    case HandTrackingTeleportMode.Gun:
                        teleportController.rotateMatchCallbacks += onRotateMatchStart;

                        // setting hand condition
                         HandTrackingSystem.instance.Input.SetNoPinch(true); // turn off pinch
                         HandTrackingSystem.instance.Input.SetEasyTrigger(false);
                         HandTrackingSystem.instance.Input.SetAlwaysTrigger(false);

                        break;
                }
            }

            /// <summary>
            /// Only FistAndSweepMode has work here: palm status is polled each frame so palm events
            /// reach OnPalmMatchStart.
            /// </summary>
            public override void StateUpdate()
            {
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.CheckGesture(this.OnCheckPalmStatus);
                        break;
                }
            }

            /// <summary>
            /// Removes exactly what StateEnter added for the same mode. Point and Fist modes added
            /// only the shared gesture handler.
            /// </summary>
            public override void StateExit()
            {
                Debug.Log("HandDebug::IdleState::StateExit");
                teleportController.gestureMatchCallbacks -= OnGestureMatchStart;
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.palmMatchStartCallbacks -= OnPalmMatchStart;
                        break;
                    case HandTrackingTeleportMode.Gun:
                        teleportController.rotateMatchCallbacks -= onRotateMatchStart;
                        break;
                }
            }

            /// <summary>
            /// Unlike the palm handler, the head-to-hand offset check here only logs and never
            /// blocks. When canTeleport is true, the hand is recorded as the trigger hand. Point
            /// mode then goes through prepare, a hold timer, while the Fist and Gun modes open ray
            /// cast at once.
            /// </summary>
            private void OnGestureMatchStart(Hand handId)
            {
                Debug.Log("HandDebug::IdleState::OnGestureMatchStart");
                Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 handPos = handManager.HandObj.transform.position;
                float handOffset = headPos.y - handPos.y;
                if (handOffset >= handOffsetThreshold)
                {
                    Debug.Log($"IdleState::OnGestureMatchStart handOffset:{handOffset} handOffsetThreshold:{handOffsetThreshold}");
                }
                if (teleportController.canTeleport)
                {
                    // if the target location valid, change state to raycastState
                    // called by by event
                    Debug.Log($"HandDebug::IdleState::OnGestureMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;

                    switch (teleportController.teleportMode)
                    {
                        case HandTrackingTeleportMode.PointMode:
                            teleportController.SetState(teleportController.prepareState);
                            break;
                        case HandTrackingTeleportMode.FistMode:
                            teleportController.SetState(teleportController.rayCastState);
                            break;
                        case HandTrackingTeleportMode.FistAndSweepMode:
                            teleportController.SetState(teleportController.rayCastState);
                            break;
                        case HandTrackingTeleportMode.Gun:
                            teleportController.SetState(teleportController.rayCastState);
                            break;
                        default:
                            break;
                    }
                }
            }

            /// <summary>
            /// For example, with the head at y 1.6 and the hand at y 1.1 the offset is 0.5, which
            /// is at least 0.4, so the event is ignored. With the hand at 1.3 the offset is 0.3 and
            /// the hand proceeds to prepare, but only in FistAndSweepMode.
            /// </summary>
            private void OnPalmMatchStart(Hand handId)
            {
                Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 handPos = handManager.HandObj.transform.position;
                float handOffset = headPos.y - handPos.y;
                if (handOffset >= handOffsetThreshold)
                {
                    Debug.Log($"IdleState::OnPalmMatchStart handOffset:{handOffset} handOffsetThreshold:{handOffsetThreshold}");
                    return;
                }
                if (teleportController.canTeleport)
                {
                    // if the target location valid, change state to raycastState
                    // called by by event
                    Debug.Log($"IdleState::OnPalmMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;

                    switch (teleportController.teleportMode)
                    {
                        case HandTrackingTeleportMode.FistAndSweepMode:
                            teleportController.SetState(teleportController.prepareState);
                            break;
                    }
                }
            }

            /// <summary>
            /// Fires on PinchGun hold callbacks in Gun mode. When canTeleport is true it records
            /// the hand and enters pinch rotate; otherwise nothing happens.
            /// </summary>
            private void onRotateMatchStart(Hand handId)
            {
                Debug.Log("HandDeubg::IdleState::onRotateMatchStart");
                if (teleportController.canTeleport)
                {
                    // if the target location valid, change state to raycastState
                    // called by by event
                    Debug.Log($"HandDeubg::IdleState::onRotateMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;
                    teleportController.SetState(teleportController.pinchRotateState);
                    
                }
            }
        }
        #endregion

        #region State: Prepare
        /// <summary>
        /// Hold-to-confirm step. The gesture must be held for PrepareDuration while a circular
        /// progress bar fills, then the state moves on. Releasing or restarting the gesture earlier
        /// returns to where it came from. Only Point and FistAndSweep modes reach this state.
        /// </summary>
        private class PrepareState : TeleporterState
        {
            /// <summary>
            /// Seconds the gesture must be held before the transition fires.
            /// </summary>
            private static readonly float PrepareDuration = 0.3f;

            private GameObject progressBarObj;
            private CircleFillHandler progressBarView;
            private float startTime;
            /// <summary>
            /// Unclamped fraction of the hold time. For example, with startTime 10.0 and Time.time
            /// 10.15 it is 0.15 / 0.3 = 0.5, so the bar shows 50.
            /// </summary>
            private float Progress => (Time.time - startTime) / PrepareDuration;

            public PrepareState(HandTrackingTeleportController teleportController) : base(teleportController)
            {
            }

            /// <summary>
            /// In FistAndSweepMode the palm hold drives the timer and no gesture-hold handler is
            /// attached. The bar is parented to the trigger hand's object and then placed at the
            /// hand ray, so it follows the hand between updates.
            /// </summary>
            public override void StateEnter()
            {
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        teleportController.gestureMatchStartCallbacks += OnGestureMatchStart;
                        teleportController.gestureMatchCallbacks += OnGestureMatch;
                        teleportController.gestureMatchEndCallbacks += OnGestureMatchEnd;
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.gestureMatchStartCallbacks += OnGestureMatchStart;
                        teleportController.gestureMatchEndCallbacks += OnGestureMatchEnd;
                        teleportController.palmMatchStartCallbacks += OnGestureMatchStart;
                        teleportController.palmMatchCallbacks += OnGestureMatch;
                        teleportController.palmMatchEndCallbacks += OnGestureMatchEnd;
                        break;
                }
                startTime = Time.time;

                // instantiate progress bar
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                progressBarObj = Instantiate(VRMeetingPrefabManager.instance.HandTrackingPrefabsCategory.teleportCircularProgressBarPrefab);
                progressBarObj.transform.parent = hand.HandObj.transform;
                UpdateProgressBarPositionAndRotation();

                progressBarView = progressBarObj.GetComponent<CircleFillHandler>();
                progressBarView.fillValue = 0;

                Debug.Log("PrepareState::StateEnter");
            }


            /// <summary>
            /// In FistAndSweepMode the palm is still polled here, so palm hold and release events
            /// keep arriving while the timer runs.
            /// </summary>
            public override void StateUpdate()
            {
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.CheckGesture(this.OnCheckPalmStatus);
                        break;
                }
            }

            /// <summary>
            /// Destroys the progress bar created on entry. Each entry creates a new bar and each
            /// exit removes it.
            /// </summary>
            public override void StateExit()
            {
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        teleportController.gestureMatchStartCallbacks -= OnGestureMatchStart;
                        teleportController.gestureMatchCallbacks -= OnGestureMatch;
                        teleportController.gestureMatchEndCallbacks -= OnGestureMatchEnd;
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.gestureMatchStartCallbacks -= OnGestureMatchStart;
                        teleportController.gestureMatchEndCallbacks -= OnGestureMatchEnd;
                        teleportController.palmMatchStartCallbacks -= OnGestureMatchStart;
                        teleportController.palmMatchCallbacks -= OnGestureMatch;
                        teleportController.palmMatchEndCallbacks -= OnGestureMatchEnd;
                        break;
                }

                Destroy(progressBarObj);

                Debug.Log("PrepareState::StateExit");
            }

            /// <summary>
            /// A fresh start of the gesture before the timer completes cancels the hold. The state
            /// returns to ray cast if it came from there (isTeleportMode true) and otherwise to
            /// idle.
            /// </summary>
            private void OnGestureMatchStart(Hand handId)
            {
                if (handId != teleportController.currentTriggerHand)
                {
                    return;
                }

                Debug.Log($"PrepareState::OnGestureMatchStart isTeleportMode: {teleportController.isTeleportMode}");
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        if (teleportController.isTeleportMode)
                        {
                            teleportController.SetState(teleportController.rayCastState);
                        } else
                        {
                            teleportController.SetState(teleportController.idleState);
                        }    
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        if (teleportController.isTeleportMode)
                        {
                            teleportController.SetState(teleportController.rayCastState);
                        }
                        else
                        {
                            teleportController.SetState(teleportController.idleState);
                        }
                        break;
                }
            }

            /// <summary>
            /// When Progress reaches 1, Point mode toggles: from idle it opens ray cast, and from
            /// ray cast it returns to idle. FistAndSweep always goes to sweep rotate. The return
            /// keeps the bar from being touched after SetState has destroyed it; below 1 the bar is
            /// repositioned and refilled.
            /// </summary>
            private void OnGestureMatch(Hand handId)
            {
                if (handId != teleportController.currentTriggerHand)
                {
                    return;
                }
                if (Progress >= 1)
                {
                    Debug.Log($"PrepareState::OnGestureMatch Progress:{Progress} currentTriggerHand:{teleportController.currentTriggerHand}");
                    switch (teleportController.teleportMode)
                    {
                        case HandTrackingTeleportMode.PointMode:
                            if (teleportController.isTeleportMode)
                            {
                                teleportController.SetState(teleportController.idleState);
                            } else
                            {
                                teleportController.SetState(teleportController.rayCastState);
                            }
                            break;
                        case HandTrackingTeleportMode.FistAndSweepMode:
                            teleportController.SetState(teleportController.rotateState);
                            break;
                    }

                    return;
                }

                UpdateProgressBarPositionAndRotation();
                progressBarView.fillValue = Progress * 100f;
            }

            /// <summary>
            /// Releasing early returns to the previous state, using the same isTeleportMode rule as
            /// a restarted gesture.
            /// </summary>
            private void OnGestureMatchEnd(Hand handId)
            {
                if (handId != teleportController.currentTriggerHand)
                {
                    return;
                }
                Debug.Log($"PrepareState::OnGestureMatchEnd isTeleportMode: {teleportController.isTeleportMode}");
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        if (teleportController.isTeleportMode)
                        {
                            teleportController.SetState(teleportController.rayCastState);
                        }
                        else
                        {
                            teleportController.SetState(teleportController.idleState);
                        }
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        if (teleportController.isTeleportMode)
                        {
                            teleportController.SetState(teleportController.rayCastState);
                        }
                        else
                        {
                            teleportController.SetState(teleportController.idleState);
                        }
                        break;
                }
            }

            /// <summary>
            /// The bar's forward is set to the vector from the head to the bar, so it lines up with
            /// the viewer's line of sight to it.
            /// </summary>
            private void UpdateProgressBarPositionAndRotation()
            {
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                progressBarObj.transform.position = hand.HandRayObj.transform.position + Vector3.up * 0.03f; // raise up a little bit to prevent the bar be hide by ray obj
                progressBarObj.transform.forward = progressBarObj.transform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            }
        }
        #endregion

        #region State: HandMenu
        /// <summary>
        /// Spawns a hand menu prefab at the trigger hand's pose and decides the next state when the
        /// menu reports it closed.
        /// </summary>
        private class HandMenuState : TeleporterState
        {
            private GameObject handMenuObj;
            private HandTrackingHandMenuController handMenuController;

            public HandMenuState(HandTrackingTeleportController teleportController) : base(teleportController)
            {
            }

            public override void StateEnter()
            {
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                // The menu is placed once at the hand's position and rotation and is not parented,
                // so it stays put when the hand moves.
                handMenuObj = Instantiate(VRMeetingPrefabManager.instance.HandTrackingPrefabsCategory.handMenuPrefab);
                handMenuObj.transform.position = hand.HandObj.transform.position;
                handMenuObj.transform.rotation = hand.HandObj.transform.rotation;
                handMenuController = handMenuObj.GetComponent<HandTrackingHandMenuController>();
                handMenuController.OnCloseMenu += OnHandMenuClose;
                Debug.Log("HandMenuState::StateEnter");
            }

            public override void StateUpdate()
            {
            }

            public override void StateExit()
            {
                // The close handler is detached before the menu object is destroyed, so a closing
                // menu cannot call back into a state that has already exited.
                handMenuController.OnCloseMenu -= OnHandMenuClose;
                Destroy(handMenuObj);
                Debug.Log("HandMenuState::StateExit");
            }

            /// <summary>
            /// Outcome by case: in teleport mode a button click goes to idle and a dismissal
            /// returns to ray cast. Outside teleport mode a button click opens ray cast and a
            /// dismissal goes to idle.
            /// </summary>
            private void OnHandMenuClose(bool isClickButton)
            {
                Debug.Log($"HandMenuState::OnHandMenuClose isTeleportMode: {teleportController.isTeleportMode} isClickButton: {isClickButton}");
                if (teleportController.isTeleportMode)
                {
                    if (isClickButton)
                    {
                        teleportController.SetState(teleportController.idleState);
                    }
                    else
                    {
                        teleportController.SetState(teleportController.rayCastState);
                    }    
                }
                else
                {
                    if (isClickButton)
                    {
                        teleportController.SetState(teleportController.rayCastState);
                    }
                    else
                    {
                        teleportController.SetState(teleportController.idleState);
                    }
                }                
            }
        }
        #endregion

        #region State: RayCast
        /// <summary>
        /// Active teleport aiming. Each frame the trigger hand's ray either targets rotate UI
        /// buttons or drives the teleport ray, and a pinch (or fist in Fist modes) acts on
        /// whichever was under the ray.
        /// </summary>
        private class RayCastState : TeleporterState
        {
            /// <summary>
            /// Snap-turn angle in degrees for the arrow buttons. Left uses the negative value.
            /// </summary>
            private static readonly float RotateDegree = 45;
            private static readonly float handOffsetThreshold = 0.4f;

            private GameObject rotateUIObj;
            private HandTrackingRotateUIView rotateUIView;
            private TextMeshProUGUI messageText;
            private HandTrackingUIType selectedUIType;
            /// <summary>
            /// Seconds during which pinches are ignored after a teleport or arrow turn, so one
            /// pinch cannot fire twice.
            /// </summary>
            private static readonly float CoolDownTime = 0.05f;
            private bool isCoolDownTime;

            public RayCastState(HandTrackingTeleportController teleportController) : base(teleportController)
            {
            }

            /// <summary>
            /// teleportMode and SetTeleportModeEnable are set before the pinch handlers are
            /// attached, so the pinch command is already registered for the trigger hand. Point
            /// mode acts on pinch release, the other modes on pinch-down. The rotate UI is built
            /// only in Point and Fist modes, and its arrows are enabled only for the trigger hand.
            /// </summary>
            public override void StateEnter()
            {
                Debug.Log("HandDebug::RayCastState::StateEnter");
                EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);

                bool shouldDisplaySelfControlledTeleportUI = true;

                isCoolDownTime = false;
                teleportController.isTeleportMode = true; // Set to teleport mode
                teleportController.SetTeleportModeEnable(true); // Set hand command
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        teleportController.gestureMatchStartCallbacks += OnGestureMatchStart;
                        teleportController.pinchUpCallbacks += OnPinch;
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        teleportController.pinchDownCallbacks += OnPinch;
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.palmMatchStartCallbacks += OnPalmMatchStart;
                        teleportController.pinchDownCallbacks += OnPinch;
                        shouldDisplaySelfControlledTeleportUI = false;
                        break;
                    case HandTrackingTeleportMode.Gun:
                        teleportController.gestureMatchEndCallbacks += OnGestureMatchEnd;
                        teleportController.pinchDownCallbacks += OnPinch;
                        shouldDisplaySelfControlledTeleportUI = false;
                        // Hand condition need to be change
                        HandTrackingSystem.instance.Input.SetNoPinch(false); // turn on pinch
                        break;
                }
                teleportController.StartRayCast(teleportController.currentTriggerHand); // Set ray
                EventBus.TriggerEvent(new TelemetryOpenTeleportMenuEvent());

                if (shouldDisplaySelfControlledTeleportUI)
                {
                    rotateUIObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.HandTrackingPrefabsCategory.teleportRotateUIPrefab);
                    rotateUIView = rotateUIObj.GetComponent<HandTrackingRotateUIView>();

                    rotateUIView.SetTeleportMode(teleportController.teleportMode);
                    var isRightHand = teleportController.currentTriggerHand == Hand.RIGHT;
                    rotateUIView.SetHandInteractable(Hand.RIGHT, isRightHand);
                    rotateUIView.SetHandInteractable(Hand.LEFT, !isRightHand);

                    Debug.Log($"RayCastState::StateEnter Instantiate rotateUIObj currentTriggerHand:{teleportController.currentTriggerHand}");
                }                
            }

            /// <summary>
            /// Fist modes cancel and return to idle as soon as the trigger hand flips palm-down,
            /// and the return skips this frame's ray work. FistAndSweep keeps polling the palm so
            /// that opening the hand can move to prepare.
            /// </summary>
            public override void StateUpdate()
            {
                var isRightHand = teleportController.currentTriggerHand == Hand.RIGHT;
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        if (IsHandFlipDown(teleportController.currentTriggerHand))
                        {
                            Debug.LogError($"RayCastState::StateUpdate Hand flip down!");
                            teleportController.CancelTeleport();
                            teleportController.SetState(teleportController.idleState);
                            return;
                        }
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        if (IsHandFlipDown(teleportController.currentTriggerHand))
                        {
                            Debug.LogError($"RayCastState::StateUpdate Hand flip down!");
                            teleportController.CancelTeleport();
                            teleportController.SetState(teleportController.idleState);
                            return;
                        }
                        teleportController.CheckGesture(this.OnCheckPalmStatus);
                        break;
                    case HandTrackingTeleportMode.Gun:
                        // nothing here
                        break;
                }

                // Ray
                var handRay = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform : HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                Vector3 start = handRay.position;
                Vector3 end = handRay.forward;
                Ray ray = new Ray(start, end);
                RaycastHit hit;
                // The ray only tests colliders on the UI layer, within 40 units, so scene geometry
                // never blocks button selection.
                int layerMask = 1 << LayerMask.NameToLayer("UI");
                HandTrackingUIItem uiItem = null;
                if (Physics.Raycast(ray, out hit, 40f, layerMask) && hit.collider != null)
                {
                    uiItem = hit.collider.GetComponent<HandTrackingUIItem>();
                }

                // Uses only the trigger hand's laser pointer hover flag. The other hand hovering
                // does not highlight the rotate UI.
                bool isHovering = (!isRightHand && teleportController.isLeftHandHovering) || (isRightHand && teleportController.isRightHandHovering);

                rotateUIView?.SetHover(isHovering);

                // When a button is under the ray, the teleport visualization is hidden and the
                // button type is stored. Otherwise the teleport raycast runs every frame. OnPinch
                // uses the type stored by the most recent update.
                if (uiItem != null)
                {
                    selectedUIType = uiItem.UIType;
                    teleportController.HideTeleportVisualization();
                } else {
                    selectedUIType = HandTrackingUIType.None;
                    teleportController.DoRayCast();
                }
                
            }

            /// <summary>
            /// Order matters: the ray is ended and hidden, and then the pinch command is
            /// unregistered while currentTriggerHand still matches the hand used at registration.
            /// The rotate UI, if one was created, is destroyed last.
            /// </summary>
            public override void StateExit()
            {
                Debug.Log("HandDebug::RayCastState::StateExit");
                EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.PointMode:
                        teleportController.pinchUpCallbacks -= OnPinch;
                        teleportController.gestureMatchStartCallbacks -= OnGestureMatchStart;
                        break;
                    case HandTrackingTeleportMode.FistMode:
                        teleportController.pinchDownCallbacks -= OnPinch;
                        break;
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        teleportController.palmMatchStartCallbacks -= OnPalmMatchStart;
                        teleportController.pinchDownCallbacks -= OnPinch;
                        break;
                    case HandTrackingTeleportMode.Gun:
                        teleportController.gestureMatchEndCallbacks -= OnGestureMatchEnd;
                        teleportController.pinchDownCallbacks -= OnPinch;
                        break;
                }
                teleportController.EndRayCast(teleportController.currentTriggerHand); // Cancle ray
                teleportController.HideTeleportVisualization(); // Hide teleport
                teleportController.SetTeleportModeEnable(false); // Cancle hand command

                // Destroy UI
                if (rotateUIObj != null)
                {
                    Destroy(rotateUIObj);
                }
            }

            /// <summary>
            /// Ignored during cooldown or for the other hand. A lost trigger hand cancels the
            /// teleport but stays in this state. Arrows turn by 45 degrees and start cooldown,
            /// Close cancels and goes idle, and Tutorial does nothing. With no button, the teleport
            /// runs when canTeleport is true and is cancelled otherwise.
            /// </summary>
            private void OnPinch(Hand handId)
            {
                Debug.Log($"HandDebug::RayCastState::OnPinch");
                if (isCoolDownTime)
                {
                    Debug.Log("RayCastState::OnPinch Skip when in cool down");
                    return; // just skip
                }
                if (teleportController.currentTriggerHand != handId)
                {
                    Debug.Log($"RayCastState::OnPinch  handId: {handId} currentTriggerHand:{teleportController.currentTriggerHand}");
                    return;
                }
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                if (!hand.IsHandDetected)
                {
                    teleportController.CancelTeleport();
                    Debug.Log($"RayCastState::OnPinch IsHandDetected:false currentTriggerHand:{teleportController.currentTriggerHand}");
                    return;
                }
                switch (selectedUIType)
                {
                    case HandTrackingUIType.LeftArrow:
                        {
                            teleportController.DoRotation(teleportController.currentTriggerHand, -RotateDegree);
                            // The coroutine runs on the controller because the state is a plain
                            // object and cannot start coroutines itself.
                            teleportController.StartCoroutine(OnCoolDown()); // Add cool down
                            Debug.Log($"RayCastState::OnPinch  handId: {teleportController.currentTriggerHand} currentRotateDegree: {-RotateDegree}");
                            break;
                        }
                    case HandTrackingUIType.RightArrow:
                        {
                            teleportController.DoRotation(teleportController.currentTriggerHand, RotateDegree);
                            teleportController.StartCoroutine(OnCoolDown()); // Add cool down
                            Debug.Log($"RayCastState::OnPinch  handId: {teleportController.currentTriggerHand} currentRotateDegree: {RotateDegree}");
                            break;
                        }
                    case HandTrackingUIType.Close:
                        {
                            OnCloseBtnClick();
                            break;
                        }
                    case HandTrackingUIType.Tutorial:
                        {
                            break;
                        }
                    case HandTrackingUIType.None:
                    default:
                        {
                            if (teleportController.canTeleport)
                            {
                                teleportController.DoTeleport();
                                teleportController.StartCoroutine(OnCoolDown()); // Add cool down
                            }
                            else
                            {
                                teleportController.CancelTeleport();
                                Debug.Log($"RayCastState::OnPinch canTeleport:false currentTriggerHand:{teleportController.currentTriggerHand}");
                            }
                            break;
                        }
                }
            }

            /// <summary>
            /// Point mode: repeating the point gesture with the hand less than 0.4 below the head
            /// cancels the teleport and goes to prepare. Because isTeleportMode is still true,
            /// finishing that hold returns to idle.
            /// </summary>
            private void OnGestureMatchStart(Hand handId)
            {
                Debug.Log("HandDebug::RayCastState::OnGestureMatchStart");
                if (teleportController.currentTriggerHand != handId)
                {
                    Debug.Log($"RayCastState::OnGestureMatchStart  handId: {handId} currentTriggerHand:{teleportController.currentTriggerHand}");
                    return;
                }

                Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 handPos = handManager.HandObj.transform.position;
                float handOffset = headPos.y - handPos.y;
                if (handOffset >= handOffsetThreshold)
                {
                    Debug.Log($"RayCastState::OnGestureMatchStart handOffset:{handOffset} handOffsetThreshold:{handOffsetThreshold}");
                    return;
                }
                teleportController.CancelTeleport();
                teleportController.SetState(teleportController.prepareState);
            }

            /// <summary>
            /// Gun mode: dropping the gun pose with the trigger hand ends aiming, cancelling the
            /// teleport and returning to idle.
            /// </summary>
            private void OnGestureMatchEnd(Hand handId)
            {
                if (teleportController.currentTriggerHand != handId)
                {
                    Debug.Log($"RayCastState::OnGestureMatchEnd  handId: {handId} currentTriggerHand:{teleportController.currentTriggerHand}");
                    return;
                }
                Debug.Log("HandDebug::RayCastState::OnGestureMatchEnd");
                teleportController.CancelTeleport();
                teleportController.SetState(teleportController.idleState);
            }

            /// <summary>
            /// FistAndSweep: an open palm held less than 0.4 below the head re-records the trigger
            /// hand and goes to prepare, where finishing the hold leads to sweep rotate.
            /// </summary>
            private void OnPalmMatchStart(Hand handId)
            {
                Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 handPos = handManager.HandObj.transform.position;
                float handOffset = headPos.y - handPos.y;
                if (handOffset >= handOffsetThreshold)
                {
                    Debug.Log($"RayCastState::OnPalmMatchStart handOffset:{handOffset} handOffsetThreshold:{handOffsetThreshold}");
                    return;
                }
                if (teleportController.canTeleport)
                {
                    Debug.Log($"RayCastState::OnPalmMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;

                    switch (teleportController.teleportMode)
                    {
                        case HandTrackingTeleportMode.FistAndSweepMode:
                            teleportController.SetState(teleportController.prepareState);
                            break;
                    }
                }
            }

            /// <summary>
            /// When canTeleport is true, this records the hand and switches to pinch rotate.
            /// </summary>
            private void onRotateMatchStart(Hand handId)
            {
                Debug.Log($"HandDebug::RayCastState::onRotateMatchStart");
                if (teleportController.canTeleport)
                {
                    teleportController.currentTriggerHand = handId;
                    teleportController.SetState(teleportController.pinchRotateState);
                }
            }

            /// <summary>
            /// After a teleport finishes, the rotate UI is moved straight in front of the player's
            /// new position. Modes without that UI do nothing here.
            /// </summary>
            private void OnStopTeleporting(StopTeleportingEvent eventArg)
            {

                Debug.Log($"HandDebug::RayCastState::OnStopTeleporting");
                if (rotateUIObj == null)
                {
                    return;
                }

                rotateUIView.MoveInFrontOfPlayerImmediately();
            }

            private void OnCloseBtnClick()
            {
                Debug.Log("RayCastState::OnCloseBtnClick");
                teleportController.CancelTeleport();       //Cancle ray
                teleportController.SetState(teleportController.idleState);
            }

            /// <summary>
            /// The flag stays true for CoolDownTime seconds after the call and is then cleared.
            /// </summary>
            private IEnumerator OnCoolDown()
            {
                isCoolDownTime = true;
                yield return new WaitForSeconds(CoolDownTime);
                isCoolDownTime = false;
            }
        }
        #endregion

        #region State: SweepRotate
        /// <summary>
        /// FistAndSweep turning. Sweeping the trigger hand sideways from where it was on entry
        /// snaps the view 45 degrees left or right. A fist gesture switches back to ray cast, and
        /// flipping the hand down cancels.
        /// </summary>
        private class SweepRotateState : TeleporterState
        {
            private static readonly float RotateDegree = 45;
            private static readonly float handOffsetThreshold = 0.4f;

            private GameObject rotateUIObj;
            private HandTrackingRotateUIView rotateUIView;
            private TextMeshProUGUI messageText;
            /// <summary>
            /// Seconds after each turn during which sweeps are ignored. The same cooldown also runs
            /// on entry, so no sweep counts during the first 0.5 seconds.
            /// </summary>
            private static readonly float CoolDownTime = 0.5f;
            private bool isCoolDownTime;

            private Vector3 initHandDir;
            private Vector3 initHandRight;
            private Vector3 lastHandPos;
            /// <summary>
            /// Minimum hand displacement per frame, in rig-local units, for a sweep to count. It is
            /// measured per frame, so the needed speed scales with frame rate; at 72 frames per
            /// second it is 0.02 × 72 = 1.44 units per second.
            /// </summary>
            private static readonly float SweepSpeed = 0.02f;
            private SweepRegion sweepRegion = SweepRegion.Center;

            enum SweepRegion
            {
                Left,
                Center,
                Right
            }

            public SweepRotateState(HandTrackingTeleportController teleportController) : base(teleportController)
            {
            }

            /// <summary>
            /// Records the horizontal head-to-hand direction in camera-rig space and its
            /// perpendicular initHandRight. For example, a hand straight ahead gives initHandDir
            /// (0,0,1) and Cross(up, that) gives (1,0,0). Later sweeps are judged against these,
            /// and lastHandPos seeds the first frame's movement.
            /// </summary>
            public override void StateEnter()
            {
                // Add events
                EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                teleportController.gestureMatchStartCallbacks += OnGestureMatchStart;

                teleportController.isTeleportMode = true; // Set to teleport mode
                teleportController.SetRotateMode(true); // Set hand command
                teleportController.HideTeleportVisualization();
                EventBus.TriggerEvent(new TelemetryOpenTeleportMenuEvent());

                rotateUIObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.HandTrackingPrefabsCategory.teleportRotateUIPrefab);
                rotateUIView = rotateUIObj.GetComponent<HandTrackingRotateUIView>();
                rotateUIView.SetTeleportMode(teleportController.teleportMode);

                Debug.Log($"SweepRotateState::StateEnter Instantiate rotateUIObj currentTriggerHand:{teleportController.currentTriggerHand}");

                // Init cool down para
                isCoolDownTime = false;

                // Init region
                sweepRegion = SweepRegion.Center;

                HandTrackingTeleportController handController = teleportController;
                var handManager = handController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;

                initHandDir = (handManager.HandObj.transform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position).normalized; // hand in world space
                // Converting to rig space keeps the reference stable when the rig itself has been
                // rotated by earlier turns.
                initHandDir = VRSystem.instance.CameraRigRoot.transform.InverseTransformDirection(initHandDir);
                initHandDir.y = 0;
                initHandDir.Normalize();
                initHandRight = Vector3.Cross(Vector3.up, initHandDir);
                lastHandPos = handManager.HandObj.transform.position;

                // Check if hand is sweep
                teleportController.StartCoroutine(OnCoolDown());
            }

            /// <summary>
            /// Undoes StateEnter: the listeners are removed, SetRotateMode(false) announces the
            /// stop and, in Gun mode, unregisters the pinch, and the rotate UI is destroyed.
            /// </summary>
            public override void StateExit()
            {

                // remove event
                EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                teleportController.gestureMatchStartCallbacks -= OnGestureMatchStart;

                // Cancle visulaize
                // Hide teleport
                teleportController.HideTeleportVisualization();
                teleportController.SetRotateMode(false); // Cancle hand command

                // Destroy UI
                if (rotateUIObj != null)
                {
                    Destroy(rotateUIObj);
                }
            }

            /// <summary>
            /// Only FistAndSweepMode reaches this state through prepare, so the flip-down cancel
            /// applies there. The UI ray is cast each frame before the sweep logic runs.
            /// </summary>
            public override void StateUpdate()
            {
                // if hand fist flip down, cancle current state
                var isRightHand = teleportController.currentTriggerHand == Hand.RIGHT;
                switch (teleportController.teleportMode)
                {
                    case HandTrackingTeleportMode.FistAndSweepMode:
                        if (IsHandFlipDown(teleportController.currentTriggerHand))
                        {
                            Debug.LogError($"SweepRotateState::StateUpdate Hand flip down!");
                            teleportController.CancelTeleport();
                            teleportController.SetState(teleportController.idleState);
                            return;
                        }
                        break;
                }

                // Ray
                var handRay = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform : HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                Vector3 start = handRay.position;
                Vector3 end = handRay.forward;
                Ray ray = new Ray(start, end);
                RaycastHit hit;
                int layerMask = 1 << LayerMask.NameToLayer("UI");
                HandTrackingUIItem uiItem = null;
                if (Physics.Raycast(ray, out hit, 40f, layerMask) && hit.collider != null)
                {
                    uiItem = hit.collider.GetComponent<HandTrackingUIItem>();
                }
                if (uiItem != null)
                {
                    var uiType = uiItem.UIType;
                }

                UpdateHandSweepState();
            }

            /// <summary>
            /// A fist start with the hand less than 0.4 below the head, while canTeleport is true,
            /// returns to ray cast and makes that hand the trigger hand.
            /// </summary>
            private void OnGestureMatchStart(Hand handId)
            {
                // update head and hand position here
                Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                var handManager = handId == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 handPos = handManager.HandObj.transform.position;
                float handOffset = headPos.y - handPos.y;
                if (handOffset >= handOffsetThreshold)
                {
                    Debug.Log($"SweepRotateState::OnGestureMatchStart handOffset:{handOffset} handOffsetThreshold:{handOffsetThreshold}");
                    return;
                }
                if (teleportController.canTeleport)
                {
                    // if the target location valid, change state to raycastState
                    Debug.Log($"SweepRotateState::OnGestureMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;

                    switch (teleportController.teleportMode)
                    {
                        case HandTrackingTeleportMode.FistAndSweepMode:
                            teleportController.SetState(teleportController.rayCastState);
                            break;
                    }
                }
            }

            /// <summary>
            /// Re-centres the rotate UI in front of the player after each completed teleport or
            /// turn.
            /// </summary>
            private void OnStopTeleporting(StopTeleportingEvent eventArg)
            {
                if (rotateUIObj == null)
                {
                    return;
                }

                rotateUIView.MoveInFrontOfPlayerImmediately();
            }

            /// <summary>
            /// Within 15 degrees of the initial direction the region is Center. Beyond that, a
            /// frame movement of at least 0.02 picks Right or Left by its sign along initHandRight;
            /// slower movement also counts as Center. A turn fires only on a Center-to-side change,
            /// so holding the hand out does not repeat it.
            /// </summary>
            private void UpdateHandSweepState()
            {
                // During cooldown lastHandPos is not updated, so the first frame afterwards
                // measures the displacement gathered over the whole cooldown.
                if (isCoolDownTime)
                {
                    return;
                }

                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;

                Vector3 handDir = (hand.HandObj.transform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position).normalized; // hand in world space
                handDir = VRSystem.instance.CameraRigRoot.transform.InverseTransformDirection(handDir);
                handDir.y = 0;
                handDir.Normalize();

                Vector3 moveDir = hand.HandObj.transform.position - lastHandPos;
                moveDir = VRSystem.instance.CameraRigRoot.transform.InverseTransformVector(moveDir);
                float moveDist = moveDir.magnitude;
                float rightProgress = Vector3.Dot(moveDir.normalized, initHandRight);
                float diffDegree = Vector3.Angle(handDir, initHandDir);

                var prevRegion = sweepRegion;
                // For example, a hand 20 degrees off its start that moved 0.03 along
                // +initHandRight this frame has rightProgress near 1 and moveDist 0.03 ≥ 0.02, so
                // it becomes Right. Coming from Center, that turns by +45 degrees.
                if (diffDegree <= 15)
                {
                    sweepRegion = SweepRegion.Center;
                }
                else if (rightProgress > 0 && moveDist >= SweepSpeed)
                {
                    sweepRegion = SweepRegion.Right;
                }
                else if (rightProgress < 0 && moveDist >= SweepSpeed)
                {
                    sweepRegion = SweepRegion.Left;
                }
                else
                {
                    sweepRegion = SweepRegion.Center;
                }
                lastHandPos = hand.HandObj.transform.position;

                if (prevRegion == SweepRegion.Center && sweepRegion != SweepRegion.Center)
                {
                    float currentRotateDegree = sweepRegion == SweepRegion.Right ? RotateDegree : -RotateDegree;
                    // DO THE ROTATION
                    teleportController.DoRotation(teleportController.currentTriggerHand, currentRotateDegree);
                    teleportController.StartCoroutine(OnCoolDown()); // Add cool down
                    Debug.Log($"SweepRotateState::UpdateHandSweepState  handId: {teleportController.currentTriggerHand} currentRotateDegree: {RotateDegree}");
                }

            }

            private IEnumerator OnCoolDown()
            {
                isCoolDownTime = true;
                yield return new WaitForSeconds(CoolDownTime);
                isCoolDownTime = false;
            }
        }
        #endregion

        #region State: PinchRotate
        /// <summary>
        /// Gun mode turning. While the PinchGun pose is held, a pinch-and-drag moves a dot on a
        /// slider UI, and releasing the pinch past either end turns 45 degrees that way. Releasing
        /// the PinchGun pose cancels and returns to idle.
        /// </summary>
        private class PinchRotateState : TeleporterState
        {
            private HandTrackingPinchRotateUIView rotateUIView;

            private Vector3 lastHandPos;
            private Transform lastCameraHead;

            /// <summary>
            /// The slider UI is instantiated once, when Awake builds the states, and then only
            /// shown or hidden. It outlives each entry and exit of this state.
            /// </summary>
            public PinchRotateState(HandTrackingTeleportController teleportController) : base(teleportController)
            {
                GameObject ui = GameObject.Instantiate(VRMeetingPrefabManager.instance.HandTrackingPrefabsCategory.pinchTeleportRotateUIPrefab);
                rotateUIView = ui.GetComponent<HandTrackingPinchRotateUIView>();
                rotateUIView.Hide();
            }

            public override void StateEnter()
            {
                Debug.Log($"HandDebug::PinchRotateState::StateEnter");
                // Add events
                EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                // SetRotateMode(true) follows these subscriptions and registers the pinch command
                // for the trigger hand, so pinch events reach the drag handlers.
                teleportController.rotateMatchEndCallbacks += onRotateMatchEnd;
                teleportController.pinchDownCallbacks += onPinchDonw;
                teleportController.pinchCallbacks += onPinch;
                teleportController.pinchUpCallbacks += onPinchUp;

                teleportController.isTeleportMode = true; // Set to teleport mode
                teleportController.SetRotateMode(true); // Set hand command
                teleportController.HideTeleportVisualization();
                EventBus.TriggerEvent(new TelemetryOpenTeleportMenuEvent());

                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                // Index 8 is read, so GetFingersPosition must return at least nine points. The
                // resulting position is expressed in the head's local space.
                Vector3[] fingerPoses = hand.GetFingersPosition();
                Vector3 pos = VRSystem.instance.HmdManager.CameraHeadObj.transform.InverseTransformPoint(fingerPoses[8]);// get tip point
                pos.y += 0.02f;     // fix pos
                pos.z += 0.01f;     // 稍稍往前一點點，以確保會穿過tunneling UI。

                // instance ui
                rotateUIView.Show(pos);
                // Pinch is switched on, having been off since idle. Easy trigger makes pinches
                // register more readily during the drag. The rotate conditions are then loosened.
                HandTrackingSystem.instance.Input.SetNoPinch(false);        // turn on pinch
                HandTrackingSystem.instance.Input.SetEasyTrigger(true);     // turn on easy trigger

                teleportController.lowerRotateCondition();
            }

            public override void StateUpdate()
            {
            }

            /// <summary>
            /// Undoes StateEnter and restores the strict rotate conditions, so idle once again
            /// needs the tighter PinchGun pose to re-enter.
            /// </summary>
            public override void StateExit()
            {
                Debug.Log($"HandDebug::PinchRotateState::StateExit");
                // remove event
                EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
                teleportController.rotateMatchEndCallbacks -= onRotateMatchEnd;
                teleportController.pinchDownCallbacks -= onPinchDonw;
                teleportController.pinchCallbacks -= onPinch;
                teleportController.pinchUpCallbacks -= onPinchUp;
                

                // Cancel visulaize
                teleportController.HideTeleportVisualization();
                teleportController.SetRotateMode(false);

                rotateUIView.Hide();

                teleportController.addRotateCondition();
            }

            /// <summary>
            /// When canTeleport is true, this re-records the trigger hand and switches to ray cast.
            /// </summary>
            private void OnGestureMatchStart(Hand handId)
            {
                Debug.Log($"HandDebug::PinchRotateState::OnGestureMatchStart");

                if (teleportController.canTeleport)
                {
                    // if the target location valid, change state to raycastState
                    Debug.Log($"HandDebug::PinchRotateState::OnGestureMatchStart canTeleport:true currentTriggerHand:{handId}");
                    teleportController.currentTriggerHand = handId;

                    teleportController.SetState(teleportController.rayCastState);

                }
            }
            /// <summary>
            /// Losing the PinchGun pose ends the state. While a pinch is held the conditions are
            /// removed, so only releasing the gesture itself, not hand orientation, triggers this.
            /// </summary>
            private void onRotateMatchEnd(Hand handId)
            {
                Debug.Log("HandDebug::PinchRotateState::onRotateMatchEnd");
                teleportController.CancelTeleport();
                teleportController.SetState(teleportController.idleState);
            }

            /// <summary>
            /// Anchors the drag at the hand's current position. lastCameraHead stores the head
            /// Transform reference, so later conversions use the live head pose rather than a
            /// snapshot. Always-trigger is enabled so the pinch keeps reporting during the drag.
            /// </summary>
            private void onPinchDonw(Hand handId)
            {
                Debug.Log("HandDebug::PinchRotateState::onPinchDonw");
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                lastHandPos = hand.HandObj.transform.position;
                lastCameraHead = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                rotateUIView.onPinchDown();
                teleportController.removeRotationCondition();
                HandTrackingSystem.instance.Input.SetAlwaysTrigger(true);
            }

            /// <summary>
            /// Converts the hand's displacement since pinch-down into the head's local axes and
            /// passes only the sideways x to the slider. For example, moving 0.05 units to the
            /// head's right gives x = 0.05 under unit scale.
            /// </summary>
            private void onPinch(Hand handId)
            {
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                Vector3 currentDir = hand.HandObj.transform.position - lastHandPos;
                currentDir = lastCameraHead.InverseTransformVector(currentDir);
                rotateUIView.setDotPosition(currentDir.x);
            }

            /// <summary>
            /// The right end is checked first, so if the view reports both, the turn goes right.
            /// After any turn, or none, the slider is reset, the loosened conditions are restored
            /// and always-trigger is turned off, leaving the state ready for another pinch.
            /// </summary>
            private void onPinchUp(Hand handId)
            {
                Debug.Log($"HandDebug::PinchRotateState::onPinchUp");
                if (rotateUIView.IstriggerRight)
                {
                    Debug.Log("HandDebug::PinchRotateState::onPinchUp:Rotate Right");
                    teleportController.DoRotation(teleportController.currentTriggerHand, 45); // here can change degree
                }
                else if (rotateUIView.IstriggerLeft)
                {
                    Debug.Log("HandDebug::PinchRotateState::onPinchUp:Rotate Left");
                    teleportController.DoRotation(teleportController.currentTriggerHand, -45); // here can change degree
                }
                rotateUIView.onPinchUp();
                teleportController.lowerRotateCondition();
                HandTrackingSystem.instance.Input.SetAlwaysTrigger(false);
            }

            /// <summary>
            /// Re-centres the slider UI in front of the player after each completed turn or
            /// teleport.
            /// </summary>
            private void OnStopTeleporting(StopTeleportingEvent eventArg)
            {
                Debug.Log($"HandDebug::PinchRotateState::OnStopTeleporting");
                var hand = teleportController.currentTriggerHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                rotateUIView.MoveInFrontOfPlayerImmediately();
            }
        }
        #endregion

    }
}
