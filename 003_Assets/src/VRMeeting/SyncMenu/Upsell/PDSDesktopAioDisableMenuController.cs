/*
 * Menu controller that refreshes its PDSDesktopAioDisableMenuView's language once in Awake and
 * again on each language setting change.
 */
using VRMeeting.Events.PDS;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Upsell
{
    public class PDSDesktopAioDisableMenuController : MenuController
    {
        /// <summary>
        /// Set by SetMenuView through an as cast, so a view of another type leaves it null, yet
        /// Awake dereferences it right after base.Awake.
        /// </summary>
        private PDSDesktopAioDisableMenuView messageMenuView;

        protected override void SetMenuView(MenuView view)
        {
            messageMenuView = view as PDSDesktopAioDisableMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            messageMenuView.ChangeLanguage();
            // Subscribed in Awake and removed only in OnDestroy, so language changes are handled
            // even while the object is disabled.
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
                messageMenuView.ChangeLanguage();
            }
        }
    }
}
