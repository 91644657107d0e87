/*
 * Connects the sync-menu drawing pen button to the 3D drawing feature purely through EventBus
 * events. The overrides raise PDSDraw3DDeviceEnableEvent to turn the pen on or off for a hand, and
 * PDSDraw3DOptionMenuEnableEvent plus the open/close SeEvents for the option menu. Awake and
 * OnDestroy add and remove the same three subscriptions. The host-control lock subscription is a
 * separate Start/Stop pair driven from outside. The lock and web-request-error handlers both
 * re-run SelectOnTool for whichever hand currently holds the pen.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSDrawingPenButtonMenuController : PDSIToolButtonMenuController
    {
        private PDSDrawingPenButtonMenuView drawingPenButtonMenuView;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            // The view must be a PDSDrawingPenButtonMenuView; any other type makes the cast yield
            // null, and the label updates in Awake and on language change would then throw.
            this.drawingPenButtonMenuView = view as PDSDrawingPenButtonMenuView;
        }

        protected override void CreateMenuModel()
        {

        }

        protected override void Awake()
        {
            // drawingPenButtonMenuView is only assigned in SetMenuView, so that must have run by
            // the time the label is set below.
            base.Awake();
            // Register Event
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<PDSCloseOptionMenuEvent>(this.OnOptionMenuClosedByOtherComponent);
            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(this.OnWebRequestEncounterErrorEvent);

            // Must equal the targetOptionMenuName that other components put in
            // PDSCloseOptionMenuEvent, or OnOptionMenuClosedByOtherComponent never closes this
            // menu.
            this.optionMenuName = "Drawing Pen Option Menu";
            // Sets the initial label; OnLanguageSettingsChanged reapplies the same key whenever
            // the language setting changes.
            this.drawingPenButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Drawing");
        }

        protected override void OnDestroy()
        {
            // Removes exactly the handlers Awake added, so a destroyed controller no longer
            // receives these events.
            base.OnDestroy();
            // Deregister event.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<PDSCloseOptionMenuEvent>(this.OnOptionMenuClosedByOtherComponent);
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(this.OnWebRequestEncounterErrorEvent);
        }

        /// <summary>
        /// Kept apart from Awake so the caller decides when host locks apply; it must be paired
        /// with StopListeningHostControlLockEvent using the same handler.
        /// </summary>
        public override void StartListeningHostControlLockEvent()
        {
            Debug.Log("[PDSDrawingPenButtonMenuController::StartListeningHostControlLockEvent]");
            EventBus.StartListeningEvent<HostControlBeRequestedToLock3dDrawingEvent>(this.OnBeRequestedToLockOrUnlockDrawingPenEvent);
        }

        public override void StopListeningHostControlLockEvent()
        {
            Debug.Log("[PDSDrawingPenButtonMenuController::StopListeningHostControlLockEvent]");
            EventBus.StopListeningEvent<HostControlBeRequestedToLock3dDrawingEvent>(this.OnBeRequestedToLockOrUnlockDrawingPenEvent);
        }

        public override void OnToolButtonClicked(CommonComponent.Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[PDSDrawingPenButtonMenuController::OnToolButtonClicked]");
            base.OnToolButtonClicked(hand, inputInfo);
            // Checked after the base click handling, so telemetry is sent only when this click
            // leaves the pen opened, not when it closes it.
            if (this.IsToolOpened())
            {
                EventBus.TriggerEvent(new TelemetryOpenToolFromSyncMenuEvent(TelemetryOpenToolFromSyncMenuEvent.ToolName.DrawingPen));
            }
        }

        protected override void OpenTool(CommonComponent.Hand hand)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::OpenTool] Drawing pen: {hand.ToString()}");
            // CloseTool raises the same event with false, so one event type both enables and
            // disables the pen on a given hand.
            EventBus.TriggerEvent(new PDSDraw3DDeviceEnableEvent(hand, true));
        }

        protected override void CloseTool(CommonComponent.Hand hand)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::CloseTool] Drawing pen: {hand.ToString()}");
            EventBus.TriggerEvent(new PDSDraw3DDeviceEnableEvent(hand, false));
        }

        protected override void OpenOptionMenu(CommonComponent.Hand menuSelectedHand, CommonComponent.Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::OpenOptionMenu] Drawing pen on {toolHand.ToString()}, click menu hand: {menuSelectedHand.ToString()}");
            // The event carries no hand; toolHand and menuSelectedHand are only logged here.
            EventBus.TriggerEvent(new PDSDraw3DOptionMenuEnableEvent(true, spawnPosition, spawnRotation, spawnScale));
            EventBus.TriggerEvent(new PDSOpenToolOptionMenuSeEvent());
        }

        protected override void CloseOptionMenu(CommonComponent.Hand menuSelectedHand)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::CloseOptionMenu] Drawing pen: {menuSelectedHand.ToString()}");
            // Uses the single-argument constructor, since no spawn transform is needed to hide the
            // menu.
            EventBus.TriggerEvent(new PDSDraw3DOptionMenuEnableEvent(false));
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Ignores every setting change other than language.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                this.drawingPenButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Drawing");
            }
        }

        private void OnBeRequestedToLockOrUnlockDrawingPenEvent(HostControlBeRequestedToLock3dDrawingEvent theEvent)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::OnBeRequestedToLockOrUnlockDrawingPenEvent] Lock: {theEvent.isLock.ToString()}");
            // The prohibition is updated before SelectOnTool runs, so the re-selection sees the
            // new lock state. For example, with the pen in the right hand and isLock true:
            // SetToolProhibited(true), then SelectOnTool(RIGHT, default).
            this.SetToolProhibited(theEvent.isLock);

            // Any CurrentHoldHand value other than LeftHand or RightHand leaves the tool
            // untouched.
            switch (CurrentHoldHand)
            {
                case ToolOnHand.LeftHand:
                    SelectOnTool(CommonComponent.Hand.LEFT, default(InputInfo));
                    break;
                case ToolOnHand.RightHand:
                    SelectOnTool(CommonComponent.Hand.RIGHT, default(InputInfo));
                    break;
            }
        }

        private void OnOptionMenuClosedByOtherComponent(PDSCloseOptionMenuEvent theEvent)
        {
            Debug.Log($"[PDSDrawingPenButtonMenuController::OnOptionMenuClosedByOtherComponent] Drawing pen");
            // Only reacts when the close request names this menu; unlike CloseOptionMenu, it
            // raises no close SeEvent.
            if (theEvent.targetOptionMenuName == this.optionMenuName)
            {
                EventBus.TriggerEvent(new PDSDraw3DOptionMenuEnableEvent(false));
            }
        }

        private void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[PDSDrawingPenButtonMenuController::OnWebRequestEncounterErrorEvent][Enter]");
            // Same re-selection as the lock handler, but the prohibition state is left as it is.
            switch (CurrentHoldHand)
            {
                case ToolOnHand.LeftHand:
                    SelectOnTool(CommonComponent.Hand.LEFT, default(InputInfo));
                    break;
                case ToolOnHand.RightHand:
                    SelectOnTool(CommonComponent.Hand.RIGHT, default(InputInfo));
                    break;
            }
            Debug.Log("[PDSDrawingPenButtonMenuController::OnWebRequestEncounterErrorEvent][Leave]");
        }
    }
}
