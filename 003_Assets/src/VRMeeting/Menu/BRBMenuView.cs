using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Temporarily leaving (be right back) menu view.
    /// </summary>
    public class BRBMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private TextMeshProUGUI contentText = null;
        [SerializeField] private string contentTextKey = "";
        [SerializeField] private TextMeshProUGUI confirmButtonText = null;
        [SerializeField] private string confirmButtonTextKey = "";

        /// <summary>
        /// Each text is filled from its own serialized key; a text with no key keeps its prefab
        /// content.
        /// </summary>
        public void ChangeLanguage()
        {
            SetLocalizedText(titleText, titleTextKey);
            SetLocalizedText(contentText, contentTextKey);
            SetLocalizedText(confirmButtonText, confirmButtonTextKey);
        }

        private static void SetLocalizedText(TextMeshProUGUI textUI, string key)
        {
            // An empty key, no text object or no language manager leaves the text unchanged.
            if (textUI == null || string.IsNullOrEmpty(key) || LanguageManager.Instance == null)
            {
                return;
            }

            string text = LanguageManager.Instance.GetTextValue(key);
            // An empty translation keeps the current text rather than blanking it.
            if (!string.IsNullOrEmpty(text))
            {
                textUI.text = text;
            }
        }
    }
}
