using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the confirm message menu: one localized message.
    /// </summary>
    public class ConfirmMessageMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI messageText = null;

        private string messageKey = string.Empty;

        public void SetMessage(string localizationKey)
        {
            // A null key is stored as empty, so ChangeLanguage shows blank text instead of looking
            // it up.
            messageKey = localizationKey ?? string.Empty;
            ChangeLanguage();
        }

        public void ChangeLanguage()
        {
            if (messageText != null)
            {
                // An empty key gives blank text without asking LanguageManager.
                messageText.text = string.IsNullOrEmpty(messageKey) ? string.Empty : LanguageManager.Instance.GetTextValue(messageKey);
            }
        }
    }
}
