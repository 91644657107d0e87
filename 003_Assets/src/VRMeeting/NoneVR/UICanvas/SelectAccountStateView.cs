/*
 * Shows an account-choice screen with a localized detail line and two button hints. Its title is
 * either a public name or, when none is set, a localized welcome message. The name is kept in a
 * field, so both SetPublicName and OnLanguageChange rebuild the title from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SelectAccountStateView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private GameObject uiRoot = default;
        [SerializeField] private TextMeshProUGUI title = default;
        [SerializeField] private TextMeshProUGUI detail = default;
        [SerializeField] private TextMeshProUGUI btnHintCurrentAccountLogin = default;
        [SerializeField] private TextMeshProUGUI btnHintDifferentAccountLogin = default;

        /// <summary>
        /// Starts empty, so the title shows the welcome message until SetPublicName supplies a
        /// name.
        /// </summary>
        private string publicName = "";

        public void OnLanguageChange()
        {
            UpdateTitle();
            if (detail != null)
            {
                detail.text = LanguageManager.Instance.GetTextValue("STRING_SELECTACCOUNTSTATE_DETAIL_MESSAGE");
            }
            if (btnHintCurrentAccountLogin != null)
            {
                btnHintCurrentAccountLogin.text = LanguageManager.Instance.GetTextValue("STRING_BTNHINT_CURRENT_ACCOUNT_LOGIN");
            }
            if (btnHintDifferentAccountLogin != null)
            {
                btnHintDifferentAccountLogin.text = LanguageManager.Instance.GetTextValue("STRING_BTNHINT_DIFFERENT_ACCOUNT_LOGIN");
            }
        }

        public void EnableUIRoot(bool enable)
        {
            uiRoot.SetActive(enable);
        }

        public void SetPublicName(string value)
        {
            Debug.Log("[SelectAccountStateView::SetPublicName] name:" + value);
            publicName = value;
            UpdateTitle();
        }

        /// <summary>
        /// A null or empty name picks the localized welcome string, and any other value is shown
        /// verbatim. A missing title component makes this a no-op.
        /// </summary>
        void UpdateTitle()
        {
            if (title != null)
            {
                if (string.IsNullOrEmpty(publicName) || publicName == "")
                {
                    title.text = LanguageManager.Instance.GetTextValue("STRING_SELECTACCOUNTSTATE_WELCOME_MESSAGE");
                    return;
                }
                title.text = publicName;
            }
        }
    }
}
