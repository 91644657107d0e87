/*
 * Connects the sync menu's laser pen button to the laser pen tool and its option menu by turning
 * base-class hooks into event-bus messages. The base class decides when to open or close the tool
 * and its option menu; these overrides only raise the create and destroy events with the chosen
 * hand and spawn pose. Listening for settings changes starts in Awake and stops in OnDestroy,
 * which keeps the button label in the current language. While host-control lock listening is on, a
 * lock or unlock request flips the tool's prohibited state and re-runs selection on whichever hand
 * currently holds the pen.
 */
using CommonComponent;
using CommonComponent.WebRequest;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;
using VVH.Tutorial;
using VRMeeting.Events.UI;
using VRMeeting.Events.Communication;
using System.Net.Http;
using VRMeeting.HostControl;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSLaserPenButtonMenuController : PDSIToolButtonMenuController
    {
        /// <summary>
        /// Set only through SetMenuView, and every later use assumes it is not null.
        /// </summary>
        private PDSLaserPenButtonMenuView laserPenButtonMenuView;


        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            base.SetMenuView(view);
            // The as cast yields null rather than throwing when the view is of another type, and
            // Awake would then fail on the label call.
            laserPenButtonMenuView = view as PDSLaserPenButtonMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            // Subscribed here and removed in OnDestroy; the two must stay paired so a destroyed
            // controller is not left registered on the bus.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            optionMenuName = "Laser Pen Option Menu";

            // Sets the initial label text; later language changes go through
            // OnLanguageSettingsChanged with the same key.
            laserPenButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_LaserPen");

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

        }

        public override void StartListeningHostControlLockEvent()
        {
            Debug.Log("[PDSLaserPenButtonMenuController::StartListeningHostControlLockEvent]");
            // Unlike the settings listener, lock requests reach this controller only between a
            // call to this method and StopListeningHostControlLockEvent.
            EventBus.StartListeningEvent<HostControlBeRequestedToLockLaserEvent>(this.OnBeRequestedToLockOrUnlockLaserPenEvent);
        }

        public override void StopListeningHostControlLockEvent()
        {
            Debug.Log("[PDSLaserPenButtonMenuController::StopListeningHostControlLockEvent]");
            EventBus.StopListeningEvent<HostControlBeRequestedToLockLaserEvent>(this.OnBeRequestedToLockOrUnlockLaserPenEvent);
        }

        #region Select Tool button

        public override void OnToolButtonClicked(Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::OnToolButtonClicked]");

            base.OnToolButtonClicked(hand, inputInfo);

            // Because the laser pen has been created in base.OnToolButtonClicked (call OpenTool)
            if (IsToolOpened())
            {
                // Telemetry is sent only when the click left the tool open, so a click that closes
                // the pen records nothing.
                EventBus.TriggerEvent<TelemetryOpenToolFromSyncMenuEvent>(new TelemetryOpenToolFromSyncMenuEvent(TelemetryOpenToolFromSyncMenuEvent.ToolName.LaserPen));
            }
        }

        protected override void OpenTool(Hand hand)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::OpenTool] Laser pen: " + hand);
            // Creation is left to whatever handles CreateSelfLaserPenEvent; this controller keeps
            // no reference to the pen.
            EventBus.TriggerEvent(new CreateSelfLaserPenEvent(hand));
        }

        protected override void CloseTool(Hand hand)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::CloseTool] Laser pen: " + hand);
            // The destroy event carries no hand, so the hand argument is only logged.
            EventBus.TriggerEvent(new DestroySelfLaserPenEvent());
        }
        #endregion Select Tool button

        #region Option menu

        protected override void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::OpenOptionMenu] Laser pen on " + toolHand + ", click menu hand: " + menuSelectedHand);
            // The option menu is placed for the tool hand with the spawn pose supplied by the
            // caller; the menu-selected hand is only logged.
            EventBus.TriggerEvent(new CreateLaserPenOptionMenuEvent(toolHand, spawnPosition, spawnRotation, spawnScale));
            // Log
            EventBus.TriggerEvent(new PDSOpenToolOptionMenuSeEvent());
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::CloseOptionMenu] Laser pen: " + menuSelectedHand);
            // Closing is keyed by the menu-selected hand, while opening is keyed by the tool hand.
            EventBus.TriggerEvent(new DestroyLaserPenOptionMenuEvent(menuSelectedHand));
            // Log
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }
        #endregion Option menu

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Other setting changes are ignored; only a language change re-applies the localized
            // label.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                laserPenButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_LaserPen");
            }
        }


        private void OnBeRequestedToLockOrUnlockLaserPenEvent(HostControlBeRequestedToLockLaserEvent theEvent)
        {
            Debug.Log("[PDSLaserPenButtonMenuController::OnBeRequestedToLockLaserPenEvent] Lock: " + theEvent.isLock);

            // The prohibited flag is updated before reselection, so the reselect below runs
            // against the new lock state.
            SetToolProhibited(theEvent.isLock);

            if (CurrentHoldHand != ToolOnHand.None)
            {
                // Re-runs SelectOnTool for the hand that holds the pen, with an empty InputInfo;
                // with no holding hand only the prohibited flag changes.
                switch (CurrentHoldHand)
                {
                    case ToolOnHand.LeftHand:
                        SelectOnTool(Hand.LEFT, new InputInfo());
                        break;
                    case ToolOnHand.RightHand:
                        SelectOnTool(Hand.RIGHT, new InputInfo());
                        break;
                    default:
                        break;
                }
            }

        }
    }

}
