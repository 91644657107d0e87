/*
 * Connects the sync-menu emoji button to the emoji feature through EventBus events. It follows the
 * same pattern as the drawing pen controller: the overrides raise enable/disable and
 * create/destroy option menu events for a hand, plus open/close SeEvents. Only the language
 * subscription lives in Awake/OnDestroy. The host-control emoji lock is subscribed through the
 * Start/Stop pair. Closing the tool also destroys that hand's option menu.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSEmoteButtonMenuController : PDSIToolButtonMenuController
    {
        private PDSEmoteButtonMenuView emoteButtonMenuView;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            // The view must be a PDSEmoteButtonMenuView; otherwise emoteButtonMenuView is null and
            // the label updates in Awake and on language change would throw.
            this.emoteButtonMenuView = view as PDSEmoteButtonMenuView;
        }

        protected override void CreateMenuModel()
        {
            // Do nothing.
        }

        protected override void Awake()
        {
            base.Awake();
            // Register event
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
            // Must match the targetOptionMenuName other components use; this controller itself
            // does not subscribe to PDSCloseOptionMenuEvent.
            this.optionMenuName = "Emoji Option Menu";
            this.emoteButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Emoji");
        }

        protected override void OnDestroy()
        {
            // Removes the only subscription Awake added; the lock subscription is removed
            // separately through StopListeningHostControlLockEvent.
            base.OnDestroy();
            // Deregister event
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
        }

        public override void StartListeningHostControlLockEvent()
        {
            Debug.Log("[PDSEmoteButtonMenuController::StartListeningHostControlLockEvent]");
            EventBus.StartListeningEvent<HostControlBeRequestedToLockEmojiEvent>(this.OnBeRequestedToLockOrUnlockEmojiEvent);
        }

        public override void StopListeningHostControlLockEvent()
        {
            Debug.Log("[PDSEmoteButtonMenuController::StopListeningHostControlLockEvent]");
            EventBus.StopListeningEvent<HostControlBeRequestedToLockEmojiEvent>(this.OnBeRequestedToLockOrUnlockEmojiEvent);
        }

        public override void OnToolButtonClicked(CommonComponent.Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[PDSEmoteButtonMenuController::OnToolButtonClicked]");
            base.OnToolButtonClicked(hand, inputInfo);
            // Checked after the base handling, so telemetry is recorded only when the click leaves
            // the emoji tool opened.
            if (this.IsToolOpened())
            {
                EventBus.TriggerEvent(new TelemetryOpenToolFromSyncMenuEvent(TelemetryOpenToolFromSyncMenuEvent.ToolName.Emoji));
            }
        }

        protected override void OpenTool(CommonComponent.Hand hand)
        {
            Debug.Log($"[PDSEmoteButtonMenuController::OpenTool] Emote: {hand.ToString()}");
            EventBus.TriggerEvent(new EnableSelfEmojiEvent(hand, true));
        }

        protected override void CloseTool(CommonComponent.Hand hand)
        {
            Debug.Log($"[PDSEmoteButtonMenuController::CloseTool] Emote: {hand.ToString()}");
            EventBus.TriggerEvent(new EnableSelfEmojiEvent(hand, false));
            // Closing the tool also destroys the emoji option menu for the same hand, so no menu
            // is left open after its tool is gone.
            EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent(hand));
        }

        protected override void OpenOptionMenu(CommonComponent.Hand menuSelectedHand, CommonComponent.Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log($"[PDSEmoteButtonMenuController::OpenOptionMenu] Emote on {toolHand.ToString()}, click menu hand: {menuSelectedHand.ToString()}");
            // The menu is created for toolHand, the hand holding the emoji tool, and not for the
            // hand that clicked the menu.
            EventBus.TriggerEvent(new CreateEmojiOptionMenuEvent(toolHand, true, spawnPosition, spawnRotation, spawnScale));
            EventBus.TriggerEvent(new PDSOpenToolOptionMenuSeEvent());
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            Debug.Log($"[PDSEmoteButtonMenuController::CloseOptionMenu] Emote: {menuSelectedHand.ToString()}");
            // Destruction is keyed by menuSelectedHand, whereas creation uses toolHand.
            EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent(menuSelectedHand));
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                this.emoteButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_Emoji");
            }
        }

        private void OnBeRequestedToLockOrUnlockEmojiEvent(HostControlBeRequestedToLockEmojiEvent theEvent)
        {
            Debug.Log($"[PDSEmoteButtonMenuController::OnBeRequestedToLockOrUnlockEmojiEvent] Lock: {theEvent.isLock.ToString()}");
            // Prohibition is set before the re-selection below, so SelectOnTool runs under the new
            // lock state; if no hand holds the tool, only the prohibition changes.
            this.SetToolProhibited(theEvent.isLock);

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
    }
}
