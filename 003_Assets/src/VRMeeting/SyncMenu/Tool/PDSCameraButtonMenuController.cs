using CommonComponent;
using UnityEngine;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    /// <summary> Left wedge button of the sync menu that takes the camera (screen capture tool) into a hand. </summary>
    public class PDSCameraButtonMenuController : PDSIToolButtonMenuController
    {
        private PDSIToolButtonMenuView cameraButtonMenuView;

        /// <summary>
        /// Calling base first lets the base class keep its own view, which SetToolProhibited and
        /// SetBoardSelected use; this field is a second typed reference, used for the label.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            cameraButtonMenuView = view as PDSIToolButtonMenuView;
        }

        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake. PDSCloseOptionMenuEvent is matched against this name to find
            // the camera's option menu.
            optionMenuName = PDSCloseOptionMenuEvent.CameraOptionMenuName;
            cameraButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Camera");
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<PDSCloseOptionMenuEvent>(OnOptionMenuClosedByOtherComponent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<PDSCloseOptionMenuEvent>(OnOptionMenuClosedByOtherComponent);
        }

        /// <summary>
        /// The sync menu starts and stops this listener, not Awake and OnDestroy, so the camera
        /// obeys the snapshot lock only while the sync menu wants it to.
        /// </summary>
        public override void StartListeningHostControlLockEvent()
        {
            EventBus.StartListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnBeRequestedToLockOrUnlockSnapshotEvent);
        }

        public override void StopListeningHostControlLockEvent()
        {
            EventBus.StopListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnBeRequestedToLockOrUnlockSnapshotEvent);
        }

        public override void OnToolButtonClicked(Hand hand, InputInfo inputInfo)
        {
            base.OnToolButtonClicked(hand, inputInfo);
            // Telemetry is sent only when the click leaves the camera in a hand, so putting the
            // camera down is not counted as opening it.
            if (IsToolOpened())
            {
                EventBus.TriggerEvent(new TelemetryOpenToolFromSyncMenuEvent(TelemetryOpenToolFromSyncMenuEvent.ToolName.Camera));
            }
        }

        protected override void OpenTool(Hand hand)
        {
            Debug.Log("[PDSCameraButtonMenuController::OpenTool] Camera: " + hand);
            EventBus.TriggerEvent(new CreateScreenCaptureToolEvent(hand));
        }

        protected override void CloseTool(Hand hand)
        {
            Debug.Log("[PDSCameraButtonMenuController::CloseTool] Camera: " + hand);
            EventBus.TriggerEvent(new DestroyScreenCaptureToolEvent());
        }

        protected override void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log("[PDSCameraButtonMenuController::OpenOptionMenu] Camera on " + toolHand + ", click menu hand: " + menuSelectedHand);
            EventBus.TriggerEvent(new CreateScreenCaptureOptionMenuEvent(toolHand, spawnPosition, spawnRotation, spawnScale));
            EventBus.TriggerEvent(new PDSOpenToolOptionMenuSeEvent());
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            Debug.Log("[PDSCameraButtonMenuController::CloseOptionMenu] Camera: " + menuSelectedHand);
            EventBus.TriggerEvent(new DestroyScreenCaptureOptionMenuEvent(menuSelectedHand));
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // The view is null when the cast in SetMenuView fails. Settings other than Language
            // leave the label unchanged.
            if (theEvent.settingItemId == SettingsItemId.Language && null != cameraButtonMenuView)
            {
                cameraButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Camera");
            }
        }

        private void OnOptionMenuClosedByOtherComponent(PDSCloseOptionMenuEvent theEvent)
        {
            // Other components close option menus by name, so events for other tools' menus are
            // ignored here.
            if (theEvent.targetOptionMenuName == optionMenuName)
            {
                EventBus.TriggerEvent(new DestroyScreenCaptureOptionMenuEvent(Hand.RIGHT));
            }
        }

        private void OnBeRequestedToLockOrUnlockSnapshotEvent(HostControlBeRequestedToLockSnapshotEvent theEvent)
        {
            Debug.Log("[PDSCameraButtonMenuController::OnBeRequestedToLockOrUnlockSnapshotEvent] Lock: " + theEvent.isLock);
            // The prohibited flag is set before the switch. When a hand holds the camera,
            // SelectOnTool with that same hand takes the put-down branch, which runs before the
            // prohibited check, so locking takes the camera out of the hand. On unlock with
            // nothing held, only the flag changes.
            SetToolProhibited(theEvent.isLock);

            switch (CurrentHoldHand)
            {
                case ToolOnHand.LeftHand:
                    SelectOnTool(Hand.LEFT, new InputInfo());
                    break;
                case ToolOnHand.RightHand:
                    SelectOnTool(Hand.RIGHT, new InputInfo());
                    break;
            }
        }
    }
}
