/*
 * Drives the sync menu from the controller app-menu button and a left-hand palm-pinch gesture, and
 * turns button presses into single or double clicks per hand. Awake builds the button command,
 * whose callback feeds CheckClickOrDoubleClick; it also pre-creates the menu off-screen and builds
 * the gesture command. OnEnable and OnDisable attach and detach the event-bus listeners and the
 * button registration. Update times pending clicks: a click that expires toggles the menu through
 * OpenCloseSyncMenu, while a second click within the window closes that hand's current tool or
 * reopens its previous one through the static PDSIToolButtonMenuController slots. Open and close
 * also arrive as bus events, and isOpen is checked before each toggle, open request or close
 * request.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using HandButtonCommands;
using VRMeeting;
using VRMeeting.Commands;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.UI;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.SyncMenu.Tool;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Tutorial;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// The script is for the Pocket Device.
    /// </summary>
    public class PDSSyncMenuPocDevice : MonoBehaviour
    {
        #region Used in another class
        /// <summary>
        /// Set true in OnEnable and false in OnDisable, so other code can tell whether this
        /// component is currently listening for open and close requests.
        /// </summary>
        public static bool IsReady = false;

        public static bool AutoHideSyncMenu = true;

        public static bool WaitLeftWedgeToHideSyncMenu = false;

        public static bool WaitRightWedgeToHideSyncMenu = false;

        /// <summary>
        /// The static flag is used for disabling sync menu use cases.
        /// </summary>
        public static bool disableSyncMenu = false;
        #endregion

        /// <summary>
        /// Instantiated once in Awake; OpenSyncMenu instantiates it again only if that instance has
        /// been lost.
        /// </summary>
        [SerializeField]
        private GameObject syncMenuPrefab;

        /// <summary>
        /// Cloned at most once per hand by CreateFloatingOptionButton.
        /// </summary>
        [SerializeField]
        private GameObject optionButtonPrefab;

        /// <summary>
        /// Distance from the head to the menu along a line tilted down by degree; with the defaults
        /// 0.68 and 30, the menu lands about 0.59 units ahead of the head and 0.34 units below it
        /// (see OpenSyncMenu).
        /// </summary>
        [SerializeField]
        private float radius = 0.68f;

        /// <summary>
        /// Downward angle in degrees, converted to radians in OpenSyncMenu.
        /// </summary>
        [SerializeField]
        private float degree = 30.0f;

        /// <summary>
        /// Uniform scale, reapplied on every open.
        /// </summary>
        [SerializeField]
        private float menuScale = 1.4f;

        /// <summary>
        /// Bound to the app-menu button; its callback routes every press through
        /// CheckClickOrDoubleClick.
        /// </summary>
        private VRMeeting.Commands.OpenCloseSyncMenuCommand syncMenuCommand;
        /// <summary>
        /// Palm-pinch gesture command; its callback calls OpenCloseSyncMenu directly, so gestures
        /// skip the double-click timing.
        /// </summary>
        private HandTrackingOpenCloseSyncMenuCommand handGestureCommand;
        /// <summary>
        /// Single reused menu instance; closing parks it at y = -10000 instead of destroying it.
        /// </summary>
        private GameObject syncMenuObject;
        /// <summary>
        /// Null until the first successful open, then refetched from syncMenuObject on every open.
        /// </summary>
        private PDSSyncMenuController syncMenuController;
        /// <summary>
        /// Set in OpenSyncMenu and cleared in CloseSyncMenu; stays false when OpenSyncMenu returns
        /// early.
        /// </summary>
        private bool isOpen;
        private GameObject leftOptionButtonObject;
        private GameObject rightOptionButtonObject;
        /// <summary>
        /// Window in seconds in which a second press on the same hand counts as a double click.
        /// </summary>
        private float doubleClickTimePeriod = 0.4f;
        /// <summary>
        /// Per-hand pending-click flags and elapsed timers, advanced in Update and set or cleared
        /// by CheckClickOrDoubleClick.
        /// </summary>
        private float currentTimeAfterFirstRightHandClick = 0.0f;
        private float currentTimeAfterFirstLeftHandClick = 0.0f;
        private bool firstRightHandClick = false;
        private bool firstLeftHandClick = false;

        /// <summary>
        /// Runs before OnEnable, which registers syncMenuCommand, so the command must already exist
        /// at that point.
        /// </summary>
        private void Awake()
        {
            //in Awake, clean those tool previous & current tool menu controller. we want the start tool menu controller clean.
            PDSIToolButtonMenuController.leftPreviousToolMenuController = null;
            PDSIToolButtonMenuController.rightPreviousToolMenuController = null;
            PDSIToolButtonMenuController.leftSelectedToolMenuController = null;
            PDSIToolButtonMenuController.rightSelectedToolMenuController = null;
            PDSIToolButtonMenuController.leftSelectedToolMenuControllerType = null;
            PDSIToolButtonMenuController.rightSelectedToolMenuControllerType = null;

            // Reset here along with the tool slots, so a new instance does not inherit wait states
            // left by an earlier one.
            PDSSyncMenuPocDevice.WaitLeftWedgeToHideSyncMenu = false;
            PDSSyncMenuPocDevice.WaitRightWedgeToHideSyncMenu = false;

            //SyncMenu
            syncMenuCommand = new OpenCloseSyncMenuCommand();
            syncMenuCommand.CurrentTriggerHand = Command.TriggerHand.Either;
            syncMenuCommand.OpenCloseSyncMenuCommandCallback += CheckClickOrDoubleClick;

            // Pre-create the menu far below the scene and inactive, so the first open only has to
            // reposition and activate it.
            syncMenuObject = Instantiate(syncMenuPrefab, new Vector3(0f, -10000f, 0f), Quaternion.identity);
            syncMenuObject.SetActive(false);

            handGestureCommand = new HandTrackingOpenCloseSyncMenuCommand(1f, (CommonComponent.Hand handId) => this.OpenCloseSyncMenu(handId));
        }

        private void OnEnable()
        {
            // Paired with the StopListening calls in OnDisable, so a disabled component receives
            // no open, close or overlay-focus requests.
            CommonComponent.EventBus.StartListeningEvent<PDSOpenSyncMenuEvent>(OnRequestOpenSyncMenu);
            CommonComponent.EventBus.StartListeningEvent<PDSCloseSyncMenuEvent>(OnRequestCloseSyncMenu);
            CommonComponent.EventBus.StartListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            VRMeetingControllerHotKeyManager.instance.RegisterAppMenuButtonCommand(syncMenuCommand, Command.TriggerHand.RightOnly);
            PDSSyncMenuPocDevice.IsReady = true;
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSOpenSyncMenuEvent>(OnRequestOpenSyncMenu);
            CommonComponent.EventBus.StopListeningEvent<PDSCloseSyncMenuEvent>(OnRequestCloseSyncMenu);
            CommonComponent.EventBus.StopListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            VRMeetingControllerHotKeyManager.instance.UnregisterAppMenuButtonCommand(syncMenuCommand, Command.TriggerHand.Either);
            PDSSyncMenuPocDevice.IsReady = false;
        }

        private void OnDestroy()
        {
            if (null != syncMenuObject)
            {
                Destroy(syncMenuObject);
                syncMenuObject = null;
            }

            if (null != syncMenuController)
            {
                Destroy(syncMenuController.gameObject);
                syncMenuController = null;
            }
        }

        /// <summary>
        /// Each frame advances both hands' pending-click timers, then shows or hides the gesture
        /// hint.
        /// </summary>
        void Update()
        {
            // resolve double click issue
            #region right hand
            if (firstRightHandClick)
            {
                // Example: after a press at time 0, with frames of about 0.0167 s at 60 fps, the
                // timer reaches 0.4 after about 24 frames and the single-click toggle fires; a
                // second press before then clears the flag in CheckClickOrDoubleClick, so this
                // branch never runs for that press.
                currentTimeAfterFirstRightHandClick += Time.deltaTime;
                if (currentTimeAfterFirstRightHandClick >= doubleClickTimePeriod)
                {
                    firstRightHandClick = false;
                    currentTimeAfterFirstRightHandClick = 0.0f;

                    Debug.Log("[PDSSyncMenuPocDevice::Update] Do one click action for right hand - OpenCloseSyncMenu");
                    OpenCloseSyncMenu(CommonComponent.Hand.RIGHT);
                }
            }
            else
            {
                // With no pending click the timer is held at zero, so a completed double click
                // leaves no leftover time for the next press.
                currentTimeAfterFirstRightHandClick = 0.0f;
            }
            #endregion

            #region left hand
            if (firstLeftHandClick)
            {
                currentTimeAfterFirstLeftHandClick += Time.deltaTime;
                if (currentTimeAfterFirstLeftHandClick >= doubleClickTimePeriod)
                {
                    firstLeftHandClick = false;
                    currentTimeAfterFirstLeftHandClick = 0.0f;

                    Debug.Log("[PDSSyncMenuPocDevice::Update] Do one click action for left hand - OpenCloseSyncMenu");
                    OpenCloseSyncMenu(CommonComponent.Hand.LEFT);
                }
            }
            else
            {
                currentTimeAfterFirstLeftHandClick = 0.0f;
            }
            #endregion

            // Evaluated every frame. The gesture stays registered only while the sync menu is not
            // disabled and the left hand reports no motion; if either condition fails it is
            // unregistered. Both helpers check IsShowingLogo, so repeated calls do no extra work.
            if (false == PDSSyncMenuPocDevice.disableSyncMenu &&
                CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandMotionNone())
            {
                RegisterOpenCloseSyncMenuGesture();
            }
            else
            {
                UnregisterOpenCloseSyncMenuGesture();
            }
        }

        /// <summary>
        /// Called for each app-menu press. A first press on a hand starts its timer and cancels any
        /// pending press on the other hand, whose single-click toggle then never fires. A second
        /// press on the same hand within doubleClickTimePeriod clears the pending flag, so Update
        /// does no single-click toggle, and runs the double-click action instead. Other hand values
        /// are ignored.
        /// </summary>
        private void CheckClickOrDoubleClick(CommonComponent.Hand handId)
        {
            switch (handId)
            {
                case CommonComponent.Hand.LEFT:
                    if (!firstLeftHandClick)
                    {
                        firstLeftHandClick = true;
                        firstRightHandClick = false;
                    }
                    else
                    {
                        firstLeftHandClick = false;

                        Debug.Log("[PDSSyncMenuPocDevice::CheckClickOrDoubleClick] Do double click action for left hand - CloseToolOrReopenPreviousTool");
                        CloseToolOrReopenPreviousTool(CommonComponent.Hand.LEFT);
                    }
                    break;
                case CommonComponent.Hand.RIGHT:
                    if (!firstRightHandClick)
                    {
                        firstLeftHandClick = false;
                        firstRightHandClick = true;
                    }
                    else
                    {
                        firstRightHandClick = false;

                        Debug.Log("[PDSSyncMenuPocDevice::CheckClickOrDoubleClick] Do double click action for right hand - CloseToolOrReopenPreviousTool");
                        CloseToolOrReopenPreviousTool(CommonComponent.Hand.RIGHT);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Bus request to open; ignored while the menu is already open, so OpenSyncMenu is not
        /// repeated on an open menu.
        /// </summary>
        private void OnRequestOpenSyncMenu(PDSOpenSyncMenuEvent theEvent)
        {
            if (false == isOpen)
            {
                OpenSyncMenu(theEvent.handId);
            }
        }

        /// <summary>
        /// Bus request to close; ignored while the menu is closed.
        /// </summary>
        private void OnRequestCloseSyncMenu(PDSCloseSyncMenuEvent theEvent)
        {
            if (true == isOpen)
            {
                CloseSyncMenu();
            }
        }

        /// <summary>
        /// When an overlay menu takes focus, calls SelectOnTool on each hand's selected tool,
        /// passing a new default InputInfo; this is the same call CloseToolOrReopenPreviousTool
        /// uses to close a current tool. Tools marked IsProhibited are left alone.
        /// </summary>
        private void OnOverlayMenuFocus(OverlayMenuFocusEvent theEvent)
        {
            Debug.Log("[PDSSyncMenuPocDevice::OnOverlayMenuFocus] Close the left and right hand tools if any. Overlay menu is: " + theEvent.menuName);
            if (PDSIToolButtonMenuController.leftSelectedToolMenuController != null && !PDSIToolButtonMenuController.leftSelectedToolMenuController.IsProhibited)
            {
                PDSIToolButtonMenuController.leftSelectedToolMenuController.SelectOnTool(CommonComponent.Hand.LEFT, new CommonComponent.InputInfo());
            }

            if (PDSIToolButtonMenuController.rightSelectedToolMenuController != null && !PDSIToolButtonMenuController.rightSelectedToolMenuController.IsProhibited)
            {
                PDSIToolButtonMenuController.rightSelectedToolMenuController.SelectOnTool(CommonComponent.Hand.RIGHT, new CommonComponent.InputInfo());
            }
        }

        /// <summary>
        /// Double-click action. The selected tool takes precedence: if one exists it is closed
        /// through SelectOnTool, and if it is prohibited nothing happens and the previous tool is
        /// not tried. Only when no tool is selected is the previous tool reopened, again only if it
        /// is not prohibited. With neither slot set, the call does nothing.
        /// </summary>
        private void CloseToolOrReopenPreviousTool(CommonComponent.Hand handId)
        {
            Debug.Log("[PDSSyncMenuPocDevice::CloseToolOrReopenPreviousTool]");
            switch (handId)
            {
                case CommonComponent.Hand.LEFT:
                    if (null != PDSIToolButtonMenuController.leftSelectedToolMenuController)
                    {
                        Debug.Log("[PDSSyncMenuPocDevice::CloseToolOrReopenPreviousTool] Close the current tool on left hand");
                        if(PDSIToolButtonMenuController.leftSelectedToolMenuController.IsProhibited == false)
                            PDSIToolButtonMenuController.leftSelectedToolMenuController.SelectOnTool(handId, new CommonComponent.InputInfo());
                    }
                    else if (null != PDSIToolButtonMenuController.leftPreviousToolMenuController)
                    {
                        Debug.Log("[PDSSyncMenuPocDevice::CloseToolOrReopenPreviousTool] Open the previous tool on left hand");
                        if(PDSIToolButtonMenuController.leftPreviousToolMenuController.IsProhibited == false)
                            PDSIToolButtonMenuController.leftPreviousToolMenuController.SelectOnTool(handId, new CommonComponent.InputInfo());
                    }
                    break;
                case CommonComponent.Hand.RIGHT:
                    if (null != PDSIToolButtonMenuController.rightSelectedToolMenuController)
                    {
                        Debug.Log("[PDSSyncMenuPocDevice::CloseToolOrReopenPreviousTool] Close the current tool on right hand");
                        if (PDSIToolButtonMenuController.rightSelectedToolMenuController.IsProhibited == false)
                            PDSIToolButtonMenuController.rightSelectedToolMenuController.SelectOnTool(handId, new CommonComponent.InputInfo());
                    }
                    else 
                        if (null != PDSIToolButtonMenuController.rightPreviousToolMenuController)
                    {
                        Debug.Log("[PDSSyncMenuPocDevice::CloseToolOrReopenPreviousTool] Open the previous tool on right hand");
                        if (PDSIToolButtonMenuController.rightPreviousToolMenuController.IsProhibited == false)
                            PDSIToolButtonMenuController.rightPreviousToolMenuController.SelectOnTool(handId, new CommonComponent.InputInfo());
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates a floating option button for the hand once and records which hand holds it;
        /// later opens find the stored reference and create nothing. The prefab must carry
        /// PDSFloatingOptionButtonController, since the HoldingHand assignment goes through
        /// GetComponent.
        /// </summary>
        private void CreateFloatingOptionButton(CommonComponent.Hand handId)
        {
            switch (handId)
            {
                case CommonComponent.Hand.LEFT:
                    if (null == leftOptionButtonObject)
                    {
                        leftOptionButtonObject = Instantiate(optionButtonPrefab, Vector3.zero, Quaternion.identity);
                        leftOptionButtonObject.GetComponent<PDSFloatingOptionButtonController>().HoldingHand = CommonComponent.Hand.LEFT;
                    }
                    break;
                case CommonComponent.Hand.RIGHT:
                    if (null == rightOptionButtonObject)
                    {
                        rightOptionButtonObject = Instantiate(optionButtonPrefab, Vector3.zero, Quaternion.identity);
                        rightOptionButtonObject.GetComponent<PDSFloatingOptionButtonController>().HoldingHand = CommonComponent.Hand.RIGHT;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Single-click action, shared by the button timer and the hand gesture. When the menu is
        /// closed, it opens it, adds option buttons unless the controller render model is
        /// FocusFinch, and plays the enter sound if the menu controller asks for audio. When the
        /// menu is open, it announces a button-driven close, closes the menu and plays the exit
        /// sound.
        /// </summary>
        private void OpenCloseSyncMenu(CommonComponent.Hand handId)
        {
            Debug.Log("[PDSSyncMenuPocDevice::OpenCloseSyncMenu] hand id: " + handId.ToString());
            // button press
            if (false == isOpen)
            {
                Debug.Log("[PDSSyncMenuPocDevice::OpenCloseSyncMenu] OpenSyncMenu - hand id: " + handId.ToString());
                OpenSyncMenu(handId);

#pragma warning disable CS0618 // Type or member is obsolete
                if (VRSystem.instance.LeftControllerManager.GetRenderModelType() != VRControllerRenderModelType.FocusFinch)
                {
                    CreateFloatingOptionButton(CommonComponent.Hand.LEFT);
                }
#pragma warning restore CS0618 // Type or member is obsolete
#pragma warning disable CS0618 // Type or member is obsolete
                if (VRSystem.instance.LeftControllerManager.GetRenderModelType() != VRControllerRenderModelType.FocusFinch)
                {
                    CreateFloatingOptionButton(CommonComponent.Hand.RIGHT);
                }
#pragma warning restore CS0618 // Type or member is obsolete

                // The null check covers an OpenSyncMenu call that returned early before any
                // controller was fetched.
                if (null != syncMenuController && syncMenuController.useAudio)
                {
                    SingletonScriptableObject<AudioUiController>.Instance.Play(syncMenuController.audioType, AudioUiController.PointerType.Enter);
                }
            }
            else // If the menu is open.                
            {
                Debug.Log("[PDSSyncMenuPocDevice::OpenCloseSyncMenu] CloseSyncMenu - hand id: " + handId.ToString());
                // Raised only on this button and gesture path, and before the general close event
                // that CloseSyncMenu raises.
                EventBus.TriggerEvent(new PDSCloseSyncMenuByAppMenuBtnEvent());
                CloseSyncMenu();
                if (syncMenuController.useAudio)
                {
                    SingletonScriptableObject<AudioUiController>.Instance.Play(syncMenuController.audioType, AudioUiController.PointerType.Exit);
                }
            }
            return;
        }

        /// <summary>
        /// Returns without changing isOpen when the tutorial locks the menu or the user is in the
        /// dressing room. Otherwise it places the menu relative to the head, reuses or recreates
        /// the instance, rescales it and asks its controller to open. It raises
        /// PDSSyncMenuIsOpenedEvent right after that request, while SyncMenuOpenedEvent waits for
        /// the controller's completion callback.
        /// </summary>
        private void OpenSyncMenu(CommonComponent.Hand handId)
        {
            if (TutorialFundation.IsLockSyncMenu)
            {
                Debug.Log("[PDSSyncMenuPocDevice::OpenSyncMenu] Tutorial lock sync menu.");
                return;
            }

            Debug.Log("[PDSSyncMenuPocDevice::OpenSyncMenu] hand id: " + handId.ToString());
            if (DressingRoomController.IsUserInDressingRoom)
            {
                return;
            }

            isOpen = true;
            // Flatten the head's forward vector onto the horizontal plane so pitch does not change
            // the forward offset; when looking straight up or down, Normalize yields a zero vector
            // and the menu sits directly below the head.
            Vector3 dir = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            dir.y = 0;
            dir.Normalize();

            Vector3 instantiatePosition = Vector3.zero;

            // Example with radius 0.68 and degree 30: x = 0.68 * cos 30° ≈ 0.589 and y = 0.68 *
            // sin 30° = 0.34, so with the head at height 1.6 the menu goes about 0.59 units ahead,
            // at height 1.26.
            float x = radius * Mathf.Cos(degree * Mathf.PI / 180.0f);
            float y = radius * Mathf.Sin(degree * Mathf.PI / 180.0f);
            Vector3 localPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + dir * x + new Vector3(0, -y, 0);

            instantiatePosition = localPos;

            // Floor the height at 0.9 above the camera rig root: with the rig at 0 and the head at
            // 1.1, the computed 0.76 is raised to 0.9, while 1.26 from a standing head is kept.
            instantiatePosition.y = Mathf.Max(VRSystem.instance.CameraRigRoot.transform.position.y + 0.9f, instantiatePosition.y);

            // Recreates the menu only if the Awake instance has been destroyed; otherwise it moves
            // the parked instance into place and reactivates it.
            if (null == syncMenuObject)
            {
                syncMenuObject = Instantiate(syncMenuPrefab, instantiatePosition, Quaternion.identity);
            }
            else
            {
                syncMenuObject.transform.position = instantiatePosition;
                syncMenuObject.SetActive(true);
            }

            syncMenuObject.transform.localScale = Vector3.one * menuScale;

            // Fetched on every open so it matches the current instance, including one recreated
            // above.
            syncMenuController = syncMenuObject.GetComponent<PDSSyncMenuController>();
            syncMenuController.Open(OnSyncMenuOpenCompleted);
            EventBus.TriggerEvent(new PDSSyncMenuIsOpenedEvent(handId));
        }

        private void OnSyncMenuOpenCompleted()
        {
            EventBus.TriggerEvent(new SyncMenuOpenedEvent());
        }

        /// <summary>
        /// Clears isOpen even when no controller exists yet. When one does, it raises
        /// PDSSyncMenuIsClosedEvent and asks the controller to close; on completion the menu is
        /// parked at y = -10000, the same spot Awake uses, so OpenSyncMenu can reuse it.
        /// </summary>
        private void CloseSyncMenu()
        {
            Debug.Log("[PDSSyncMenuPocDevice::CloseSyncMenu]");
            isOpen = false;

            if (null != syncMenuController)
            {
                EventBus.TriggerEvent(new PDSSyncMenuIsClosedEvent());
                syncMenuController.Close(delegate
                {
                    // hide the sync menu
                    syncMenuObject.transform.position = new Vector3(0f, -10000f, 0f);
                });
            }
        }

        /// <summary>
        /// Called every frame while the gesture is allowed. The first call, seen through
        /// IsShowingLogo, shows the logo and registers the palm-pinch command for the left hand
        /// only; later calls just keep the progress bar positioned.
        /// </summary>
        private void RegisterOpenCloseSyncMenuGesture()
        {
            if (false == handGestureCommand.IsShowingLogo())
            {
                handGestureCommand.ShowLogo();
                VRMeetingControllerHotKeyManager.instance.RegisterHandGestureCommand(handGestureCommand, CommonComponent.HandTracking.GestureType.Palm_Pinch, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
            }
            else
            {
                handGestureCommand.UpdateProgressBarPositionAndRotation();
            }
        }

        /// <summary>
        /// Undoes the registration only if the logo is showing, so calling it every frame while the
        /// gesture is not allowed does nothing after the first time.
        /// </summary>
        private void UnregisterOpenCloseSyncMenuGesture()
        {
            if (true == handGestureCommand.IsShowingLogo())
            {
                handGestureCommand.HideLogo();
                VRMeetingControllerHotKeyManager.instance.UnregisterHandGestureCommand(handGestureCommand, CommonComponent.HandTracking.GestureType.Palm_Pinch, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
            }
        }
    }
}
