using System;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Teleport
{
    /// <summary> The menu that opens on the hand with the menu gesture; closes when a button is clicked. </summary>
    public class HandTrackingHandMenuController : MonoBehaviour
    {
        /// <summary> Raised when the menu closes; true if it closed because a button was clicked. </summary>
        public event Action<bool> OnCloseMenu;

        [SerializeField]
        private Button[] menuButtons = new Button[0];

        /// <summary>
        /// Never reset, so an instance closes only once. HandMenuState creates a new menu on every
        /// entry and destroys it on exit.
        /// </summary>
        private bool isClosed;

        private void Awake()
        {
            foreach (Button button in menuButtons)
            {
                if (button != null)
                {
                    button.onClick.AddListener(OnMenuButtonClick);
                }
            }
        }

        /// <summary>
        /// Removes the listeners that Awake added to the same buttons.
        /// </summary>
        private void OnDestroy()
        {
            foreach (Button button in menuButtons)
            {
                if (button != null)
                {
                    button.onClick.RemoveListener(OnMenuButtonClick);
                }
            }
        }

        private void OnMenuButtonClick()
        {
            CloseMenu(true);
        }

        public void CloseMenu(bool isClickButton)
        {
            // Keeps OnCloseMenu from firing twice, for example when a button is clicked after an
            // explicit CloseMenu.
            if (isClosed)
            {
                return;
            }
            isClosed = true;
            OnCloseMenu?.Invoke(isClickButton);
        }
    }
}
