using System;
using UnityEngine;
using TMPro;
using VRMeeting.UI;

namespace VRMeeting.Tutorial.MixedReality
{
    /// <summary>
    /// Instruction dialog placed beside a mixed reality sample. Texts are localization keys.
    /// </summary>
    public class MRDialogController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private TextMeshProUGUI confirmButtonText;

        private string titleKey;
        private string contentKey;
        private string confirmButtonKey;
        private bool alwaysMoveInFrontOfPlayer;

        public Action ConfirmButtonClickedCallback { get; set; }

        public string TitleKey
        {
            get { return titleKey; }
            // Text is set only in these setters, so it keeps the language in effect when the key
            // was set.
            set { titleKey = value; SetLocalizedText(titleText, value); }
        }

        public string ContentKey
        {
            get { return contentKey; }
            set { contentKey = value; SetLocalizedText(contentText, value); }
        }

        public string ConfirmButtonKey
        {
            get { return confirmButtonKey; }
            set { confirmButtonKey = value; SetLocalizedText(confirmButtonText, value); }
        }

        public void SetAlwaysMoveInFrontOfPlayer(bool follow)
        {
            alwaysMoveInFrontOfPlayer = follow;
        }

        private void Update()
        {
            if (alwaysMoveInFrontOfPlayer)
            {
                // Runs every frame while following. Turning it off leaves the dialog where it last
                // was.
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1.0f);
            }
        }

        // Called by the dialog's button.
        public void OnConfirmButtonClicked()
        {
            // With no callback set, a click does nothing.
            if (ConfirmButtonClickedCallback != null)
            {
                ConfirmButtonClickedCallback();
            }
        }

        private static void SetLocalizedText(TextMeshProUGUI text, string localizationKey)
        {
            if (text == null)
            {
                return;
            }

            // An empty key skips the lookup, and a missing translation shows the key itself. A
            // null key leaves the text null.
            string value = string.IsNullOrEmpty(localizationKey) ? null : SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
            text.text = string.IsNullOrEmpty(value) ? localizationKey : value;
        }
    }
}
