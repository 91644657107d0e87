using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the common confirm message dialog: title, message, the two buttons and the check box.
    /// </summary>
    public class CommonConfirmMessageMenuView : MenuView
    {
        private const string DefaultConfirmKey = "STRING_MessageMenu_Btn_OK";
        private const string DefaultCancelKey = "STRING_MessageMenu_Btn_Cancel";
        private const string DontShowAgainKey = "STRING_MessageMenu_CheckBox_DontShowAgain";
        private const string ApplySettingKey = "STRING_MessageMenu_CheckBox_ApplySetting";

        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI messageText;
        [SerializeField]
        private TextMeshProUGUI confirmButtonText;
        [SerializeField]
        private TextMeshProUGUI cancelButtonText;
        [SerializeField]
        private TextMeshProUGUI checkBoxText;

        [SerializeField]
        private GameObject btnGroup;
        [SerializeField]
        private GameObject loadingIcon;
        [SerializeField]
        private GameObject checkedBoxObj;
        [SerializeField]
        private GameObject uncheckedBoxObj;

        /// <summary>
        /// Keys are stored rather than text so ChangeLanguage can localize everything again.
        /// </summary>
        private string titleKey = string.Empty;
        private string messageKey = string.Empty;
        private string messagePrefixKey = string.Empty;
        private string[] messageArgs;
        private string confirmButtonTextKey = DefaultConfirmKey;
        private string cancelButtonTextKey = DefaultCancelKey;
        private string checkBoxTextKey = DontShowAgainKey;

        public void SetTitle(string localizationKey)
        {
            titleKey = localizationKey ?? string.Empty;
            SetText(titleText, Localize(titleKey));
        }

        public void SetMessage(string localizationKey, string prefix = "")
        {
            messageKey = localizationKey ?? string.Empty;
            messagePrefixKey = prefix ?? string.Empty;
            // Clears args from an earlier call so they are not formatted into the new message.
            messageArgs = null;
            SetText(messageText, Localize(messageKey));
        }

        public void SetMessage(string localizationKey, string[] args)
        {
            messageKey = localizationKey ?? string.Empty;
            // The args overload drops any prefix set by the other overload.
            messagePrefixKey = string.Empty;
            messageArgs = args;
            SetText(messageText, FormatMessage());
        }

        public void SetConfirmButtonText(string localizationKey)
        {
            // A null or empty key falls back to the default OK text.
            confirmButtonTextKey = string.IsNullOrEmpty(localizationKey) ? DefaultConfirmKey : localizationKey;
            SetText(confirmButtonText, Localize(confirmButtonTextKey));
        }

        public void SetCancelButtonText(string localizationKey)
        {
            // A null or empty key falls back to the default Cancel text.
            cancelButtonTextKey = string.IsNullOrEmpty(localizationKey) ? DefaultCancelKey : localizationKey;
            SetText(cancelButtonText, Localize(cancelButtonTextKey));
        }

        public void SetCheckBoxTextDontShowAgain()
        {
            checkBoxTextKey = DontShowAgainKey;
            SetText(checkBoxText, Localize(checkBoxTextKey));
        }

        public void SetCheckBoxTextApplySetting()
        {
            checkBoxTextKey = ApplySettingKey;
            SetText(checkBoxText, Localize(checkBoxTextKey));
        }

        public void SetCheckBox(bool isChecked)
        {
            if (checkedBoxObj != null)
            {
                checkedBoxObj.SetActive(isChecked);
            }
            if (uncheckedBoxObj != null)
            {
                uncheckedBoxObj.SetActive(!isChecked);
            }
        }

        public void SetBtnGroupActive(bool isActive)
        {
            if (btnGroup != null)
            {
                btnGroup.SetActive(isActive);
            }
        }

        public void SetLoadingIconActive(bool isActive)
        {
            if (loadingIcon != null)
            {
                loadingIcon.SetActive(isActive);
            }
        }

        public void ChangeLanguage()
        {
            SetText(titleText, Localize(titleKey));
            SetText(messageText, FormatMessage());
            SetText(confirmButtonText, Localize(confirmButtonTextKey));
            SetText(cancelButtonText, Localize(cancelButtonTextKey));
            SetText(checkBoxText, Localize(checkBoxTextKey));
        }

        public string GetTitle()
        {
            return Localize(titleKey);
        }

        /// <summary>
        /// The message for the 2D (desktop) dialog: the prefix text, if one was given, comes first.
        /// </summary>
        public string GetMessage()
        {
            string message = FormatMessage();
            if (!string.IsNullOrEmpty(messagePrefixKey))
            {
                // The prefix appears only in this 2D text; messageText in the VR view never shows
                // it.
                message = Localize(messagePrefixKey) + message;
            }
            return message;
        }

        public string GetMessageKey()
        {
            return messageKey;
        }

        public string GetConfirmButtonTextKey()
        {
            return confirmButtonTextKey;
        }

        public string GetCancelButtonTextKey()
        {
            return cancelButtonTextKey;
        }

        private string FormatMessage()
        {
            string message = Localize(messageKey);
            // Formats only when args exist and the text has "{0}". Example: "Join {0}?" with ["A"]
            // gives "Join A?". A text using {1} with one arg makes string.Format throw
            // FormatException.
            if (messageArgs != null && messageArgs.Length > 0 && message.Contains("{0}"))
            {
                message = string.Format(message, messageArgs);
            }
            return message;
        }

        private static string Localize(string key)
        {
            // An empty key gives empty text rather than a lookup.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            if (LanguageManager.Instance == null)
            {
                // Without a LanguageManager the key itself is shown.
                return key;
            }
            return LanguageManager.Instance.GetTextValue(key);
        }

        private static void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.text = value;
            }
        }
    }
}
