using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar head selection menu controller.
    /// </summary>
    public class AvatarHeadSelectionMenuController : MenuController
    {
        // Menu view.
        private AvatarHeadSelectionMenuView avatarHeadSelectionMenuView = null;

        /// <summary>
        /// Avatar head button click callback (the index of the head).
        /// </summary>
        public UnityAction<int> AvatarSelectedCallback { get; set; } = null;

        /// <summary>
        /// "Use the app" (custom avatar code) button click callback.
        /// </summary>
        public UnityAction UseAppClickedCallback { get; set; } = null;

        /// <summary>
        /// Avatar outfit button click callback.
        /// </summary>
        public UnityAction AvatarOutfitSelectedCallback { get; set; } = null;

        /// <summary>
        /// Avatar color button click callback.
        /// </summary>
        public UnityAction AvatarColorSelectedCallback { get; set; } = null;

        /// <summary>
        /// Confirm button click callback.
        /// </summary>
        public UnityAction ConfirmClickedCallback { get; set; } = null;

        /// <summary>
        /// Back button click callback.
        /// </summary>
        public UnityAction BackClickedCallback { get; set; } = null;

        /// <summary>
        /// Raises the focus event after the base open, keyed by this object's name, so menus
        /// sharing a name share one focus identity.
        /// </summary>
        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        /// <summary>
        /// The leave-focus event goes out with the same name that Open sent, so the pair matches.
        /// </summary>
        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Casting with "as" gives null for another view type; every method below then does
        /// nothing.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            avatarHeadSelectionMenuView = view as AvatarHeadSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Refreshes the title text each time the menu is enabled, once the view is set.
        /// </summary>
        private void OnEnable()
        {
            if (avatarHeadSelectionMenuView != null)
                avatarHeadSelectionMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Shows the picture of the user's own (custom) avatar on its button.
        /// </summary>
        public void SetAvatarIcon(Texture2D avatarSnapshot, bool isFemale)
        {
            if (avatarHeadSelectionMenuView != null)
                avatarHeadSelectionMenuView.SetCustomAvatarIcon(avatarSnapshot, isFemale);
        }

        /// <summary>
        /// Marks the head currently used (-1: the custom avatar).
        /// </summary>
        public void SelectOnHead(int avatarIndex)
        {
            if (avatarHeadSelectionMenuView != null)
                avatarHeadSelectionMenuView.SelectHead(avatarIndex);
        }

        /// <summary>
        /// Avatar head button clicked.
        /// </summary>
        public void OnAvatarHeadButtonClicked(int avatarIndex)
        {
            // The mark is set before the callback, so a callback that selects another head has the
            // last word.
            SelectOnHead(avatarIndex);
            // With no callback set, a click only moves the mark.
            AvatarSelectedCallback?.Invoke(avatarIndex);
        }

        public void OnUseAppButtonClicked()
        {
            // Like the other buttons, this click is ignored while its callback is null.
            UseAppClickedCallback?.Invoke();
        }

        public void OnOutfitSelectionButtonClicked()
        {
            AvatarOutfitSelectedCallback?.Invoke();
        }

        public void OnColorSelectionButtonClicked()
        {
            AvatarColorSelectedCallback?.Invoke();
        }

        public void OnConfirmButtonClicked()
        {
            ConfirmClickedCallback?.Invoke();
        }

        public void OnBackButtonClicked()
        {
            BackClickedCallback?.Invoke();
        }
    }
}
