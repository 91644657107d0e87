using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the speech to text menu: the recognizing status and the chosen language.
    /// </summary>
    public class SpeechToTextView : MenuView
    {
        [SerializeField] private TextMeshProUGUI statusText = null;
        [SerializeField] private TextMeshProUGUI languageText = null;

        private string statusString = string.Empty;
        private string languageString = string.Empty;

        public string StatusString
        {
            get { return statusString; }
            // A null value is stored as empty. The stored string keeps the value even when no
            // label is bound.
            set
            {
                statusString = value ?? string.Empty;
                if (statusText != null)
                {
                    statusText.text = statusString;
                }
            }
        }

        public string LanguageString
        {
            get { return languageString; }
            // Same rule as StatusString: null becomes empty, and the label is written only when it
            // is bound.
            set
            {
                languageString = value ?? string.Empty;
                if (languageText != null)
                {
                    languageText.text = languageString;
                }
            }
        }
    }
}
