using UnityEngine;
using TMPro;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The frame of the web view dialog: its title and the localized close button text.
    /// </summary>
    public class VRMeetingWebViewDialogView : MonoBehaviour
    {
        [SerializeField]
        private string closeBtnTextLocalizationKey = "STRING_MessageMenu_Btn_Close";

        [SerializeField]
        private TMP_Text titleText = null;

        [SerializeField]
        private TMP_Text closeBtnText = null;

        public void ChangeLanguage()
        {
            if (closeBtnText != null)
            {
                // This reads LanguageManager.Instance directly, so it must run only once the
                // language manager exists.
                closeBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(closeBtnTextLocalizationKey);
            }
        }

        public void SetTitleText(string text)
        {
            // The title is shown as given, not looked up as a key, and ChangeLanguage does not
            // touch it.
            if (titleText != null)
            {
                titleText.text = text;
            }
        }
    }
}
