/*
 * Holds the widgets of the edit-chat-name dialog and writes text into them. Each text setter
 * stores its localization key before resolving it, so ChangeLanguage can re-resolve all of them
 * later. SetInputFieldText keeps a count/maximum length label in step with the field. The confirm
 * and cursor toggles skip calls that would not change their state, and the text setters skip
 * unassigned labels.
 */
using UnityEngine;
using TMPro;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookEditChatNameDialogView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private TextMeshProUGUI confirmButtonText;

        [SerializeField]
        private TextMeshProUGUI cancelButtonText;

        [SerializeField]
        private TextMeshProUGUI inputErrorText;

        [SerializeField]
        private TMP_InputField inputFieldText;

        [SerializeField]
        private TextMeshProUGUI inputFieldPlaceHolderText;

        [SerializeField]
        private TextMeshProUGUI inputLengthText;

        [SerializeField]
        private GameObject inputFieldCloseButton;

        [SerializeField]
        private InteractButton confirmButton;

        [SerializeField]
        private GameObject cancelButton;

        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner;

        [SerializeField]
        private GameObject inputEditBoxCursor;

        /// <summary>
        /// Keys start empty and are filled by the Set* methods; ChangeLanguage resolves whichever
        /// keys are stored at that moment.
        /// </summary>
        private string titleTextKey = "";
        private string messageTextKey = "";
        private string confirmButtonTextKey = "";
        private string cancelButtonTextKey = "";
        private string inputEmptyErrorTextKey = "";
        private string inputInvalidErrorTextKey = "";

        /// <summary>
        /// Read by the controller's length check and by the count/maximum label. It stays 0 until
        /// SetChatGroupNameMaxLength is called.
        /// </summary>
        private int maxChatGroupNameLength = 0;

        public void ChangeLanguage()
        {
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue(titleTextKey));
            SetText(messageText, SmartLocalization.LanguageManager.Instance.GetTextValue(messageTextKey));
            SetText(confirmButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            SetText(cancelButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
            // An empty error label stays empty, so a language switch does not reveal a hidden
            // error. A non-empty label is re-resolved from the invalid-name key.
            SetText(inputErrorText, string.IsNullOrEmpty(inputErrorText.text) ? "" : SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void SetTitle(string titleKey)
        {
            titleTextKey = titleKey;
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue(titleTextKey));
        }

        public void SetMessage(string messageKey)
        {
            messageTextKey = messageKey;
            SetText(messageText, SmartLocalization.LanguageManager.Instance.GetTextValue(messageTextKey));
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            confirmButtonTextKey = buttonTextKey;
            SetText(confirmButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            cancelButtonTextKey = buttonTextKey;
            SetText(cancelButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
        }

        /// <summary>
        /// The counter is updated even when the field is unassigned, and value must not be null
        /// because its Length is read. For example, "Team" with a maximum of 20 shows 4/20.
        /// </summary>
        public void SetInputFieldText(string value)
        {
            if (inputFieldText != null)
            {
                inputFieldText.text = value;
            }

            SetInputLengthText(value.Length);

        }

        /// <summary>
        /// Stores the key and shows the message at once. ShowInputInvalidErrorText later shows it
        /// again from the stored key, and the empty-error pair below works the same way.
        /// </summary>
        public void SetInputInvalidErrorText(string errorKey)
        {
            inputInvalidErrorTextKey = errorKey;
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void ShowInputInvalidErrorText()
        {
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputInvalidErrorTextKey));
        }

        public void SetInputEmptyErrorText(string errorKey)
        {
            inputEmptyErrorTextKey = errorKey;
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputEmptyErrorTextKey));
        }

        public void ShowInputEmptyErrorText()
        {
            SetText(inputErrorText, SmartLocalization.LanguageManager.Instance.GetTextValue(inputEmptyErrorTextKey));
        }

        /// <summary>
        /// Hiding means setting the text to empty, which is what ChangeLanguage checks to decide
        /// whether an error is showing.
        /// </summary>
        public void HideInputErrorText()
        {
            SetText(inputErrorText, "");
        }

        public void SetInputFieldPlaceHolderText(string placeHolder)
        {
            SetText(inputFieldPlaceHolderText, placeHolder);
        }

        public void SetInputLengthText(int length)
        {
            SetText(inputLengthText, string.Format("{0}/{1}", length, maxChatGroupNameLength));
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        /// <summary>
        /// 设置Confirm按钮是否可点击
        /// </summary>
        public void EnableConfirmButtonInteractable(bool enable)
        {
            // Acts only on a change of state. When enabling, it also calls SetBtnToNormal.
            if (confirmButton != null && confirmButton.IsEnable != enable)
            {
                confirmButton.SetBtnEnable(enable);
                if (enable)
                {
                    confirmButton.SetBtnToNormal();
                }
            }
        }

        /// <summary>
        /// Unlike Confirm, Cancel is shown or hidden rather than made non-interactive.
        /// </summary>
        public void EnableCancelButton(bool enable)
        {
            if (cancelButton != null)
            {
                cancelButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Reads the field directly; GetInputEditBoxContent below returns an empty string when the
        /// field is unassigned.
        /// </summary>
        public string GetInputFieldContent()
        {
            return inputFieldText.text;
        }

        /// <summary>
        /// Does not refresh the counter; the new maximum appears at the next SetInputFieldText.
        /// </summary>
        public void SetChatGroupNameMaxLength(int length)
        {
            maxChatGroupNameLength = length;
        }

        public int GetChatGroupNameMaxLength()
        {
            return maxChatGroupNameLength;
        }

        public BaseKeyBoardSpawner getKeyboardSpawner()
        {
            return keyboardSpawner;
        }

        public TMP_InputField InputEditBoxInputField
        {
            get { return inputFieldText; }
        }

        /// <summary>
        /// Null is replaced with an empty string before SetInputFieldText reads its Length.
        /// </summary>
        public void SetInputEditBoxText(string value)
        {
            SetInputFieldText(value ?? "");
        }

        public string GetInputEditBoxContent()
        {
            return inputFieldText != null ? inputFieldText.text : "";
        }

        /// <summary>
        /// Used by the enable and disable helpers below; skips an unassigned cursor and calls that
        /// would not change its state.
        /// </summary>
        public void SetInputEditBoxCursorActive(bool active)
        {
            if (inputEditBoxCursor != null && inputEditBoxCursor.activeSelf != active)
            {
                inputEditBoxCursor.SetActive(active);
            }
        }

        public void EnableInputEditBoxCursor()
        {
            SetInputEditBoxCursorActive(true);
        }

        public void DisableInputEditBoxCursor()
        {
            SetInputEditBoxCursorActive(false);
        }
    }

}
