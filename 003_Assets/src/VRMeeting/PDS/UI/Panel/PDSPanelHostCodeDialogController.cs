/*
 * Runs a two-step host-code dialog: an input dialog fed by an in-room virtual keyboard, then a
 * confirmation dialog. Checking is asynchronous over EventBus. Confirming raises a check event
 * carrying the typed code and shows an overlay, and the answer comes back through
 * CheckHostCodeValidResult. A valid answer opens the confirmation step, while an invalid one shows
 * the error and clears the input. Final confirmation raises the co-host assignment event with the
 * local user's id and the remembered code.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelHostCodeDialogController : MonoBehaviour
    {
        #region Private

        [SerializeField]
        private PDSPanelHostCodeDialogView dialogView;

        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner;

        /// <summary>
        /// Set when a check is requested and read by the final confirmation. It is cleared when the
        /// dialog opens, on cancel and after confirming.
        /// </summary>
        private String inputHostCode = string.Empty;

        #endregion

        #region Unity Lifecycle

        /// <summary>
        /// Closes a keyboard left open so it does not outlive this dialog.
        /// </summary>
        void OnDestroy()
        {
            if (keyboardSpawner != null && keyboardSpawner.IsKeyboardEnabled())
            {
                CloseKeyboard();
            }
        }

        #endregion

        #region Public
        /// <summary>
        /// Activates this object and resets the dialog to a closed state, with no error and no
        /// input focus.
        /// </summary>
        public void Initialize()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            dialogView.CloseInputCodeDialog();
            dialogView.CloseConfirmHostDialog();
            dialogView.ShowErrorMsg(false);
            dialogView.SetInputFieldFocus(false);
        }

        /// <summary>
        /// The overlay is hidden in both outcomes. On failure the keyboard stays open and the field
        /// is emptied so the user can retry.
        /// </summary>
        public void CheckHostCodeValidResult(bool isValid)
        {
            dialogView.SetOverlayActive(false);
            if (isValid)
            {
                CloseKeyboard();

                dialogView.CloseInputCodeDialog();

                dialogView.OpenConfirmHostDialog();
            }
            else
            {
                dialogView.ShowErrorMsg(true);
                dialogView.SetInputText(string.Empty);
            }
        }

        public void OnOpenHostCodeDialogBtnClick()
        {
            inputHostCode = string.Empty;
            OpenInputCodeDialog();
            EventBus.TriggerEvent(new PDSHostControlOpenPopupDialogEvent());
        }

        public void OnConfirmHostCodeBtnClick()
        {
            // The code is read from the view at click time. The overlay stays up until
            // CheckHostCodeValidResult hides it.
            inputHostCode = dialogView.HostCode;
            dialogView.SetOverlayActive(true);
            EventBus.TriggerEvent(new PDSHostControlCheckHostCodeEvent(inputHostCode));
        }

        public void OnCancelHostCodeBtnClick()
        {
            inputHostCode = string.Empty;
            CloseInputCodeDialog();
            EventBus.TriggerEvent(new PDSHostControlClosePopupDialogEvent());
        }

        public void OnConfirmBtnClick()
        {
            dialogView.CloseConfirmHostDialog();
            // inputHostCode is cleared only after the event has been built, so the event carries
            // the checked code.
            EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeAssignedCoHostEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, inputHostCode));
            inputHostCode = string.Empty;
        }

        /// <summary>
        /// Reopens the keyboard only when it is closed, so clicking the field again does not
        /// rebuild it.
        /// </summary>
        public void OnInputClick()
        {
            if (!keyboardSpawner.IsKeyboardEnabled())
            {
                CreatOrOpenKeyboard();
            }
        }
        #endregion


        #region Private


        private void OpenInputCodeDialog()
        {
            CreatOrOpenKeyboard();
            dialogView.OpenInputCodeDialog();
            dialogView.ShowErrorMsg(false);
        }

        private void CloseInputCodeDialog()
        {
            CloseKeyboard();
            dialogView.CloseInputCodeDialog();
        }

        /// <summary>
        /// Registers OnKeyboardClose on every open; OnKeyboardClose unregisters it when the close
        /// button fires. The field is cleared and focused, and the keyboard is put in private mode
        /// with its text field visible and private text hidden.
        /// </summary>
        private void CreatOrOpenKeyboard()
        {
            MultiKeyboardTransHandler.Reset();
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(OnKeyPress, CurrentKeyboardPlace.Room);
            keyboardSpawner.AddOnCloseBtnClickedCallback(OnKeyboardClose);
            dialogView.SetInputText(string.Empty);
            dialogView.SetInputFieldFocus(true);
            MultiLanguageKeyboardManager.Instance.SetPrivate(true);
            MultiLanguageKeyboardManager.Instance.SetInputTextFieldVisible(true);
            MultiLanguageKeyboardManager.Instance.SetPrivateTextVisible(false);
        }

        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            switch (type)
            {
                // Add typed scentence to input string
                case MultiLanguageKeyboardBaseController.KeyType.NORMAL:
                case MultiLanguageKeyboardBaseController.KeyType.SPECIAL:
                    // The keyboard passes the whole typed text, which replaces the field content.
                    // Any edit hides a previous error. Other key types are ignored.
                    dialogView.SetInputText(text);
                    dialogView.ShowErrorMsg(false);
                    break;
            }
        }

        private void OnKeyboardClose()
        {
            keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnKeyboardClose);
            dialogView.SetInputFieldFocus(false);
        }

        private void CloseKeyboard()
        {
            keyboardSpawner.CloseInRoomKeyboard();
        }

        #endregion
    }
}
