/*
 * Turns controller input on a hovered screen into scrolling, scaling and dragging of the screen
 * content. When a hand's ray enters the screen, it registers per-hand commands with the hot-key
 * manager: four-way touch-pad commands plus grip and trigger commands, or a single touch command
 * when a phone-type controller drives a webview or settings screen. Touch-pad callbacks either
 * scroll the content or, with a function key held, scale it around the point the ray last hit.
 * Hover exit, the last hand leaving, disabling the component, or another object starting a drag
 * all unregister the commands and end the interaction.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Commands;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.VFX;

namespace VRMeeting
{
    /// <summary>
    /// Hover, press and swipe callbacks are routed in from outside; per-hand flags track hover,
    /// registration and function-key state, and the screen content implementation does the actual
    /// moving and scaling.
    /// </summary>
    public class ScreenContentInteractable : MonoBehaviour
    {
        /// <summary>
        /// Selects how scaling is driven; BasedOnHardware is resolved at runtime by GetScaleMode
        /// into one of the two concrete input modes.
        /// </summary>
        public enum ScaleMode
        {
            None,
            FunctionKeyAnd2DAxisControl,
            Swipe,
            BasedOnHardware,
            Size
        }

        [SerializeField]
        private ScaleMode scaleMode;

        [SerializeField]
        private ScreenContentImpl screenContentImpl;

        [SerializeField]
        private ScreenContentDraggable screenContentDraggable;

        [SerializeField]
        private ScreenContentScalable screenContentScalable;

        [SerializeField]
        private ScreenOverlayTutorialMenuController screenOverlayTutorialMenuController;

        /// <summary>
        /// When false, the four touch-pad direction commands are never registered or unregistered,
        /// so touch-pad scrolling and scaling stop while grip and trigger commands are still
        /// handled.
        /// </summary>
        [SerializeField]
        private bool registerTouchPadButtonCommand = true;

        /// <summary>
        /// Scroll step per second of frame time; each scroll call moves by scrollSpeed ×
        /// Time.deltaTime.
        /// </summary>
        [SerializeField]
        private float scrollSpeed = 15f;

        [SerializeField]
        private float scaleSpeedTouchPadPress = 1f;

        /// <summary>
        /// Multiplies the raw horizontal swipe delta; a swipe of 0.1 adds 0.1 × 0.3 = 0.03 to the
        /// scale ratio.
        /// </summary>
        [SerializeField]
        private float scaleSpeedSwipe = 0.3f;

        /// <summary>
        /// Swipes whose absolute horizontal delta is below this value are ignored entirely, so
        /// small jitter on the pad does not rescale.
        /// </summary>
        [SerializeField]
        private float minSwipeDelta = 0.03f;

        /// <summary>
        /// Lower bound on the scale ratio, applied when scaling down by key or swipe and also
        /// copied to the scalable component in Awake.
        /// </summary>
        [SerializeField]
        private float scaleMin = 1f;

        [SerializeField]
        private TMP_Text debugText;

        [SerializeField]
        private DisableTime debugTextDisableTime;

        [SerializeField]
        private TMP_Text debugTextAxisValue;

        [SerializeField]
        private Transform debugSphereTransform;

        /// <summary>
        /// Seconds of swipe inactivity after which the content is told the interaction has
        /// finished.
        /// </summary>
        [SerializeField]
        private float interactionWaitTime = 1.5f;

        /// <summary>
        /// Holds the running wait coroutine so a new swipe or hover end can stop it before it
        /// fires.
        /// </summary>
        private IEnumerator currentCoroutine;

        /// <summary>
        /// Four commands per hand in Up, Down, Left, Right order; index 0 to 3 must match the order
        /// of the registration calls in RegisterCommand.
        /// </summary>
        private List<Screen2DAxisCommand> left2DAxisCommandList = new();
        private List<Screen2DAxisCommand> right2DAxisCommandList = new();

        private ScreenFunctionKeyCommand leftFuncKeyCommand;
        private EmptyCommand leftEmptyCommand;
        private ScreenFunctionKeyCommand rightFuncKeyCommand;
        private EmptyCommand rightEmptyCommand;

        /// <summary>
        /// True from the first hand registration until OnHoverEnd; guards the menu register and
        /// unregister events so each is sent once per hover session.
        /// </summary>
        private bool isHovering;
        private bool isLeftHandHovering;
        private bool isRightHandHovering;
        private bool isLeftHandFuncKeyDown;
        private bool isRightHandFuncKeyDown;    
        /// <summary>
        /// Registration flags are shared by the PAC and the four-way command paths, so a hand has
        /// only one set of commands registered at a time and repeated hover-enter calls do not
        /// register twice.
        /// </summary>
        private bool isRightHandRegistered;
        private bool isLeftHandRegistered;

        /// <summary>
        /// Last ray hit point per hand in world space, kept so scaling can centre on where that
        /// hand was pointing.
        /// </summary>
        private Vector3 rayCastHitPointLeft = Vector3.zero;
        private Vector3 rayCastHitPointRight = Vector3.zero;
        private Vector2 scaleCenterTexResolutionSpace = Vector3.zero;

        private PACTouchCommand pacTouchCommand;

        public void SetOverlayTutorialActive(bool active)
        {
            screenOverlayTutorialMenuController.gameObject.SetActive(active);
        }

        /// <summary>
        /// Reads activeInHierarchy rather than activeSelf, so if a parent is inactive the toggle
        /// sets the menu active.
        /// </summary>
        public void ToggleOverlayTutorial()
        {
            var isActive = screenOverlayTutorialMenuController.gameObject.activeInHierarchy;
            screenOverlayTutorialMenuController.gameObject.SetActive(!isActive);
        }

        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            // nothing to do
        }

        /// <summary>
        /// True when either controller reports the phone render model type; this decides between
        /// the PAC touch path and the four-way command path.
        /// </summary>
        private bool IsControllerPAC()
        {
            return VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
        }

        /// <summary>
        /// Recreates the hand's four direction commands as joystick or touch-pad commands depending
        /// on the resolved scale mode. Each command is restricted to the given hand, its press
        /// invokes the matching DoScreenTouch handler and its release calls DoPressButtonUp. Since
        /// the mode is resolved here, in Awake, later changes of controller type do not rebuild the
        /// list.
        /// </summary>
        protected virtual void BuildCommand(Hand hand)
        {
            var list = hand == Hand.RIGHT ? right2DAxisCommandList : left2DAxisCommandList;
            List<UnityAction<Hand>> actionList = new(){DoScreenTouchUp, DoScreenTouchDown, DoScreenTouchLeft, DoScreenTouchRight};

            list.Clear();
            if(GetScaleMode() == ScaleMode.FunctionKeyAnd2DAxisControl)
            {
                for (int i = 0; i < 4; ++i)
                {
                    list.Add(new ScreenJoystickCommand());
                }
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                {
                    list.Add(new ScreenTouchPadCommand());
                }
            }

            // Restricting each command to one hand lets the left and right lists be registered
            // side by side without one hand's press firing the other hand's handlers.
            Command.TriggerHand triggerHand = hand == Hand.RIGHT ? Command.TriggerHand.RightOnly : Command.TriggerHand.LeftOnly;

            for (int i = 0; i < 4; ++i)
            {
                var currentCmd = list[i];
                currentCmd.CurrentTriggerHand = triggerHand;
                // actionList index i pairs with list index i, so list[0] scrolls up, list[1] down,
                // list[2] left and list[3] right.
                currentCmd.PressCallback += actionList[i];
                currentCmd.PressUpCallback += DoPressButtonUp;
            }
        }

        /// <summary>
        /// Creates a touch command and, for the two supported content types, forwards its press,
        /// press-down and press-up events straight to the content's touch handlers; for any other
        /// content type the command has no handlers attached.
        /// </summary>
        protected virtual void BuildPACCommand(Hand hand)
        {
            pacTouchCommand = new PACTouchCommand();
            if(screenContentImpl is WebviewScreenContentImpl)
            {
                var webviewScreenContentImpl = ((WebviewScreenContentImpl)screenContentImpl);
                pacTouchCommand.OnPress += webviewScreenContentImpl.OnTouch;
                pacTouchCommand.OnPressDown += webviewScreenContentImpl.OnTouchDown;
                pacTouchCommand.OnPressUp += webviewScreenContentImpl.OnTouchUp;
            }
            else if(screenContentImpl is PDSSettingsMenuScreenContentImpl)
            {
                var settingsMenuScreenContentImpl = ((PDSSettingsMenuScreenContentImpl)screenContentImpl);
                pacTouchCommand.OnPress += settingsMenuScreenContentImpl.OnTouch;
                pacTouchCommand.OnPressDown += settingsMenuScreenContentImpl.OnTouchDown;
                pacTouchCommand.OnPressUp += settingsMenuScreenContentImpl.OnTouchUp;
            }
        }

        /// <summary>
        /// Registers the hand's commands with the hot-key manager once per hover; the registered
        /// flag makes repeated hover-enter calls for the same hand do nothing.
        /// </summary>
        protected virtual void RegisterCommand(Hand hand)
        {
            var list = hand == Hand.RIGHT ? right2DAxisCommandList : left2DAxisCommandList;
            var funCmd = hand == Hand.RIGHT ? rightFuncKeyCommand : leftFuncKeyCommand;
            var emptyCmd = hand == Hand.RIGHT ? rightEmptyCommand : leftEmptyCommand;

            // The first hand to register for this object announces it to the menu UI by instance
            // ID; the matching unregister event is sent in OnHoverEnd.
            if(!isHovering)
            {
                isHovering = true;
                EventBus.TriggerEvent(new MenuUiRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
            }

            if(Hand.LEFT == hand)
            {
                if (!isLeftHandRegistered)
                {
                    if (registerTouchPadButtonCommand)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(list[0], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(list[1], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(list[2], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(list[3], Command.TriggerHand.LeftOnly);
                    }

                    // The grip is always bound to the hand's function-key command, while the
                    // trigger is bound to an empty command only outside
                    // FunctionKeyAnd2DAxisControl mode; UnRegisterCommand applies the same mode
                    // test so the pair stays symmetrical.
                    VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(funCmd, Command.TriggerHand.LeftOnly);
                    if (GetScaleMode() != ScaleMode.FunctionKeyAnd2DAxisControl)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(emptyCmd, Command.TriggerHand.LeftOnly);
                    }

                    isLeftHandRegistered = true;
                    Debug.Log($"[ScreenContentInteractable][OnEverySingleHandHoverEnter] Register command for left hand");
                }
            }
            else if(Hand.RIGHT == hand)
            {
                if (!isRightHandRegistered)
                {
                    if (registerTouchPadButtonCommand)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(list[0], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(list[1], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(list[2], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(list[3], Command.TriggerHand.RightOnly);
                    }

                    VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(funCmd, Command.TriggerHand.RightOnly);
                    if (GetScaleMode() != ScaleMode.FunctionKeyAnd2DAxisControl)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(emptyCmd, Command.TriggerHand.RightOnly);
                    }
                    isRightHandRegistered = true;
                    Debug.Log($"[ScreenContentInteractable][OnEverySingleHandHoverEnter] Register command for right hand");
                }
            }
            else
            {
                Debug.LogError("[ScreenContentInteractable][OnEverySingleHandHoverEnter] It's not left or right hand hovering");
            }
        }

        /// <summary>
        /// Same hover bookkeeping as RegisterCommand, but binds only the shared touch command, for
        /// whichever hand is not yet registered.
        /// </summary>
        protected void RegisterPACCommand(Hand hand)
        {
            if (!isHovering)
            {
                isHovering = true;
                EventBus.TriggerEvent(new MenuUiRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
            }

            if (Hand.LEFT == hand && !isLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                isLeftHandRegistered = true;
            }
            else if(Hand.RIGHT == hand && !isRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                isRightHandRegistered = true;
            }
        }

        /// <summary>
        /// Mirrors RegisterCommand: removes the same commands with the same hand restriction and
        /// clears the flag, doing nothing when the hand is not registered, so calling it for both
        /// hands on hover end is harmless.
        /// </summary>
        protected virtual void UnRegisterCommand(Hand hand)
        {
            var list = hand == Hand.RIGHT ? right2DAxisCommandList : left2DAxisCommandList;
            var funCmd = hand == Hand.RIGHT ? rightFuncKeyCommand : leftFuncKeyCommand;
            var emptyCmd = hand == Hand.RIGHT ? rightEmptyCommand : leftEmptyCommand;

            if (Hand.LEFT == hand)
            {
                if (isLeftHandRegistered)
                {
                    if (registerTouchPadButtonCommand)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(list[0], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(list[1], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(list[2], Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(list[3], Command.TriggerHand.LeftOnly);
                    }

                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(funCmd, Command.TriggerHand.LeftOnly);
                    if (GetScaleMode() != ScaleMode.FunctionKeyAnd2DAxisControl)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(emptyCmd, Command.TriggerHand.LeftOnly);
                    }
                    isLeftHandRegistered = false;
                    Debug.Log($"[ScreenContentInteractable][UnRegisterTouchPadCommand] UnRegister command for left hand");
                }
            }
            else if(Hand.RIGHT == hand )
            {
                if (isRightHandRegistered)
                {
                    if (registerTouchPadButtonCommand)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(list[0], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(list[1], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(list[2], Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(list[3], Command.TriggerHand.RightOnly);
                    }

                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(funCmd, Command.TriggerHand.RightOnly);
                    if (GetScaleMode() != ScaleMode.FunctionKeyAnd2DAxisControl)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(emptyCmd, Command.TriggerHand.RightOnly);
                    }
                    isRightHandRegistered = false;
                    Debug.Log($"[ScreenContentInteractable][UnRegisterTouchPadCommand] UnRegister command for right hand");
                }
            }
        }

        /// <summary>
        /// Removes the shared touch command for one hand only if that hand is registered, then
        /// clears its flag.
        /// </summary>
        private void UnRegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (isLeftHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isLeftHandRegistered = false;
                    Debug.Log("[ScreenContentInteractable][UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (isRightHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRightHandRegistered = false;
                    Debug.Log("[ScreenContentInteractable][UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
        }

        /// <summary>
        /// Sets the hand's hover flag without clearing the other, announces the hover start, then
        /// registers the PAC touch command or the four-way commands using the same test as the exit
        /// path.
        /// </summary>
        public void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {
            Debug.Log("[ScreenContentInteractable][OnEverySingleHandHoverEnter] isHovering:" + isHovering + ", hand : " + hand.ToString());
            isLeftHandHovering = hand == Hand.LEFT || isLeftHandHovering;
            isRightHandHovering = hand == Hand.RIGHT || isRightHandHovering;

            EventBus.TriggerEvent(new ScreenContentInteractableHoverStartEvent(hand, info));

            if(IsControllerPAC() && (screenContentImpl is WebviewScreenContentImpl || screenContentImpl is PDSSettingsMenuScreenContentImpl))
            {
                RegisterPACCommand(hand);
            }
            else
            {
                RegisterCommand(hand);
            }
        }

        /// <summary>
        /// Clears only the exiting hand's hover flag and unregisters its commands; isHovering stays
        /// set until OnHoverEnd, so the menu unregister event waits for the last hand.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand hand, InputInfo info)
        {
            Debug.Log("[ScreenContentInteractable][OnEverySingleHandHoverExit] hand : " + hand.ToString());
            isLeftHandHovering = hand != Hand.LEFT && isLeftHandHovering;
            isRightHandHovering = hand != Hand.RIGHT && isRightHandHovering;

            EventBus.TriggerEvent(new ScreenContentInteractableHoverEndEvent(hand));

            if(IsControllerPAC() && (screenContentImpl is WebviewScreenContentImpl || screenContentImpl is PDSSettingsMenuScreenContentImpl))
            {
                UnRegisterPACCommand(hand);
            }
            else
            {
                UnRegisterCommand(hand);
            }
        }

        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            Debug.Log("[ScreenContentInteractable][OnLastHandHoverExit] isHovering:" + isHovering + ", hand : " + hand.ToString());

            OnHoverEnd();
        }

        /// <summary>
        /// Skipped while the component is disabled; when the ray has no hit this frame the previous
        /// hit point for that hand is kept.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand hand, InputInfo info)
        {
            if (!enabled)
            {
                return;
            }
            var controllerInfo = MenuUtil.GetControlOfHand(hand, info);
            if (controllerInfo.raycastHit != null)
            {
                var hitPoint = controllerInfo.raycastHit.Value.point;
                rayCastHitPointLeft = hand == Hand.LEFT ? hitPoint : rayCastHitPointLeft;
                rayCastHitPointRight = hand == Hand.RIGHT ? hitPoint : rayCastHitPointRight;
            }
        }

        /// <summary>
        /// Ignored for a hand that is not hovering. With one function key held the content is
        /// dragged by that hand; once both are held, dragging is switched off and two-handed
        /// scaling is switched on.
        /// </summary>
        public void OnPressDown(Hand hand, InputInfo info)
        {
            if((hand == Hand.LEFT && !isLeftHandHovering) ||
                (hand == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }

            isLeftHandFuncKeyDown = hand == Hand.LEFT || isLeftHandFuncKeyDown;
            isRightHandFuncKeyDown = hand == Hand.RIGHT || isRightHandFuncKeyDown;

            if (isLeftHandFuncKeyDown && isRightHandFuncKeyDown)
            {
                DisableScreenContentDraggable();
                EnableScreenContentScalable();
            }
            else
            {
                EnableScreenContentDraggable(hand);
            }
        }

        /// <summary>
        /// Runs even when the hand is no longer hovering so a released key never leaves a flag
        /// stuck. If the other hand still holds its key, scaling stops and dragging continues with
        /// that hand; with neither key held, dragging stops.
        /// </summary>
        public void OnButtonPressUpNoMatterHovering(Hand hand)
        {
            isLeftHandFuncKeyDown = hand != Hand.LEFT && isLeftHandFuncKeyDown;
            isRightHandFuncKeyDown = hand != Hand.RIGHT && isRightHandFuncKeyDown;

            if(isLeftHandFuncKeyDown) 
            {
                DisableScreenContentScalable();
                EnableScreenContentDraggable(Hand.LEFT);
            }
            else if(isRightHandFuncKeyDown)
            {
                DisableScreenContentScalable();
                EnableScreenContentDraggable(Hand.RIGHT);
            }
            else
            {
                DisableScreenContentDraggable();
            }
        }

        /// <summary>
        /// Never returns BasedOnHardware: a joystick-type controller resolves to
        /// FunctionKeyAnd2DAxisControl and anything else to Swipe, while other configured modes
        /// pass through unchanged.
        /// </summary>
        public ScaleMode GetScaleMode()
        {
            if(scaleMode != ScaleMode.BasedOnHardware)
            {
                return scaleMode;
            }
  
            var input = ControllerInfoUtils.IsJoystickTypeController();
            return input ? ScaleMode.FunctionKeyAnd2DAxisControl : ScaleMode.Swipe;
        }

        /// <summary>
        /// Only the horizontal delta drives scaling, and only for a hovering hand in Swipe mode.
        /// </summary>
        public void OnTouchPadSwipe(Hand hand, float deltaX, float deltaY)
        {
            if ((hand == Hand.LEFT && !isLeftHandHovering) ||
                (hand == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }

            if (GetScaleMode() == ScaleMode.Swipe && isHovering)
            {
                DoScaleDelta(deltaX, hand);
            }
        }

        /// <summary>
        /// Enabling is followed by Init with the hand, so the drag component knows which hand to
        /// follow each time it is switched on.
        /// </summary>
        private void EnableScreenContentDraggable(Hand hand)
        {
            if (screenContentDraggable)
            {
                screenContentDraggable.enabled = true;
                screenContentDraggable.Init(hand);
            }
        }

        private void DisableScreenContentDraggable()
        {
            if (screenContentDraggable)
            {
                screenContentDraggable.enabled = false;
            }
        }

        private void EnableScreenContentScalable()
        {
            if (screenContentScalable)
            {
                screenContentScalable.enabled = true;
            }
        }

        private void DisableScreenContentScalable()
        {
            if (screenContentScalable)
            {
                screenContentScalable.enabled = false;
            }
        }

        /// <summary>
        /// When the content is a webview or settings screen the PAC touch command is built; each
        /// call replaces the field, so both hands share the single command from the last call. The
        /// four-way commands are built in every case, so either path can be chosen at hover time.
        /// </summary>
        private void Awake()
        {
            if(screenContentImpl is WebviewScreenContentImpl || screenContentImpl is PDSSettingsMenuScreenContentImpl)
            {
                BuildPACCommand(Hand.RIGHT);
                BuildPACCommand(Hand.LEFT);
            }

            {
                BuildCommand(Hand.RIGHT);
                BuildCommand(Hand.LEFT);
            }

            leftFuncKeyCommand = new ScreenFunctionKeyCommand();
            rightFuncKeyCommand = new ScreenFunctionKeyCommand();

            leftEmptyCommand = new EmptyCommand();
            rightEmptyCommand = new EmptyCommand();

            // Pushes the same lower bound into the two-handed scaling component so both scaling
            // routes agree on the minimum.
            if (screenContentScalable)
            {
                screenContentScalable.ScaleMin = scaleMin;
            }
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<DraggableUiPressedEvent>(OnDraggableUiPressed);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);
        }

        /// <summary>
        /// Ending the hover here unregisters every command before the event listeners are removed,
        /// so no hot-key command keeps calling into a disabled component.
        /// </summary>
        private void OnDisable()
        {
            OnHoverEnd();
            EventBus.StopListeningEvent<DraggableUiPressedEvent>(OnDraggableUiPressed);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);
        }

        /// <summary>
        /// Resets both components and all hover and function-key flags to their idle state.
        /// </summary>
        private void DisableAllTriggerInteraction()
        {
            DisableScreenContentScalable();
            DisableScreenContentDraggable();
            isLeftHandHovering = false;
            isRightHandHovering = false;
            isLeftHandFuncKeyDown = false;
            isRightHandFuncKeyDown = false;
        }

        /// <summary>
        /// A drag started on any other object ends this screen's hover and unregisters its
        /// commands; a drag of this same object is ignored.
        /// </summary>
        private void OnDraggableUiPressed(DraggableUiPressedEvent inData)
        {
            Debug.Log("[ScreenContentInteractable][OnUiStartDrag][Enter]");
            if (inData == null || null == inData.dragGo)
            {
                Debug.LogError("The data or the drag game object is null");
                return;
            }

            if(inData.dragGo.GetInstanceID() == gameObject.GetInstanceID())
            {
                Debug.Log("[ScreenContentInteractable][OnUiStartDrag][EarlyLeave] The drag GO is same with this GO");
                return;
            }

            OnHoverEnd();
            Debug.Log("[ScreenContentInteractable][OnUiStartDrag][Leave]");
        }

        /// <summary>
        /// Validates the event and skips events for this object's own drag; for other objects it
        /// only logs the dragged object and hand.
        /// </summary>
        private void OnUiStopDrag(UiStopDragEvent inData)
        {
            Debug.Log("[ScreenContentInteractable][OnUiStopDrag][Enter]");
            if (inData == null || null == inData.DragGo)
            {
                Debug.LogError("The data or the drag game object is null");
                return;
            }

            if (inData.DragGo.GetInstanceID() == gameObject.GetInstanceID())
            {
                Debug.Log("[ScreenContentInteractable][OnUiStopDrag][EarlyLeave] The drag GO is same with this GO");
                return;
            }

            Debug.Log($"[ScreenContentInteractable][OnUiStopDrag] inData.DragGo : {inData.DragGo.name}, hand : {inData.Hand}");
            Debug.Log("[ScreenContentInteractable][OnUiStopDrag][Leave]");
        }

        /// <summary>
        /// Sends the menu unregister event and a hover end for both hands only if a hover session
        /// was active, then stops any pending wait coroutine and unregisters both hands. The
        /// content is told the interaction finished immediately, which replaces the delayed call
        /// the stopped coroutine would have made.
        /// </summary>
        private void OnHoverEnd()
        {
            Debug.Log("[ScreenContentInteractable][OnHoverEnd] isHovering:" + isHovering);
            if (isHovering)
            {
                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                isHovering = false;
                EventBus.TriggerEvent(new ScreenContentInteractableHoverEndEvent(Hand.LEFT));
                EventBus.TriggerEvent(new ScreenContentInteractableHoverEndEvent(Hand.RIGHT));
            }

            if(currentCoroutine != null)
                StopCoroutine(currentCoroutine);

            if(IsControllerPAC() && (screenContentImpl is WebviewScreenContentImpl || screenContentImpl is PDSSettingsMenuScreenContentImpl))
            {
                UnRegisterPACCommand(Hand.LEFT);
                UnRegisterPACCommand(Hand.RIGHT);
            }
            else
            {
                UnRegisterCommand(Hand.LEFT);
                UnRegisterCommand(Hand.RIGHT);
            }

            screenContentImpl.OnInteractionFinish();
        }

        /// <summary>
        /// Visibility follows the debug manager's flag on every call; the text is only updated, and
        /// its disable timer restarted, while debug information is shown.
        /// </summary>
        private void SetDebugText(string str, Hand handId)
        {
            if (null == debugText)
            {
                return;
            }

            debugText.gameObject.SetActive(VRMeetingDebugManager.instance.ShowDebugInformation);
            if (VRMeetingDebugManager.instance.ShowDebugInformation)
            {
                debugText.text = str;
                debugTextDisableTime.ResetTimer();
            }
        }

        /// <summary>
        /// Ignored for a hand that is not hovering. In FunctionKeyAnd2DAxisControl mode with either
        /// function key held, Up scales in; otherwise it scrolls up.
        /// </summary>
        private void DoScreenTouchUp(Hand handId)
        {
            if((handId == Hand.LEFT && !isLeftHandHovering) ||
                (handId == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }

            SetDebugText("Up", handId);

            if (GetScaleMode() == ScaleMode.FunctionKeyAnd2DAxisControl)
            {
                if (isLeftHandFuncKeyDown || isRightHandFuncKeyDown)
                {
                    DoScaleUp(handId);
                    return;
                }
            }

            DoScrollUp();
        }

        /// <summary>
        /// With a function key held in FunctionKeyAnd2DAxisControl mode, Down scales out; otherwise
        /// it scrolls down.
        /// </summary>
        private void DoScreenTouchDown(Hand handId)
        {
            if ((handId == Hand.LEFT && !isLeftHandHovering) ||
                (handId == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }

            SetDebugText("Down", handId);

            if (GetScaleMode() == ScaleMode.FunctionKeyAnd2DAxisControl)
            {
                if (isLeftHandFuncKeyDown || isRightHandFuncKeyDown)
                {
                    DoScaleDown(handId);
                    return;
                }
            }

            DoScrollDown();
        }

        /// <summary>
        /// Left is paired with Down: with a function key held in FunctionKeyAnd2DAxisControl mode
        /// it scales out, otherwise it scrolls left.
        /// </summary>
        private void DoScreenTouchLeft(Hand handId)
        {
            if ((handId == Hand.LEFT && !isLeftHandHovering) ||
                (handId == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }

            SetDebugText("Left", handId);

            if (GetScaleMode() == ScaleMode.FunctionKeyAnd2DAxisControl)
            {
                if (isLeftHandFuncKeyDown || isRightHandFuncKeyDown)
                {
                    DoScaleDown(handId);
                    return;
                }
            }

            DoScrollLeft();
        }

        /// <summary>
        /// Right is paired with Up: with a function key held in FunctionKeyAnd2DAxisControl mode it
        /// scales in, otherwise it scrolls right.
        /// </summary>
        private void DoScreenTouchRight(Hand handId)
        {
            if ((handId == Hand.LEFT && !isLeftHandHovering) ||
                (handId == Hand.RIGHT && !isRightHandHovering))
            {
                return;
            }
            SetDebugText("Right", handId);

            if (GetScaleMode() == ScaleMode.FunctionKeyAnd2DAxisControl)
            {
                 if (isLeftHandFuncKeyDown || isRightHandFuncKeyDown)
                {
                    DoScaleUp(handId);
                    return;
                }
            }

            DoScrollRight();
        }

        /// <summary>
        /// The step follows frame time, for example 15 × 0.02 s = 0.3 units of vertical movement
        /// for one call.
        /// </summary>
        private void DoScrollUp()
        {
            var dt = scrollSpeed * Time.deltaTime;
            screenContentImpl.Move(0, dt, true);
        }

        private void DoScrollDown()
        {
            var dt = -scrollSpeed * Time.deltaTime;
            screenContentImpl.Move(0, dt, true);
        }

        private void DoScrollLeft()
        {
            var dt = -scrollSpeed * Time.deltaTime;
            screenContentImpl.Move(dt, 0, true);
        }

        private void DoScrollRight()
        {
            var dt = scrollSpeed * Time.deltaTime;
            screenContentImpl.Move(dt, 0, true);
        }

        /// <summary>
        /// Adds scaleSpeedTouchPadPress × Time.deltaTime to the current ratio, for example 1.00 + 1
        /// × 0.02 = 1.02, then scales around the hand's last hit point.
        /// </summary>
        private void DoScaleUp(Hand hand)
        {
            var curRation = screenContentImpl.GetScaleRatio();
            curRation += scaleSpeedTouchPadPress * Time.deltaTime;
            SetScaleCenterTexResolutionSpace(hand);
            screenContentImpl.SetScaleRatio(curRation, scaleCenterTexResolutionSpace);
        }

        private void DoScaleDown(Hand hand)
        {
            var curRation = screenContentImpl.GetScaleRatio();
            curRation -= scaleSpeedTouchPadPress * Time.deltaTime;
            // Clamps to scaleMin; with scaleMin 1, a ratio of 1.01 minus 0.02 gives 0.99 and
            // becomes 1.
            curRation = curRation >= scaleMin ? curRation : scaleMin;

            SetScaleCenterTexResolutionSpace(hand);
            screenContentImpl.SetScaleRatio(curRation, scaleCenterTexResolutionSpace);
        }

        /// <summary>
        /// Applies one swipe step, for example delta 0.1 gives ratio + 0.03, clamped at scaleMin,
        /// while a delta of 0.02 is dropped as under the 0.03 threshold.
        /// </summary>
        private void DoScaleDelta(float delta, Hand hand)
        {
            if (Mathf.Abs(delta) < minSwipeDelta)
            {
                return;
            }

            var curRation = screenContentImpl.GetScaleRatio();
            curRation += (delta * scaleSpeedSwipe);
            curRation = curRation >= scaleMin ? curRation : scaleMin;

            SetScaleCenterTexResolutionSpace(hand);
            screenContentImpl.SetScaleRatio(curRation, scaleCenterTexResolutionSpace);

            // Restarting the wait on every accepted swipe means OnInteractionFinish fires only
            // once, interactionWaitTime after the last swipe.
            if(currentCoroutine != null)
                StopCoroutine(currentCoroutine);
            
            currentCoroutine = WaitTillInteractionFinishCoroutine();
            StartCoroutine(currentCoroutine);
        }

        virtual protected IEnumerator WaitTillInteractionFinishCoroutine()
        {
            yield return new WaitForSeconds(interactionWaitTime);
            screenContentImpl.OnInteractionFinish();
        }

        /// <summary>
        /// Converts the hand's last world hit point into this transform's local space, then scales
        /// x and y into the centre passed to SetScaleRatio.
        /// </summary>
        private void SetScaleCenterTexResolutionSpace(Hand hand)
        {
            var raycastHitPoint = hand == Hand.LEFT ? rayCastHitPointLeft : rayCastHitPointRight;
            var xyz = transform.InverseTransformPoint(raycastHitPoint);
            if (debugSphereTransform)
            {
                debugSphereTransform.localPosition = xyz;
            }
            // Local x is divided by a negative constant, so the sign flips: x = -2.4275 gives
            // (-2.4275 / -4.855) × 1920 × 0.5 = 480.
            scaleCenterTexResolutionSpace.x = (xyz.x / -4.855f) * 1920 * 0.5f;
            // Local y keeps its sign: y = 1.38 gives (1.38 / 2.76) × 1080 × 0.5 = 270.
            scaleCenterTexResolutionSpace.y = (xyz.y / 2.76f) * 1080 * 0.5f;
        }

        /// <summary>
        /// Bound to the release of every direction command, so the content is told the interaction
        /// finished as soon as a direction is let go.
        /// </summary>
        private void DoPressButtonUp()
        {
            screenContentImpl.OnInteractionFinish();
        }

        /// <summary>
        /// Debug-only readout of both touch-pad axes; the format always shows a sign and one
        /// decimal, for example 0.34 becomes "+0.3" and -0.26 becomes "-0.3", left hand on the
        /// first line.
        /// </summary>
        private void Update()
        {
            if(null == debugTextAxisValue)
            {
                return;
            }
            debugTextAxisValue.gameObject.SetActive(VRMeetingDebugManager.instance.ShowDebugInformation);
            if (VRMeetingDebugManager.instance.ShowDebugInformation)
            {
                var leftAxis = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(Hand.LEFT);
                var rightAxis = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(Hand.RIGHT);
                debugTextAxisValue.text = leftAxis.x.ToString("+0.0;-0.0") + " " + leftAxis.y.ToString("+0.0;-0.0") + "\n" + 
                                            rightAxis.x.ToString("+0.0;-0.0") + " " + rightAxis.y.ToString("+0.0;-0.0");
            }
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }
    }
}
