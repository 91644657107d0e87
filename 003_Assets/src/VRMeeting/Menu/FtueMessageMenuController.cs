using CommonComponent;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Message menu of the first-time user flow: a title and a message, no buttons.
    /// </summary>
    public class FtueMessageMenuController : MenuController
    {
        /// <summary>
        /// Null when the view handed over is not a FtueMessageMenuView. The setters below then do
        /// nothing.
        /// </summary>
        private FtueMessageMenuView ftueMessageMenuView; // View Class

        protected override void SetMenuView(MenuView view)
        {
            ftueMessageMenuView = view as FtueMessageMenuView;
        }

        /// <summary>
        /// This menu has no model; the title and message live only in the view.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Set the title text (empty hides it).
        /// </summary>
        public void SetTitle(string title)
        {
            if (ftueMessageMenuView != null)
            {
                ftueMessageMenuView.SetTitle(title);
            }
        }

        /// <summary>
        /// Set the message by its localization key.
        /// </summary>
        public void SetMessageByLocalizationKey(string localizationKey)
        {
            if (ftueMessageMenuView != null)
            {
                ftueMessageMenuView.SetMessageKey(localizationKey);
            }
        }

        /// <summary>
        /// The message is looked up again on every enable, so a language change made while the menu
        /// was hidden shows up. The focus event is keyed by the game object name and is paired with
        /// the leave event in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            if (ftueMessageMenuView != null)
            {
                ftueMessageMenuView.ChangeLanguage();
            }
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(gameObject.name));
        }
    }
}
