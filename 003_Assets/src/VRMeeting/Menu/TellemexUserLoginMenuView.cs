/*
 * Binds the login screen's serialized widgets and exposes setters for a controller to drive. Setup
 * fills labels from localization keys and clears the error. Error messages arrive as keys, are
 * localized, and are broadcast on the EventBus with their code. SetLoginButtonActive locks or
 * unlocks the form and dims the page while a sign-in runs. The username field's colour can be
 * switched to an error colour and back to a colour captured earlier.
 */
using System;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.Menu
{
    #region MenuView

    public class TellemexUserLoginMenuView : MenuView
    {
        #region Unity Inspector Variables

        [SerializeField] private GameObject LoginPage;
        [SerializeField] private GameObject TellemexLoginWebView;
        /// <summary>
        /// Taken from LoginPage in Awake and used only to dim the page.
        /// </summary>
        private CanvasGroup mainLoginCanvasGroup;

        [SerializeField]
        private TextMeshProUGUI SignInText;
        [SerializeField]
        private TextMeshProUGUI ErrorMessage;
        [SerializeField]
        private TextMeshProUGUI VersionText;

        [SerializeField]
        private CustomVRTextField UsernameField;
        [SerializeField]
        private CustomVRTextField PasswordField;

        [SerializeField]
        private CustomVRButton KeepAccountCheckBox;
        [SerializeField]
        private GameObject KeepAccountCheckBoxChecked;
        [SerializeField]
        private GameObject KeepAccountCheckBoxUnchecked;

        [SerializeField]
        private CustomVRButton SignInBtn;
        [SerializeField]
        private CustomVRButton AccountsTermAndConditionsBtn;
        [SerializeField]
        private CustomVRButton LegalBtn;
        [SerializeField]
        private CustomVRButton PrivacyInBtn;

        [SerializeField]
        private GameObject LoadingCircle;
        
        [SerializeField]
        private GameObject MenuCollider;

        [SerializeField] private Color errorColor;
        /// <summary>
        /// Captured by SetOriginDefaultColor. Until then it holds default(Color), with all
        /// components zero.
        /// </summary>
        private Color defaultColor;
        #endregion

        [SerializeField] private GameObject createAccountBtn;
        void Awake()
        {
            // If LoginPage has no CanvasGroup, this stays null and ShowMainLoginView skips the
            // alpha change.
            mainLoginCanvasGroup = LoginPage.GetComponent<CanvasGroup>();
        }

        private void ChangeLanguage()
        {
            // The version is prefixed with "v". The other labels are looked up by key, so they
            // reflect the language current when this runs.
            VersionText.text = "v" + Version.GetFullVersion();
            SignInText.text = LanguageManager.Instance.GetTextValue("STRING_UserLogin_Label_SignIn");
            UsernameField.SetPlaceHolderText(LanguageManager.Instance.GetTextValue("STRING_UserLogin_Textfield_TellemexId"));
            KeepAccountCheckBox.SetButtonText(LanguageManager.Instance.GetTextValue("STRING_UserLogin_Checkbox_KeepAccount"));
            PasswordField.SetPlaceHolderText(LanguageManager.Instance.GetTextValue("STRING_UserLogin_Textfield_Password"));
            SignInBtn.SetButtonText(LanguageManager.Instance.GetTextValue("STRING_UserLogin_Button_SingIn"));
        }

        /// <summary>
        /// text is a localization key, not display text, and null or empty clears the label. The
        /// event fires either way with the final label text, so listeners also hear about clears;
        /// Setup sends code -1 for that case.
        /// </summary>
        public void SetErrorMessageText(string text, int errorCode)
        {
            if (string.IsNullOrEmpty(text))
            {
                ErrorMessage.text = string.Empty;
            }
            else
            {
                ErrorMessage.text = LanguageManager.Instance.GetTextValue(text);
            }
             
            EventBus.TriggerEvent<TellemexLoginErrMsgEvent>(
                new TellemexLoginErrMsgEvent(ErrorMessage.text, errorCode));
        }
        public void SetTellemexIdInputText(string text)
        {
            UsernameField.SetText(text);
        }
        public void SetPasswordInputText(string text)
        {
            PasswordField.SetText(text);
        }
        public void SetLogingLoadingCircleActive(bool active)
        {
            LoadingCircle.SetActive(active);
        }

        public void SetLoginButtonActive(bool active)
        {
            // Covers the whole form, not just the sign-in button.
            ShowMainLoginView(active);
        }
        public void Setup()
        {
            ChangeLanguage();

            SetErrorMessageText(string.Empty, -1);
        }
        /// <summary>
        /// When enable is false, the buttons, both text fields, the checkbox and the menu collider
        /// are switched off, and the page is drawn at alpha 0.5.
        /// </summary>
        private void ShowMainLoginView(bool enable)
        {
            SignInBtn?.SetEnableBtn(enable);
            LegalBtn?.SetEnableBtn(enable);
            PrivacyInBtn?.SetEnableBtn(enable);
            AccountsTermAndConditionsBtn?.SetEnableBtn(enable);

            UsernameField?.SetEnableTextField(enable);
            PasswordField?.SetEnableTextField(enable);
            KeepAccountCheckBox.SetEnableBtn(enable);

            MenuCollider?.SetActive(enable);
            if (mainLoginCanvasGroup)
                mainLoginCanvasGroup.alpha = enable ? 1f : 0.5f;
        }

        public void DisableLoginWebView()
        {
            if (TellemexLoginWebView != null)
                TellemexLoginWebView.SetActive(false);
        }

        public void SetTellemexIdTextFieldFocus(bool enable)
        {
            UsernameField.SetAlwaysHightligh(enable);
        }

        /// <summary>
        /// Call this before SetDefaultColorToError so that SetDefaultColorToOrigin can restore the
        /// field's own colour.
        /// </summary>
        public void SetOriginDefaultColor()
        {
            defaultColor = UsernameField.GetDefaultColor();
        }
        public void SetDefaultColorToError()
        {
            UsernameField.SetDefaultColor(errorColor);
        }

        public void SetUserNameInputBorderNormal()
        {
            UsernameField.SetBorderNormal();
        }

        public void SetDefaultColorToOrigin()
        {
            UsernameField.SetDefaultColor(defaultColor);
        }

        public void SetPasswordTextFieldFocus(bool enable)
        {
            PasswordField.SetAlwaysHightligh(enable);
        }

        /// <summary>
        /// When both objects exist, exactly one of the checked and unchecked graphics is active.
        /// </summary>
        public void SetKeepAccount(bool enable)
        {
            KeepAccountCheckBoxChecked?.SetActive(enable);
            KeepAccountCheckBoxUnchecked?.SetActive(!enable);
        }


        public void EnableCreateAccountBtn(bool bEnable)
        {
            createAccountBtn.SetActive(bEnable);
        }
    }

    #endregion
}
