/*
 * Controls the edit-chat-name dialog. It forwards titles, messages, error texts and the length
 * limit to its view, keeps the text being edited in editingMessage, and validates each change so
 * error texts and the confirm button follow the current name. Text arrives through
 * SetInputEditBoxText, the in-room keyboard spawned for the input field, or the keyboard opened
 * for the edit box, which uses viewer callbacks in non-VR mode. Confirm and cancel close the menu
 * and then, in Close's callback, run the callbacks stored by the dialog manager.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookEditChatNameDialogController : MenuController
    {
        /// <summary>
        /// Assigned by SetMenuView through an as cast, so it is null if a view of another type is
        /// handed over; most methods here dereference it.
        /// </summary>
        private AddressBookEditChatNameDialogView addressBookEditChatNameDialogView;
        private Action<string> confirmButtonClickCallback;
        private Action cancelButtonClickCallback;
        /// <summary>
        /// Working copy of the name. SetInputEditBoxText seeds it and the keyboard callbacks update
        /// it; it is written back into the edit box and the keyboard whenever OpenKeyboard runs.
        /// </summary>
        private string editingMessage = "";

        protected override void SetMenuView(MenuView view)
        {
            this.addressBookEditChatNameDialogView = view as AddressBookEditChatNameDialogView;
        }

        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// Re-applies localized texts on each enable and subscribes to settings changes. OnDisable
        /// removes the same handler, so enable/disable cycles do not stack subscriptions.
        /// </summary>
        private void OnEnable()
        {
            addressBookEditChatNameDialogView.ChangeLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            // if current vrsystem is non-VR mode, disable input edit box cursor. 
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
            {
                addressBookEditChatNameDialogView.SetInputEditBoxCursorActive(false);
            }
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a language change re-applies texts; other settings items are ignored.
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

        /// <summary>
        /// Fills the input field, which is separate from the edit box, and validates the text the
        /// same way.
        /// </summary>
        public void SetInputFiledText(string content)
        {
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

        /// <summary>
        /// Reads the edit box content inside the callback given to Close, then hands it to the
        /// callback stored by SetConfirmButtonClickedCallback.
        /// </summary>
        public void OnConfirmClick()
        {
            Close(() =>
            {
                if (confirmButtonClickCallback != null)
                {
                    confirmButtonClickCallback(addressBookEditChatNameDialogView.GetInputEditBoxContent());
                }
            });
        }

        public void OnCancelClick()
        {
            Close(() =>
            {
                if (cancelButtonClickCallback != null)
                {
                    cancelButtonClickCallback();
                }
            });
        }

        public void OnInputFieldCloseButtonClick()
        {
            addressBookEditChatNameDialogView.SetInputFieldText("");
            addressBookEditChatNameDialogView.SetInputFieldPlaceHolderText("");
            addressBookEditChatNameDialogView.HideInputErrorText();
            addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);
        }

        /// <summary>
        /// Acts only when the view has a keyboard spawner. The keyboard is seeded with the field's
        /// text and wired to OnKeyPress only if the spawner reports its current keyboard as used.
        /// </summary>
        public void OnInputFieldClick()
        {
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

        /// <summary>
        /// Every key fires a ClickEvent. Only OUTPUT and ENTER keys copy the keyboard text into the
        /// input field and re-validate it.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                addressBookEditChatNameDialogView.SetInputFieldText(text);
                CheckGroupName(text);
            }
        }

        /// <summary>
        /// A whitespace-only name shows the empty error and disables confirm. Otherwise, a length
        /// at or above the maximum shows the invalid error and leaves confirm as it was. Otherwise
        /// errors are hidden and confirm is enabled for any non-empty text. With a maximum of 20, "
        /// " hits the first case, a 20-character name the second, and "" the third with confirm
        /// disabled.
        /// </summary>
        private void CheckGroupName(string content)
        {
            if (!CheckGroupNameNotContainOnlySpaces(content))
            {
                addressBookEditChatNameDialogView.ShowInputEmptyErrorText();
                addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);
            }
            else if (CheckGroupNameLimitExceeded(content))
            {
                addressBookEditChatNameDialogView.ShowInputInvalidErrorText();
            }
            else
            {
                addressBookEditChatNameDialogView.HideInputErrorText();
                addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(content.Length != 0 ? true : false);
            }
        }

        /// <summary>
        /// Returns true for the empty string and for any string with at least one non-whitespace
        /// character; false only when every character is whitespace.
        /// </summary>
        private bool CheckGroupNameNotContainOnlySpaces(string value)
        {
            if (value.Length == 0)
            {
                return true;
            }

            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i]))
                {
                    return true;
                }
            }
            return false;
        }


        private bool CheckGroupNameLimitExceeded(string value)
        {
            if (value.Length >= addressBookEditChatNameDialogView.GetChatGroupNameMaxLength())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the view and editingMessage in step so a keyboard opened later starts from this
        /// text, then validates it.
        /// </summary>
        public void SetInputEditBoxText(string content)
        {
            addressBookEditChatNameDialogView.SetInputEditBoxText(content);
            editingMessage = content;
            CheckGroupName(content);
        }

        /// <summary>
        /// Clearing editingMessage too means the next OpenKeyboard starts from an empty string.
        /// </summary>
        public void OnInputEditBoxCloseButtonClick()
        {
            addressBookEditChatNameDialogView.SetInputEditBoxText("");
            editingMessage = "";
            addressBookEditChatNameDialogView.HideInputErrorText();
            addressBookEditChatNameDialogView.EnableConfirmButtonInteractable(false);
        }

        public void OnInputEditBoxClick()
        {
            OpenKeyboard();
            addressBookEditChatNameDialogView.EnableInputEditBoxCursor();
        }

        /// <summary>
        /// Places the keyboard 0.65 units along the head's forward direction and 0.55 units lower,
        /// at a scale of 0.0005, tilted 50 degrees further in pitch than the head. For example, a
        /// head at (0, 1.6, 0) facing +Z puts it at (0, 1.05, 0.65). The keyboard is keyed by this
        /// object's instance ID, which the close calls reuse.
        /// </summary>
        private void OpenKeyboard()
        {
            Debug.Log("[AddressBookEditChatNameDialogController][OpenKeyboard][Enter]");
            Transform hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 hmdForward = hmdTransform.forward;
            Vector3 hmdPosition = hmdTransform.position;
            Vector3 keyboardPosition = hmdPosition + (hmdForward * 0.65f) + new Vector3(0, -0.55f, 0);

            Vector3 hmdRotation = hmdTransform.rotation.eulerAngles;
            Vector3 keyboardRotation = new Vector3(hmdRotation.x + 50f, hmdRotation.y, hmdTransform.rotation.z);

            addressBookEditChatNameDialogView.SetInputEditBoxText(editingMessage);
            addressBookEditChatNameDialogView.EnableInputEditBoxCursor();
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            // Non-VR mode binds the keyboard to the edit box input field and uses the viewer
            // callbacks; VR mode mirrors text through OnKeyboardInputChange instead.
            if (VRSystem.instance.IsNonVRMode)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(),
               keyboardPosition, Vector3.one * 0.0005f, keyboardRotation, CurrentKeyboardPlace.Room, false,
               OnKeyboardCloseBtnClicked, OnViewerCanvasEnterKeyPressed, null, null, null, false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.RegisterInputField(addressBookEditChatNameDialogView.InputEditBoxInputField);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.TARGET_INPUTFIELD);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnViewerKeyboardInputChange);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetContinueEditAfterEndEdit(true);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(),
               keyboardPosition, Vector3.one * 0.0005f, keyboardRotation, CurrentKeyboardPlace.Room, false,
               OnKeyboardCloseBtnClicked, OnEnterKeyPressed, OnInputDirty);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            }
            // Seeds the keyboard with the current working text once it has been created or
            // reopened.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(editingMessage);

            Debug.Log("[AddressBookEditChatNameDialogController][OpenKeyboard][Leave]");
        }

        /// <summary>
        /// Closes the keyboard under the same instance ID used to open it, unregisters the edit box
        /// field and hides its cursor.
        /// </summary>
        private void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[AddressBookEditChatNameDialogController][OnKeyboardCloseBtnClicked][Enter]");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.UnRegisterInputField(addressBookEditChatNameDialogView.InputEditBoxInputField);
            addressBookEditChatNameDialogView.DisableInputEditBoxCursor();
            Debug.Log("[AddressBookEditChatNameDialogController][OnKeyboardCloseBtnClicked][Leave]");
        }

        /// <summary>
        /// function is used in Viewer canvas keyboard, for viewer canvas don't need to auto focus inputfield, so text keeps 
        /// unity.
        /// </summary>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // Takes the name from the edit box rather than from enterString.
                editingMessage = addressBookEditChatNameDialogView.GetInputEditBoxContent();
            }
        }

        private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // Closes the keyboard on the OUTPUT key type; other key types do nothing here.
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                Debug.Log("[AddressBookEditChatNameDialogController][OnEnterKeyPressed] User press enter, close keyboard");
                // explicitly close keyboard
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());
                addressBookEditChatNameDialogView.DisableInputEditBoxCursor();
            }
        }

        private void OnViewerKeyboardInputChange(string inStr)
        {
            editingMessage = inStr;
            addressBookEditChatNameDialogView.EnableInputEditBoxCursor();
            string tempStr = inStr;

            //use tempStr to avoid "if check no effect" Coverity warning (INEFFECTIVE_TEST)
            if (tempStr.Length > addressBookEditChatNameDialogView.GetChatGroupNameMaxLength())
            {
                // Removes at most one character. With a maximum of 20, a 21-character input keeps
                // 20, which CheckGroupName then flags with the invalid error because the length
                // reaches the maximum.
                tempStr = tempStr.Remove(tempStr.Length - 1, 1);
                editingMessage = tempStr;
            }
            addressBookEditChatNameDialogView.SetInputEditBoxText(tempStr);
            CheckGroupName(editingMessage);
        }

        /// <summary>
        /// VR path: mirrors the text into the edit box without trimming and validates it.
        /// </summary>
        private void OnKeyboardInputChange(string inStr)
        {
            editingMessage = inStr;
            addressBookEditChatNameDialogView.SetInputEditBoxText(inStr);
            addressBookEditChatNameDialogView.EnableInputEditBoxCursor();
            CheckGroupName(inStr);
        }

        private void OnInputDirty(bool isDirty)
        {

        }
    }
}
