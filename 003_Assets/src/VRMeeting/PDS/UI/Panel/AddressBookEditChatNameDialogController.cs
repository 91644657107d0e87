/*
 * Controls a dialog for entering a chat group name. Callers set the title, message, button and
 * error texts by localization key and register confirm and cancel callbacks. Every change to the
 * input, whether set directly or typed on the in-room keyboard, runs through CheckGroupName, which
 * shows or hides the error line and enables or disables Confirm. Confirm and Cancel each pass
 * their callback to Close, and the confirm callback receives the current input text. While
 * enabled, the controller listens for settings changes and re-localizes the view when the language
 * setting changes.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using TMPKeyboardKit;
using VRMeeting.Events.PDS;



namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookEditChatNameDialogController : MenuController
    {
        private AddressBookEditChatNameDialogView addressBookEditChatNameDialogView;
        private Action<string> confirmButtonClickCallback;
        private Action cancelButtonClickCallback;

        protected override void SetMenuView(MenuView view)
        {
            // The view is cast with as, so a view of another type leaves the field null.
            addressBookEditChatNameDialogView = view as AddressBookEditChatNameDialogView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            // ChangeLanguage runs on every enable, so a language switch made while the dialog was
            // hidden is still picked up. The listener added here is removed again in OnDisable.
            addressBookEditChatNameDialogView.ChangeLanguage();

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Other settings changes are ignored; only the language item triggers a relabel.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                addressBookEditChatNameDialogView.ChangeLanguage();
            }
        }

        public void SetTitle(string titleLKey)
        {
            addressBookEditChatNameDialogView.SetTitle(titleLKey);
        }

        public void SetMessage(string messageKey)
        {
            addressBookEditChatNameDialogView.SetMessage(messageKey);
        }

        public void SetConfirmButtonText(string buttonTextKey)
        {
            addressBookEditChatNameDialogView.SetConfirmButtonText(buttonTextKey);
        }

        public void SetCancelButtonText(string buttonTextKey)
        {
            addressBookEditChatNameDialogView.SetCancelButtonText(buttonTextKey);
        }

        public void SetInputFiledText(string content)
        {
            // Validates right after setting the text, so the error line and the Confirm state
            // match a prefilled name.
            addressBookEditChatNameDialogView.SetInputFieldText(content);
            CheckGroupName(content);
        }

        public void SetInputEmptyErrorText(string errorKey)
        {
            addressBookEditChatNameDialogView.SetInputEmptyErrorText(errorKey);
        }

        public void SetInputInvalidErrorText(string errorKey)
        {
            addressBookEditChatNameDialogView.SetInputInvalidErrorText(errorKey);
        }

        public void SetChatGroupNameMaxLength(int length)
        {
            addressBookEditChatNameDialogView.SetChatGroupNameMaxLength(length);
        }

        public void EnableConfirmButton(bool enable)
        {
            addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(enable);
        }

        public void EnableCancelButton(bool enable)
        {
            addressBookEditChatNameDialogView.EnableCancelButton(enable);
        }

        public void SetConfirmButtonClickedCallback(Action<string> callback)
        {
            this.confirmButtonClickCallback = callback;
        }

        public void SetCancelButtonClickedCallback(Action callback)
        {
            this.cancelButtonClickCallback = callback;
        }


        public void OnConfirmClick()
        {
            // The input is read inside the callback handed to Close, not beforehand, so the
            // callback gets the field's content at the moment Close runs it.
            Close(() =>
            {
                confirmButtonClickCallback?.Invoke(addressBookEditChatNameDialogView.GetInputFieldContent());
            });
        }

        public void OnCancelClick()
        {
            Close(() =>
            {
                cancelButtonClickCallback?.Invoke();
            });

        }

        /// <summary>
        /// Clears the field without running CheckGroupName, so no empty-name error appears; Confirm
        /// is disabled directly instead.
        /// </summary>
        public void OnInputFieldCloseButtonClick()
        {
            addressBookEditChatNameDialogView.SetInputFieldText("");
            addressBookEditChatNameDialogView.SetInputFieldPlaceHolderText("");
            addressBookEditChatNameDialogView.HideInputErrorText();
            addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);

        }

        public void OnInputFieldClick()
        {
            // Does nothing when the view has no keyboard spawner. After the in-room keyboard is
            // opened, it is seeded with the current field text and key presses are routed to
            // OnKeyPress, but only when IsCurrentKeyboardUsed reports true.
            if (addressBookEditChatNameDialogView.getKeyboardSpawner() != null)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                addressBookEditChatNameDialogView.getKeyboardSpawner().CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);

                if (addressBookEditChatNameDialogView.getKeyboardSpawner().IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(addressBookEditChatNameDialogView.GetInputFieldContent());
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
        }

        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Every key press triggers a ClickEvent. Only OUTPUT and ENTER copy the keyboard text
            // into the field, and each of those is validated.
            EventBus.TriggerEvent(new ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                addressBookEditChatNameDialogView.SetInputFieldText(text);
                CheckGroupName(text);
            }
        }

        /// <summary>
        /// The length check runs first, so an empty string fails there and shows the invalid error.
        /// The empty error is reached for a lone newline: its length of 1 passes a maximum of 20,
        /// but it is then rejected as empty. While the view's maximum is still 0, every name fails.
        /// </summary>
        private void CheckGroupName(string content)
        {
            if (!CheckGroupNameValid(content))
            {
                addressBookEditChatNameDialogView.ShowInputInvalidErrorText();
                addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);
                return;
            }

            if (!CheckGroupNameNotEmpty(content))
            {
                addressBookEditChatNameDialogView.ShowInputEmptyErrorText();
                addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);
                return;
            }

            addressBookEditChatNameDialogView.HideInputErrorText();
            addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(true);
        }

        private bool CheckGroupNameValid(string value)
        {
            // Accepts lengths from 1 up to the view's maximum, inclusive. A maximum of 20 accepts
            // 20 characters and rejects 21.
            if (value.Length > 0 && value.Length <= addressBookEditChatNameDialogView.GetChatGroupNameMaxLength())
            {
                return true;
            }

            return false;
        }

        private bool CheckGroupNameNotEmpty(string value)
        {
            if (!string.IsNullOrEmpty(value) && value != "\n")
            {
                return true;
            }

            return false;
        }

    }
}
