/*
 * Fills four TextMeshPro labels of a dialog by resolving localization keys through
 * LanguageManager, and reports the state of a switch control. Each setter stores its key before
 * resolving it, so ChangeLanguage can resolve all four keys again after a language switch. Labels
 * that are not assigned in the inspector are skipped.
 */
using TMPro;
using UnityEngine;
using SmartLocalization;
using VRMeeting.Menu;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookChatPrivateTalkDialogView : MenuView
    {
        [SerializeField]
        TextMeshProUGUI titleText = null;
        [SerializeField]
        TextMeshProUGUI messageText = null;
        [SerializeField]
        TextMeshProUGUI confirmButtonText = null;
        [SerializeField]
        TextMeshProUGUI cancelButtonText = null;
        [SerializeField]
        SwitchButtonCtrl doNotAskMeToggle = null;

        /// <summary>
        /// Each key starts empty and is replaced only by its own setter; ChangeLanguage resolves
        /// whatever is stored here.
        /// </summary>
        string titleTextKey = "";
        string messageTextKey = "";
        string confirmButtonTextKey = "";
        string cancelButtonTextKey = "";

        public void ChangeLanguage()
        {
            // Resolves the stored title key again without the user name, so the text that SetTitle
            // formatted is replaced by the raw localized text.
            SetText(titleText, LanguageManager.Instance.GetTextValue(titleTextKey));
            SetText(messageText, LanguageManager.Instance.GetTextValue(messageTextKey));
            SetText(confirmButtonText, LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            SetText(cancelButtonText, LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
        }

        void SetText(TextMeshProUGUI theText, string value)
        {
            // Unassigned serialized labels are left alone instead of throwing.
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        public void SetTitle(string titleKey, string userName)
        {
            titleTextKey = titleKey;
            string title = LanguageManager.Instance.GetTextValue(titleTextKey);
            // The key is ...\n {0} normally, need to be replaced.
            string fullText = userName == null ? (title) : (string.Format(title, userName));
            // With userName "Ann" and a localized title "Chat with\n {0}", the label shows "Chat
            // with\n Ann"; string.Format throws FormatException if the text holds a placeholder
            // above {0}.
            SetText(titleText, fullText);
        }

        public void SetMessage(string messageKey)
        {
            messageTextKey = messageKey;
            SetText(messageText, LanguageManager.Instance.GetTextValue(messageTextKey));
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            confirmButtonTextKey = buttonTextKey;
            SetText(confirmButtonText, LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            cancelButtonTextKey = buttonTextKey;
            SetText(cancelButtonText, LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
        }

        public bool GetToggleValue()
        {
            // A missing switch reads as off, so the confirm callback then receives false.
            if(doNotAskMeToggle == null)
            {
                return false;
            }

            return doNotAskMeToggle.IsSwitchToEnable;
        }
    }
}
