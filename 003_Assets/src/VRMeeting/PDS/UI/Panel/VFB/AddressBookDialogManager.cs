/*
 * Drives the address book's modal dialogs from one place: the Open methods raise the shared
 * overlay, activate and open one dialog controller, fill in its title, message and button texts,
 * and wrap the caller's callbacks so the overlay is hidden before they run. The common and wait
 * dialogs look up non-empty keys through LanguageManager and use the given default text when a key
 * is null or empty. The private talk, edit chat name and update session dialogs receive their keys
 * unchanged. Most wrappers leave the overlay up while the wait dialog with buttons is still active
 * in the hierarchy, so a dialog opened over it does not uncover the screen. The Close methods hide
 * the overlay and close one specific controller if it is active.
 */
using CommonComponent;
using SmartLocalization;
using System;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookDialogManager : MonoBehaviour
    {
        /// <summary>
        /// Dimming overlay shared by every dialog here. Each Open method shows it, and the Close
        /// methods and the button and timeout wrappers hide it. It is only switched through
        /// SetGameObjectActive, which tolerates a null reference.
        /// </summary>
        [SerializeField] private GameObject overlayBackground;
        [SerializeField] private AddressBookCommonDialogController addressBookCommonDialogController;
        /// <summary>
        /// The private talk, common, edit chat name and wait wrappers also read this controller's
        /// activeInHierarchy state. While it is active they keep the overlay up, so a wait dialog
        /// underneath stays covered.
        /// </summary>
        [SerializeField] private AddressBookWaitDialogController addressBookWaitDialogController;
        /// <summary>
        /// A second instance of the same controller type, used for the variant without buttons. It
        /// has its own Close method, and its timeout wrapper checks this instance rather than the
        /// one above.
        /// </summary>
        [SerializeField] private AddressBookWaitDialogController addressBookWaitDialogControllerNoButton;
        [SerializeField] private AddressBookEditChatNameDialogController addressBookEditChatNameDialogController;
        [SerializeField] private AddressBookChatPrivateTalkDialogController addressBookChatPrivateTalkDialogController;
        [SerializeField] private AddressBookUpdateSessionDialogController addressBookUpdateSessionDialogController;

        private void OnEnable()
        {

        }

        /// <summary>
        /// Title, message and button keys go to the controller unchanged, with userName passed
        /// along with the title key. If no controller is assigned, the method returns without
        /// showing anything and neither callback runs.
        /// </summary>
        public void OpenPrivateTalkConfirmOrcancelDialog(string titleKey, string defaultTitleText, string messageKey, string defaultMessageText,
           string confirmButtonTextKey, string defaultConfirmButtonText, string cancelButtonTextKey, string defaultCancelButtonText, Action confirmCallback, Action cancelCallback, string userName)
        {
            Debug.Log("[AddressBookDialogManager][OpenPrivateTalkConfirmOrcancelDialog].");

            // PlayerPrefs.GetInt returns 0 for a key that was never written, so the prompt shows
            // until something non-zero is stored. With any non-zero value this method does nothing
            // at all.
            if (PlayerPrefs.GetInt("Toggle_AddressBook2_Chat_Dialog_Prompt") == 0)
            {
                if (addressBookChatPrivateTalkDialogController == null)
                {
                    return;
                }

                SetGameObjectActive(overlayBackground, true);
                addressBookChatPrivateTalkDialogController.gameObject.SetActive(true);
                addressBookChatPrivateTalkDialogController.Open();
                addressBookChatPrivateTalkDialogController.SetTitle(titleKey, userName);
                addressBookChatPrivateTalkDialogController.SetMessage(messageKey);
                addressBookChatPrivateTalkDialogController.SetConfirmButtonText(confirmButtonTextKey);
                addressBookChatPrivateTalkDialogController.SetCancelButtonText(cancelButtonTextKey);
                // Stores the do-not-ask toggle only when it differs from the saved value. Saved 0
                // with the box ticked writes 1, and saved 1 unticked writes 0. Saved 1 ticked or 0
                // unticked writes nothing. Once 1 is saved, later calls skip the prompt entirely.
                addressBookChatPrivateTalkDialogController.SetConfirmButtonClickedCallback((bool bDoNotAskMeToggle) =>
                {
                    Debug.Log(string.Format("[AddressBookDialogManager][OpenPrivateTalkConfirmOrcancelDialog] OnConfirm  bDoNotAskMeToggle={0}", bDoNotAskMeToggle));

                    if ((PlayerPrefs.GetInt("Toggle_AddressBook2_Chat_Dialog_Prompt") != 0) || bDoNotAskMeToggle)
                    {
                        if ((PlayerPrefs.GetInt("Toggle_AddressBook2_Chat_Dialog_Prompt") != 1) || !bDoNotAskMeToggle)
                        {
                            PlayerPrefs.SetInt("Toggle_AddressBook2_Chat_Dialog_Prompt", bDoNotAskMeToggle ? 1 : 0);
                        }
                    }
                    // Keeps the shared overlay up if the wait dialog is still active in the
                    // hierarchy; the caller's callback runs either way.
                    if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                    {
                        SetGameObjectActive(overlayBackground, false);
                    }

                    if (confirmCallback != null)
                    {
                        confirmCallback();
                    }
                });
                addressBookChatPrivateTalkDialogController.SetCancelButtonClickedCallback(() =>
                {
                    Debug.Log("[AddressBookDialogManager][OpenPrivateTalkConfirmOrcancelDialog] OnCancel.");
                    if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                    {
                        SetGameObjectActive(overlayBackground, false);
                    }
                    if (cancelCallback != null)
                    {
                        cancelCallback();
                    }
                });
            }
        }

        /// <summary>
        /// Each text uses the localized value of its key when the key is non-empty, and the
        /// matching default text otherwise. For example, a null titleKey with defaultTitleText set
        /// shows that text unchanged.
        /// </summary>
        public void OpenCommonConfirmOrcancelDialog(string titleKey, string defaultTitleText, string messageKey, string defaultMessageText,
            string confirmButtonTextKey, string defaultConfirmButtonText, string cancelButtonTextKey, string defaultCancelButtonText, Action confirmCallback, Action cancelCallback = null)
        {
            Debug.Log("[AddressBookDialogManager][OpenCommonConfirmOrcancelDialog].");

            SetGameObjectActive(overlayBackground, true);
            addressBookCommonDialogController.gameObject.SetActive(true);
            addressBookCommonDialogController.Open();
            if (string.IsNullOrEmpty(titleKey))
            {
                addressBookCommonDialogController.SetTitle(defaultTitleText);
            }
            else
            {
                addressBookCommonDialogController.SetTitle(LanguageManager.Instance.GetTextValue(titleKey));
            }
            if (string.IsNullOrEmpty(messageKey))
            {
                addressBookCommonDialogController.SetMessage(defaultMessageText);
            }
            else
            {
                addressBookCommonDialogController.SetMessage(LanguageManager.Instance.GetTextValue(messageKey));
            }
            if (string.IsNullOrEmpty(confirmButtonTextKey))
            {
                addressBookCommonDialogController.SetConfirmButtonText(defaultConfirmButtonText);
            }
            else
            {
                addressBookCommonDialogController.SetConfirmButtonText(LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            }
            if (string.IsNullOrEmpty(cancelButtonTextKey))
            {
                addressBookCommonDialogController.SetCancelButtonText(defaultCancelButtonText);
            }
            else
            {
                addressBookCommonDialogController.SetCancelButtonText(LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
            }
            addressBookCommonDialogController.SetConfirmButtonClickedCallback(() =>
            {
                Debug.Log("[AddressBookDialogManager][OpenCommonConfirmOrcancelDialog] OnConfirm.");
                if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (confirmCallback != null)
                {
                    confirmCallback();
                }
            });
            addressBookCommonDialogController.SetCancelButtonClickedCallback(() =>
            {
                Debug.Log("[AddressBookDialogManager][OpenCommonConfirmOrcancelDialog] OnCancel.");
                if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (cancelCallback != null)
                {
                    cancelCallback();
                }
            });
            // The cancel button is shown only when a cancel callback is supplied, so leaving
            // cancelCallback at its null default gives a confirm-only dialog.
            addressBookCommonDialogController.EnableCancelButton(cancelCallback != null ? true : false);
        }

        /// <summary>
        /// Opens the chat name editor with the edit box preset to inputFieldContent and limited to
        /// inputFieldContentMaxLength, and returns early if no controller is assigned. When confirm
        /// is pressed, the controller passes the edit box content through the wrapper below to
        /// confirmCallback.
        /// </summary>
        public void OpenEditChatNameDialog(string titleKey, string messageKey,
           string confirmButtonTextKey, string cancelButtonTextKey,
           string contentInvalidErrorTextKey, string contentEmptyErrorTextKey,
           string inputFieldContent, int inputFieldContentMaxLength, Action<string> confirmCallback, Action cancelCallback)
        {
            Debug.Log("[AddressBookDialogManager][OpenEditChatNameDialog].");
            if (addressBookEditChatNameDialogController == null)
            {
                return;
            }
            SetGameObjectActive(overlayBackground, true);
            addressBookEditChatNameDialogController.gameObject.SetActive(true);
            addressBookEditChatNameDialogController.Open();
            addressBookEditChatNameDialogController.SetTitle(titleKey);
            addressBookEditChatNameDialogController.SetMessage(messageKey);
            addressBookEditChatNameDialogController.SetConfirmButtonText(confirmButtonTextKey);
            addressBookEditChatNameDialogController.SetCancelButtonText(cancelButtonTextKey);
            addressBookEditChatNameDialogController.SetInputInvalidErrorText(contentInvalidErrorTextKey);
            addressBookEditChatNameDialogController.SetInputEmptyErrorText(contentEmptyErrorTextKey);
            addressBookEditChatNameDialogController.SetChatGroupNameMaxLength(inputFieldContentMaxLength);
            // Setting the text also runs the controller's name validation, which shows any error
            // text and sets the confirm button. The EnableConfirmButton call at the end then
            // decides the final button state.
            addressBookEditChatNameDialogController.SetInputEditBoxText(inputFieldContent);
            addressBookEditChatNameDialogController.SetConfirmButtonClickedCallback((string inputFiledContent) =>
            {
                Debug.Log("[AddressBookDialogManager][OpenEditChatNameDialog] OnConfirm.");
                if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (confirmCallback != null)
                {
                    confirmCallback(inputFiledContent);
                }
            });
            addressBookEditChatNameDialogController.SetCancelButtonClickedCallback(() =>
            {
                Debug.Log("[AddressBookDialogManager][OpenEditChatNameDialog] OnCancel.");
                if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (cancelCallback != null)
                {
                    cancelCallback();
                }
            });
            addressBookEditChatNameDialogController.EnableCancelButton(cancelCallback != null ? true : false);
            // Confirm is enabled only with a confirm callback and a non-empty initial text. For
            // example, an empty inputFieldContent leaves confirm disabled until keyboard input
            // re-validates the name.
            addressBookEditChatNameDialogController.EnableConfirmButton(confirmCallback != null && !string.IsNullOrEmpty(inputFieldContent));
        }

        /// <summary>
        /// Second name for the same dialog; forwards every argument to OpenEditChatNameDialog
        /// unchanged.
        /// </summary>
        public void OpenEditChatNameDialogDialog(string titleKey, string messageKey,
           string confirmButtonTextKey, string cancelButtonTextKey,
           string contentInvalidErrorTextKey, string contentEmptyErrorTextKey,
           string inputFieldContent, int inputFieldContentMaxLength, Action<string> confirmCallback, Action cancelCallback)
        {
            OpenEditChatNameDialog(titleKey, messageKey, confirmButtonTextKey, cancelButtonTextKey, contentInvalidErrorTextKey, contentEmptyErrorTextKey,
                inputFieldContent, inputFieldContentMaxLength, confirmCallback, cancelCallback);
        }

        /// <summary>
        /// Shows a dialog with a toggle labelled by toggleKey and hands the toggle's state to
        /// confirmCallback. Unlike the private talk prompt, it stores nothing in PlayerPrefs and
        /// sets no cancel button state. Its wrappers check this dialog's own active state before
        /// hiding the overlay, and the method returns early if no controller is assigned.
        /// </summary>
        public void OpenUpdateSessionDialog(string titleKey, string messageKey, string toggleKey,
           string confirmButtonTextKey, string cancelButtonTextKey, Action<bool> confirmCallback, Action cancelCallback)
        {
            Debug.Log("[AddressBookDialogManager][OpenUpdateSessionDialog].");
            if (addressBookUpdateSessionDialogController == null)
            {
                return;
            }
            SetGameObjectActive(overlayBackground, true);
            addressBookUpdateSessionDialogController.gameObject.SetActive(true);
            addressBookUpdateSessionDialogController.Open();
            addressBookUpdateSessionDialogController.SetTitle(titleKey);
            addressBookUpdateSessionDialogController.SetMessage(messageKey);
            addressBookUpdateSessionDialogController.SetToggle(toggleKey);
            addressBookUpdateSessionDialogController.SetConfirmButtonText(confirmButtonTextKey);
            addressBookUpdateSessionDialogController.SetCancelButtonText(cancelButtonTextKey);
            addressBookUpdateSessionDialogController.SetConfirmButtonClickedCallback((bool bDoNotAskMeToggle) =>
            {
                Debug.Log(string.Format("[AddressBookDialogManager][OpenUpdateSessionDialog] OnConfirm  bDoNotAskMeToggle={0}", bDoNotAskMeToggle));
                if (!addressBookUpdateSessionDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (confirmCallback != null)
                {
                    confirmCallback(bDoNotAskMeToggle);
                }
            });
            addressBookUpdateSessionDialogController.SetCancelButtonClickedCallback(() =>
            {
                Debug.Log("[AddressBookDialogManager][OpenUpdateSessionDialog] OnCancel.");
                if (!addressBookUpdateSessionDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (cancelCallback != null)
                {
                    cancelCallback();
                }
            });
        }

        /// <summary>
        /// The cancel button is always disabled, and confirm text and callback are applied as in
        /// the common dialog. When countdownTime is greater than 0, a countdown starts and
        /// timeOutCallback runs when the controller reports a timeout. With the default 0 or a
        /// negative value, the dialog has no timeout.
        /// </summary>
        public void OpenWaitDialog(string titleKey, string defaultTitleText, string messageKey, string defaultMessageText,
            string confirmButtonTextKey, string defaultConfirmButtonText, string cancelButtonTextKey, string defaultCancelButtonText, Action confirmCallback, Action cancelCallback = null, Action timeOutCallback = null, int countdownTime = 0)
        {
            Debug.Log("[AddressBookDialogManager][OpenWaitDialog].");
            SetGameObjectActive(overlayBackground, true);
            addressBookWaitDialogController.gameObject.SetActive(true);
            addressBookWaitDialogController.Open();
            if (string.IsNullOrEmpty(titleKey))
            {
                addressBookWaitDialogController.SetTitle(defaultTitleText);
            }
            else
            {
                addressBookWaitDialogController.SetTitle(LanguageManager.Instance.GetTextValue(titleKey));
            }
            if (string.IsNullOrEmpty(messageKey))
            {
                addressBookWaitDialogController.SetMessage(defaultMessageText);
            }
            else
            {
                addressBookWaitDialogController.SetMessage(LanguageManager.Instance.GetTextValue(messageKey));
            }
            if (string.IsNullOrEmpty(confirmButtonTextKey))
            {
                addressBookWaitDialogController.SetConfirmButtonText(defaultConfirmButtonText);
            }
            else
            {
                addressBookWaitDialogController.SetConfirmButtonText(LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            }
            addressBookWaitDialogController.SetConfirmButtonClickedCallback(() =>
            {
                Debug.Log("[AddressBookDialogManager][OpenWaitDialog] OnConfirm.");
                if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                {
                    SetGameObjectActive(overlayBackground, false);
                }
                if (confirmCallback != null)
                {
                    confirmCallback();
                }
            });

            addressBookWaitDialogController.EnableCancelButton(false);

            // The timeout wrapper is registered before StartCountdown so it is already in place
            // when the countdown begins.
            if (countdownTime > 0)
            {
                addressBookWaitDialogController.EnableCountdown(true);
                addressBookWaitDialogController.SetTimeOutCallback(() =>
                {
                    Debug.Log("[AddressBookDialogManager][OpenWaitDialog] OnTimeOut.");
                    if (!addressBookWaitDialogController.gameObject.activeInHierarchy)
                    {
                        SetGameObjectActive(overlayBackground, false);
                    }
                    if (timeOutCallback != null)
                    {
                        timeOutCallback();
                    }
                });
                addressBookWaitDialogController.StartCountdown(countdownTime);
            }
            else
            {
                addressBookWaitDialogController.EnableCountdown(false);
            }
        }


        /// <summary>
        /// Only title and message are set. With no buttons, the ways out shown here are the timeout
        /// wrapper (when countdownTime is greater than 0) and CloseWaitDialogNoButton.
        /// </summary>
        public void OpenWaitDialogNoButton(string titleKey, string defaultTitleText, string messageKey, string defaultMessageText,
            Action timeOutCallback, int countdownTime = 0)
        {
            Debug.Log("[AddressBookDialogManager][OpenWaitDialogNoButton].");
            SetGameObjectActive(overlayBackground, true);
            addressBookWaitDialogControllerNoButton.gameObject.SetActive(true);
            addressBookWaitDialogControllerNoButton.Open();
            if (string.IsNullOrEmpty(titleKey))
            {
                addressBookWaitDialogControllerNoButton.SetTitle(defaultTitleText);
            }
            else
            {
                addressBookWaitDialogControllerNoButton.SetTitle(LanguageManager.Instance.GetTextValue(titleKey));
            }
            if (string.IsNullOrEmpty(messageKey))
            {
                addressBookWaitDialogControllerNoButton.SetMessage(defaultMessageText);
            }
            else
            {
                addressBookWaitDialogControllerNoButton.SetMessage(LanguageManager.Instance.GetTextValue(messageKey));
            }
            if (countdownTime > 0)
            {
                addressBookWaitDialogControllerNoButton.EnableCountdown(true);
                addressBookWaitDialogControllerNoButton.SetTimeOutCallback(() =>
                {
                    Debug.Log("[AddressBookDialogManager][OpenWaitDialogNoButton] OnTimeOut.");
                    if (!addressBookWaitDialogControllerNoButton.gameObject.activeInHierarchy)
                    {
                        SetGameObjectActive(overlayBackground, false);
                    }
                    if (timeOutCallback != null)
                    {
                        timeOutCallback();
                    }
                });
                addressBookWaitDialogControllerNoButton.StartCountdown(countdownTime);
            }
            else
            {
                addressBookWaitDialogControllerNoButton.EnableCountdown(false);
            }
        }

        /// <summary>
        /// Hides the overlay unconditionally, even if a wait dialog is still up, and closes only
        /// the common dialog when it is active; the other dialogs are left as they are.
        /// </summary>
        public void CloseDialog()
        {
            Debug.Log("[AddressBookDialogManager][CloseDialog].");
            SetGameObjectActive(overlayBackground, false);
            if (addressBookCommonDialogController != null && addressBookCommonDialogController.gameObject.activeInHierarchy)
            {
                addressBookCommonDialogController.Close();
            }
        }

        /// <summary>
        /// The null and active checks make this only hide the overlay when the wait dialog is
        /// already closed or unassigned.
        /// </summary>
        public void CloseWaitDialog()
        {
            Debug.Log("[AddressBookDialogManager][CloseWaitDialog].");
            SetGameObjectActive(overlayBackground, false);
            if (addressBookWaitDialogController != null && addressBookWaitDialogController.gameObject.activeInHierarchy)
            {
                addressBookWaitDialogController.Close();
            }
        }

        /// <summary>
        /// Same as CloseWaitDialog, for the button-less instance.
        /// </summary>
        public void CloseWaitDialogNoButton()
        {
            Debug.Log("[AddressBookDialogManager][CloseWaitDialogNoButton].");
            SetGameObjectActive(overlayBackground, false);
            if (addressBookWaitDialogControllerNoButton != null && addressBookWaitDialogControllerNoButton.gameObject.activeInHierarchy)
            {
                addressBookWaitDialogControllerNoButton.Close();
            }
        }

        /// <summary>
        /// Skips a null object and calls SetActive only when activeSelf differs from the requested
        /// state, so the Open and Close methods can call it repeatedly without re-toggling the
        /// overlay.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if ((obj != null) && (obj.activeSelf != value))
            {
                obj.SetActive(value);
            }
        }

    }
}
