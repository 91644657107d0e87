/*
 * Menu controller that sets its PDSToolUpsellMenuView's localized message once in Awake and again
 * on each language setting change; other settings changes are ignored.
 */
using VRMeeting.Events.PDS;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Upsell
{
    public class PDSToolUpsellMenuController : MenuController
    {
        /// <summary>
        /// Assigned through an as cast in SetMenuView and used without a null check, so the view
        /// given must be a PDSToolUpsellMenuView.
        /// </summary>
        private PDSToolUpsellMenuView upSellMenuView;

        protected override void SetMenuView(MenuView view)
        {
            upSellMenuView = view as PDSToolUpsellMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            upSellMenuView.ChangeLanguage();
            // Removed only in OnDestroy, so the listener stays active while the object is
            // disabled.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
        }

        private void OnDestroy()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == VRMeeting.SettingsItemId.Language)
            {
                upSellMenuView.ChangeLanguage();
            }
        }
    }
}
