/*
 * Language selection menu with no model. On enable it raises a focus event under its GameObject
 * name and refreshes the view's texts to the current language; on disable it raises the matching
 * leave-focus event.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
    public class LanguageSelectionMenuController : MenuController
    {
        private LanguageSelectionMenuView languageSelectionMenuView;

        protected override void SetMenuView(MenuView view)
        {
            languageSelectionMenuView = view as LanguageSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
            //do nothing
        }

        private void OnEnable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(this.gameObject.name));
            languageSelectionMenuView.ChangeLanguage();
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(this.gameObject.name));
        }
    }
}
