/*
 * Fills the account selection menu's labels from the localization manager and shows either the
 * stored user name or a localized welcome message in the name label. Each label is null-checked,
 * so a label left unassigned is skipped. Both SetUserName and OnLanguageChange redraw the name
 * label, so it follows whichever changed last.
 */
using CommonComponent;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class SelectAccountMenuView : MenuView
    {
        /// <summary>
        /// Inside this class this field hides the inherited Object.name, so this.name means the
        /// text label, not the GameObject's name.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI name;

        [SerializeField]
        private TextMeshProUGUI detail;

        [SerializeField]
        private TextMeshProUGUI btnHintCurrentAccountLogin;

        [SerializeField]
        private TextMeshProUGUI btnHintDifferentAccountLogin;

        [SerializeField]
        private Sprite normalBackground;

        [SerializeField]
        private Sprite highlightBackground;

        /// <summary>
        /// This starts empty, so the welcome message shows until SetUserName supplies a name.
        /// </summary>
        private string userName = string.Empty;

        /// <summary>
        /// The name label is redrawn here too, so the welcome message switches language along with
        /// the other labels.
        /// </summary>
        public void OnLanguageChange()
        {
            UpdateNameTitle();

            if (this.detail != null)
            {
                this.detail.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SELECTACCOUNTSTATE_DETAIL_MESSAGE");
            }
            if (this.btnHintCurrentAccountLogin != null)
            {
                this.btnHintCurrentAccountLogin.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BTNHINT_CURRENT_ACCOUNT_LOGIN");
            }
            if (this.btnHintDifferentAccountLogin != null)
            {
                this.btnHintDifferentAccountLogin.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BTNHINT_DIFFERENT_ACCOUNT_LOGIN");
            }
        }

        public void SetUserName(string userName)
        {
            this.userName = userName;
            UpdateNameTitle();
        }

        private void UpdateNameTitle()
        {
            if (this.name != null)
            {
                // A null or empty user name falls back to the welcome message, and any other name
                // is shown as given.
                if (string.IsNullOrEmpty(this.userName) || this.userName == "")
                {
                    this.name.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SELECTACCOUNTSTATE_WELCOME_MESSAGE");
                }
                else
                {
                    name.text = this.userName;
                }
            }
        }


    }
}
