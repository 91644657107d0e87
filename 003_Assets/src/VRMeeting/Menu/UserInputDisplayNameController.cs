using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The panel where a new VFB user enters the display name: the name is checked, handed to the confirm
    /// callback, and the panel waits (loading) until creating the name succeeds or fails.
    /// </summary>
    public class UserInputDisplayNameController : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField displayNameInputField = null;

        [SerializeField]
        private Button confirmButton = null;

        [SerializeField]
        private TextMeshProUGUI errorMessageText = null;

        [SerializeField]
        private GameObject loadingObj = null;

        /// <summary>
        /// This value is also set as the input field's character limit on open. Trimmed names
        /// longer than this are cut to this length.
        /// </summary>
        [SerializeField]
        private int maxNameLength = 32;

        private Action<string> confirmCallback;
        private bool isWaitingResult = false;

        public bool IsWaitingResult
        {
            get { return isWaitingResult; }
        }

        /// <summary>
        /// Each open clears a pending wait, the error text and the loading state.
        /// </summary>
        public void OpenVFBDisplayNameUI(Action<string> onConfirm)
        {
            confirmCallback = onConfirm;
            isWaitingResult = false;
            SetErrorMessage(string.Empty);
            SetLoading(false);
            if (displayNameInputField != null)
            {
                displayNameInputField.text = string.Empty;
                displayNameInputField.characterLimit = maxNameLength;
            }
        }

        /// <summary> Called by the confirm button. </summary>
        public void OnConfirmButtonClick()
        {
            // Further clicks are ignored until OnCreateUserDisplayNameSuccess or
            // OnCreateUserDisplayNameFail, so each attempt reaches the callback only once.
            if (isWaitingResult)
            {
                return;
            }

            string displayName = displayNameInputField != null ? displayNameInputField.text : string.Empty;
            // Leading and trailing spaces are removed. A blank name does nothing and shows no
            // error.
            displayName = displayName == null ? string.Empty : displayName.Trim();
            if (string.IsNullOrEmpty(displayName))
            {
                return;
            }
            if (displayName.Length > maxNameLength)
            {
                displayName = displayName.Substring(0, maxNameLength);
            }

            Debug.Log("[UserInputDisplayNameController::OnConfirmButtonClick]");
            SetErrorMessage(string.Empty);
            // The flag is set before the callback runs. If the callback reports success or failure
            // right away, that report clears the flag and the loading state, and nothing here sets
            // them again afterwards.
            isWaitingResult = true;
            SetLoading(true);
            confirmCallback?.Invoke(displayName);
        }

        public void OnCreateUserDisplayNameFail(string message)
        {
            Debug.Log("[UserInputDisplayNameController::OnCreateUserDisplayNameFail] " + message);
            isWaitingResult = false;
            SetLoading(false);
            SetErrorMessage(message);
        }

        public void OnCreateUserDisplayNameSuccess()
        {
            Debug.Log("[UserInputDisplayNameController::OnCreateUserDisplayNameSuccess]");
            isWaitingResult = false;
            SetLoading(false);
            SetErrorMessage(string.Empty);
        }

        private void SetLoading(bool isLoading)
        {
            if (loadingObj != null)
            {
                loadingObj.SetActive(isLoading);
            }
            if (confirmButton != null)
            {
                confirmButton.interactable = !isLoading;
            }
        }

        private void SetErrorMessage(string message)
        {
            if (errorMessageText != null)
            {
                errorMessageText.text = message ?? string.Empty;
                // A null or empty message hides the error text.
                errorMessageText.gameObject.SetActive(!string.IsNullOrEmpty(message));
            }
        }
    }
}
