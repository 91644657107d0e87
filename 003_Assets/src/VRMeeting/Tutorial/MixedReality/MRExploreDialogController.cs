using System;
using UnityEngine;
using TMPro;
using VRMeeting.UI;

namespace VRMeeting.Tutorial.MixedReality
{
    /// <summary>
    /// One-button dialog of the mixed reality tutorials. Texts are localization keys.
    /// </summary>
    public class MRExploreDialogController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private TextMeshProUGUI buttonText;

        private string titleKey;
        private string contentKey;
        private string buttonKey;
        private bool alwaysMoveInFrontOfPlayer;

        public Action ButtonClickedCallback { get; set; }

        public string TitleKey
        {
            get { return titleKey; }
            set { titleKey = value; SetLocalizedText(titleText, value); }
        }

        public string ContentKey
        {
            get { return contentKey; }
            set { contentKey = value; SetLocalizedText(contentText, value); }
        }

        public string ButtonKey
        {
            get { return buttonKey; }
            set { buttonKey = value; SetLocalizedText(buttonText, value); }
        }

        public void SetAlwaysMoveInFrontOfPlayer(bool follow)
        {
            alwaysMoveInFrontOfPlayer = follow;
        }

        private void Update()
        {
            if (alwaysMoveInFrontOfPlayer)
            {
                // Called every frame while following is on; turning it off leaves the dialog
                // wherever it last moved.
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1.0f);
            }
        }

        // Called by the dialog's button.
        public void OnButtonClicked()
        {
            if (ButtonClickedCallback != null)
            {
                ButtonClickedCallback();
            }
        }

        /// <summary>
        /// Shows the translation of the key, or the key itself when none comes back, so a missing
        /// entry appears as the raw key. A null or empty key skips the lookup. With no label
        /// assigned nothing changes, though the property still keeps the key.
        /// </summary>
        private static void SetLocalizedText(TextMeshProUGUI text, string localizationKey)
        {
            if (text == null)
            {
                return;
            }

            string value = string.IsNullOrEmpty(localizationKey) ? null : SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
            text.text = string.IsNullOrEmpty(value) ? localizationKey : value;
        }
    }
}
