using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// One page of the friend list tour: a skip button and a next (or done, on the last page) button.
    /// </summary>
    public class FriendListTourController : MonoBehaviour
    {
        [SerializeField] private Button skipButton = null;
        [SerializeField] private Button nextDoneButton = null;
        [SerializeField] private TextMeshProUGUI nextDoneButtonText = null;

        private FriendListTour.TipPage page;
        private Action skipCallback;
        private Action nextDoneCallback;

        private void Awake()
        {
            if (skipButton != null)
            {
                // Listeners are added once in Awake. SetPageAndButtonCallback only swaps the
                // callbacks, so the same object serves any page.
                skipButton.onClick.AddListener(OnSkipPress);
            }
            if (nextDoneButton != null)
            {
                nextDoneButton.onClick.AddListener(OnNextDonePress);
            }
        }

        /// <summary>
        /// Calling again replaces both callbacks. A null callback makes its button do nothing.
        /// </summary>
        public void SetPageAndButtonCallback(FriendListTour.TipPage tipPage, Action onSkip, Action onNextDone)
        {
            page = tipPage;
            skipCallback = onSkip;
            nextDoneCallback = onNextDone;

            // These two pages end the tour, so the button reads Done. Every other page reads Next.
            bool isLastPage = (page == FriendListTour.TipPage.Deatil_View || page == FriendListTour.TipPage.Chat_Tab);
            if (nextDoneButtonText != null)
            {
                nextDoneButtonText.text = LanguageManager.Instance.GetTextValue(isLastPage ? "STRING_BtnHint_Done" : "STRING_BtnHint_Next");
            }
        }

        public void OnSkipPress()
        {
            skipCallback?.Invoke();
        }

        public void OnNextDonePress()
        {
            nextDoneCallback?.Invoke();
        }
    }
}
