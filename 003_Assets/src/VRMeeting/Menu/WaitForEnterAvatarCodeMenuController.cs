using System;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Menu where the user enters the code of an avatar made on the avatar web site, or skips to the preset avatars
    /// </summary>
    public class WaitForEnterAvatarCodeMenuController : MonoBehaviour
    {
        [SerializeField]
        private InputField codeInputField;

        [SerializeField]
        private Button confirmButton;

        [SerializeField]
        private Button skipButton;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private GameObject loadingObj;

        [SerializeField]
        private Text errorMessageText;

        /// <summary>
        /// Invoked only by the cancel button, which stays hidden until SetCancelButtonActive(true).
        /// It is cleared on destroy.
        /// </summary>
        public Action CancelCallback;

        private Action onOpened;

        private MultiLanguageKeyboardController keyboardMenuController;

        public void Open(Action openedCallback = null)
        {
            // The callback runs last, after the field and error are cleared and the keyboard is
            // opened.
            onOpened = openedCallback;
            gameObject.SetActive(true);
            SetErrorMessage(string.Empty);
            DisableLoading();
            if (codeInputField != null)
            {
                codeInputField.text = string.Empty;
            }
            // In non-VR mode no VR keyboard is created and the field is typed into directly.
            if (!VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard();
            }
            onOpened?.Invoke();
        }

        // On a headset the code is typed on the VR keyboard, which opens in the menu (again as the code field is pressed), closes on
        // its close key and whose text is the field's.
        private void OpenKeyboard()
        {
            if (keyboardMenuController == null)
            {
                // The keyboard is created once as a child of this menu, and later opens reuse it.
                var keyboardGo = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.KeyboardPrefabsCategory.uiKeyboardV3Prefab, transform, false);
                keyboardMenuController = keyboardGo.GetComponent<MultiLanguageKeyboardController>();
                // Every keyboard change overwrites the field, so the field always mirrors the
                // keyboard text.
                keyboardMenuController.SetInputStringChangedCallback(text => codeInputField.text = text);
                keyboardMenuController.AddOnCloseBtnClickedCallback(() => keyboardMenuController.gameObject.SetActive(false));
            }
            keyboardMenuController.gameObject.SetActive(true);
            keyboardMenuController.OpenKeyboard(KeyboardLanguageType.ENG);
            // The keyboard starts from the field's current text, which Open has just emptied.
            keyboardMenuController.SetText(codeInputField.text);
        }

        public void OnCodeInputClick()
        {
            if (!VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard();
            }
        }

        public void EnableLoading()
        {
            SetLoading(true);
        }

        public void DisableLoading()
        {
            SetLoading(false);
        }

        public void SetErrorMessage(string message)
        {
            if (errorMessageText != null)
            {
                errorMessageText.text = message ?? string.Empty;
                errorMessageText.gameObject.SetActive(!string.IsNullOrEmpty(message));
            }
        }

        public void SetCancelButtonActive(bool isActive)
        {
            if (cancelButton != null)
            {
                cancelButton.gameObject.SetActive(isActive);
            }
        }

        private void Awake()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.AddListener(OnConfirmClicked);
            }
            if (skipButton != null)
            {
                skipButton.onClick.AddListener(OnSkipClicked);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.AddListener(OnCancelClicked);
            }
            // hidden until a state that handles the cancel shows it
            SetCancelButtonActive(false);
        }

        private void OnDestroy()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.RemoveListener(OnConfirmClicked);
            }
            if (skipButton != null)
            {
                skipButton.onClick.RemoveListener(OnSkipClicked);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.RemoveListener(OnCancelClicked);
            }
            CancelCallback = null;
        }

        private void OnConfirmClicked()
        {
            // Empty or whitespace-only input is ignored and leaves any shown error. Otherwise the
            // trimmed text is sent; for example, " 1234 " becomes "1234".
            string digits = codeInputField != null ? codeInputField.text.Trim() : string.Empty;
            if (string.IsNullOrEmpty(digits))
            {
                return;
            }
            // The old error is cleared before sending, so only the result of this code can show.
            SetErrorMessage(string.Empty);
            EventBus.TriggerEvent(new CustomAvatarDigitsEnteredEvent(digits));
        }

        private void OnSkipClicked()
        {
            EventBus.TriggerEvent(new SkipToPresetClickedEvent());
        }

        private void OnCancelClicked()
        {
            CancelCallback?.Invoke();
        }

        private void SetLoading(bool isLoading)
        {
            if (loadingObj != null)
            {
                loadingObj.SetActive(isLoading);
            }
            if (confirmButton != null)
            {
                // Confirm stays off while loading, so no further code can be sent until
                // DisableLoading.
                confirmButton.interactable = !isLoading;
            }
        }
    }
}
