using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar setup way menu controller.
    /// </summary>
    public class AvatarSetupWayMenuController : MenuController
    {
        private AvatarSetupWayMenuView avatarSetupWayMenuView = null;

        /// <summary>
        /// Custom avatar selected callback.
        /// </summary>
        public UnityAction CustomAvatarSelectedCallback { get; set; } = null;

        /// <summary>
        /// Preset avatar selected callback.
        /// </summary>
        public UnityAction PresetAvatarSelectedCallback { get; set; } = null;

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            avatarSetupWayMenuView = view as AvatarSetupWayMenuView;
        }

        /// <summary>
        /// Here focus follows the GameObject's active state rather than Open and Close, so each
        /// enable is paired with a disable.
        /// </summary>
        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            // The view must already be assigned by SetMenuView when the object becomes active.
            avatarSetupWayMenuView.ChangeLanguage();
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            avatarSetupWayMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Init menu model.
        /// </summary>
        protected override void CreateMenuModel()
        {
            
        }

        /// <summary>
        /// Custom avatar button clicked.
        /// </summary>
        public void OnCustomAvatarClicked()
        {
            // Nothing happens when no callback is assigned.
            CustomAvatarSelectedCallback?.Invoke();
        }

        /// <summary>
        /// Preset avatar button clicked.
        /// </summary>
        public void OnPresetAvatarClicked()
        {
            PresetAvatarSelectedCallback?.Invoke();
        }
    }
}
