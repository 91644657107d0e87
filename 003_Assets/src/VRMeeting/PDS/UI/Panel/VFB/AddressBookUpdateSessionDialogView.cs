using TMPro;
using UnityEngine;
using SmartLocalization;
using VRMeeting.Menu;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// Stores the keys as well as the text, so ChangeLanguage can resolve all five labels again in
    /// the current language.
    /// </summary>
    public class AddressBookUpdateSessionDialogView : MenuView
    {
        [SerializeField]
        TextMeshProUGUI titleText = null;
        [SerializeField]
        TextMeshProUGUI messageText = null;
        [SerializeField]
        TextMeshProUGUI toggleText = null;
        [SerializeField]
        TextMeshProUGUI confirmButtonText = null;
        [SerializeField]
        TextMeshProUGUI cancelButtonText = null;
        [SerializeField]
        SwitchButtonCtrl toggle = null;

        string titleTextKey = "";
        string messageTextKey = "";
        string toggleTextKey = "";
        string confirmButtonTextKey = "";
        string cancelButtonTextKey = "";

        public void ChangeLanguage()
        {
            SetText(titleText, GetTextValue(titleTextKey));
            SetText(messageText, GetTextValue(messageTextKey));
            SetText(toggleText, GetTextValue(toggleTextKey));
            SetText(confirmButtonText, GetTextValue(confirmButtonTextKey));
            SetText(cancelButtonText, GetTextValue(cancelButtonTextKey));
        }

        string GetTextValue(string key)
        {
            // A null or empty key gives empty text without a lookup, so a label that was never set
            // shows blank.
            return string.IsNullOrEmpty(key) ? "" : LanguageManager.Instance.GetTextValue(key);
        }

        void SetText(TextMeshProUGUI theText, string value)
        {
            // Unassigned serialized labels are skipped rather than failing.
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        public void SetTitle(string titleKey)
        {
            // The key is stored before display so a later language change shows the same label.
            titleTextKey = titleKey;
            SetText(titleText, GetTextValue(titleTextKey));
        }

        public void SetMessage(string messageKey)
        {
            messageTextKey = messageKey;
            SetText(messageText, GetTextValue(messageTextKey));
        }

        public void SetToggle(string toggleKey)
        {
            toggleTextKey = toggleKey;
            SetText(toggleText, GetTextValue(toggleTextKey));
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            confirmButtonTextKey = buttonTextKey;
            SetText(confirmButtonText, GetTextValue(confirmButtonTextKey));
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            cancelButtonTextKey = buttonTextKey;
            SetText(cancelButtonText, GetTextValue(cancelButtonTextKey));
        }

        public bool GetToggleValue()
        {
            // With no toggle assigned, confirm always reports false.
            if (toggle == null)
            {
                return false;
            }
            return toggle.IsSwitchToEnable;
        }
    }
}
