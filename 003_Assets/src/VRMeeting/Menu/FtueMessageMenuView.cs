using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class FtueMessageMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI messageText = null;

        /// <summary>
        /// The key is kept, not the text, so ChangeLanguage can look it up again in the current
        /// language.
        /// </summary>
        private string messageKey = string.Empty;

        public void SetTitle(string title)
        {
            if (titleText != null)
            {
                titleText.text = title;
                // A null or empty title hides the title object instead of leaving an empty line.
                titleText.gameObject.SetActive(!string.IsNullOrEmpty(title));
            }
        }

        public void SetMessageKey(string localizationKey)
        {
            messageKey = localizationKey;
            ChangeLanguage();
        }

        public void ChangeLanguage()
        {
            if (messageText != null)
            {
                // An empty key clears the text without asking LanguageManager.
                messageText.text = string.IsNullOrEmpty(messageKey) ? string.Empty : LanguageManager.Instance.GetTextValue(messageKey);
            }
        }
    }
}
