/*
 * Drives the non-VR login screen, which exists in three copies: desktop, mobile portrait and
 * mobile landscape. The Current* properties pick the copy that matches the platform and
 * orientation reported by VRMeeting2DMenuManager, and every handler works through them. Clicking
 * login or pressing Enter swaps the login button for the loading icon and sends a UserLoginEvent
 * on the event bus. A TellemexLoginErrMsgEvent swaps them back and shows the message. Event
 * subscriptions live between OnEnable and OnDisable, and OnEnable uses loginCanvasView without a
 * null check, so SetMenuView must have stored a LoginCanvasView before the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using TMPro;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using VRMeeting.Events.Log;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.NoneVR.UICanvas
{
    public class LoginCanvasController : MenuController
    {
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private GameObject uiPortraitRoot;
        [SerializeField]
        private GameObject uiLandscapeRoot;
        [SerializeField]
        private TMP_InputField tellemexId;
        [SerializeField]
        private TMP_InputField password;
        [SerializeField]
        private Button checkbox;
        [SerializeField]
        private Button unCheckbox;
        [SerializeField]
        private TextMeshProUGUI errMsg;
        [SerializeField]
        private TMP_InputField landscapeTellemexId;
        [SerializeField]
        private TMP_InputField landscapePassword;
        [SerializeField]
        private TextMeshProUGUI landscapeErrMsg;
        [SerializeField]
        private TMP_InputField portraitTellemexId;
        [SerializeField]
        private TMP_InputField portraitPassword;
        [SerializeField]
        private TextMeshProUGUI portraitErrMsg;
        [SerializeField]
        private GameObject SendLogUI;
        [SerializeField]
        private SendLogCanvasController sendLogController;

        /// <summary>
        /// Set only by SetMenuView, and null if the view given there is not a LoginCanvasView; most
        /// methods here dereference it without checking.
        /// </summary>
        private LoginCanvasView loginCanvasView;
        /// <summary>
        /// Starts false, is changed only by OnKeepAccount, and is sent with every UserLoginEvent.
        /// </summary>
        private bool isKeepAccount;
        /// <summary>
        /// Raised by a desktop field select and cleared on deselect or disable; Update forces IME
        /// off only while it is true, and the mobile select path never sets it.
        /// </summary>
        private bool isSelectedInputField;

        [SerializeField]
        private GameObject loginBtn;
        [SerializeField]
        private GameObject loadingBtn;
        [SerializeField]
        private GameObject landscapeLoginBtn;
        [SerializeField]
        private GameObject landscapeLoadingBtn;
        [SerializeField]
        private GameObject portraitLoginBtn;
        [SerializeField]
        private GameObject portraitLoadingBtn;

        /// <summary>
        /// Evaluated on every access, so it follows live orientation changes: a mobile phone in any
        /// orientation other than Portrait gives the landscape copy, a mobile phone in Portrait
        /// gives the portrait copy, and any other platform gives the desktop copy. The four
        /// properties below use the same rule.
        /// </summary>
        private TMP_InputField CurrentInputId
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    if (VRMeeting2DMenuManager.UiOrientation != ViewerModeUiOrientation.Portrait)
                    {
                        return landscapeTellemexId;
                    }
                    return portraitTellemexId;
                }
                return tellemexId;
            }
        }

        private TMP_InputField CurrentInputPassword
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    if (VRMeeting2DMenuManager.UiOrientation != ViewerModeUiOrientation.Portrait)
                    {
                        return landscapePassword;
                    }
                    return portraitPassword;
                }
                return password;
            }
        }

        private TextMeshProUGUI CurrentErrMsg
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    if (VRMeeting2DMenuManager.UiOrientation != ViewerModeUiOrientation.Portrait)
                    {
                        return landscapeErrMsg;
                    }
                    return portraitErrMsg;
                }
                return errMsg;
            }
        }

        private GameObject CurrentLoginBtn
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    if (VRMeeting2DMenuManager.UiOrientation != ViewerModeUiOrientation.Portrait)
                    {
                        return landscapeLoginBtn;
                    }
                    return portraitLoginBtn;
                }
                return loginBtn;
            }
        }

        private GameObject CurrentLoadingIcon
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    if (VRMeeting2DMenuManager.UiOrientation != ViewerModeUiOrientation.Portrait)
                    {
                        return landscapeLoadingBtn;
                    }
                    return portraitLoadingBtn;
                }
                return loadingBtn;
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            loginCanvasView = view as LoginCanvasView;
            // On a wrong view type this logs and returns, so the logo and version setup is skipped
            // and loginCanvasView stays null.
            if (loginCanvasView == null)
            {
                Debug.LogError("[LoginCanvasController::SetMenuView] View is null.");
                return;
            }
            loginCanvasView.SetViverseLogoVisible(false);
            loginCanvasView.SetViveSyncLogoVisible(true);
            // For example, a full version of 1.2.3 is shown as "v1.2.3".
            loginCanvasView.SetVersionText("v" + Version.GetFullVersion());
        }

        protected override void CreateMenuModel()
        {
            // The back callback lets the send-log screen close itself through OnSendLogBack;
            // without an assigned controller that screen has no way back.
            if (sendLogController != null)
            {
                sendLogController.backCallback = OnSendLogBack;
            }
        }

        void OnEnable()
        {
            loginCanvasView.ChangeLanguage();
            // Runs before subscribing, so an orientation change that happened while disabled is
            // still applied to the visible mobile layout.
            HandleUiOrientationChange();
            CommonComponent.EventBus.StartListeningEvent<LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            CommonComponent.EventBus.StartListeningEvent<TellemexLoginErrMsgEvent>(OnTellemexLoginErrMsg);
            CommonComponent.EventBus.StartListeningEvent<UploadLogMenuOpenedEvent>(OnUploadLogMenuOpenedEvent);
            CommonComponent.EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        void OnDisable()
        {
            isSelectedInputField = false;
            Input.imeCompositionMode = IMECompositionMode.Auto;
            // Only the copy for the current layout is reset, so a login left pending does not
            // leave the loading icon showing on the next enable.
            CurrentLoginBtn.SetActive(true);
            CurrentLoadingIcon.SetActive(false);
            CommonComponent.EventBus.StopListeningEvent<LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            CommonComponent.EventBus.StopListeningEvent<TellemexLoginErrMsgEvent>(OnTellemexLoginErrMsg);
            CommonComponent.EventBus.StopListeningEvent<UploadLogMenuOpenedEvent>(OnUploadLogMenuOpenedEvent);
            CommonComponent.EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        private void SetUiVisible(bool value)
        {
            // On mobile, showing activates only the root that matches the current orientation, and
            // hiding deactivates both; other platforms toggle the single desktop root.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                SetOrientationGameObjectActive(uiPortraitRoot, uiLandscapeRoot, value);
                return;
            }
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsUiVisible()
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                // If either mobile root is unassigned, this reports the UI as hidden.
                if (uiPortraitRoot != null && uiLandscapeRoot != null)
                {
                    return uiPortraitRoot.activeSelf || uiLandscapeRoot.activeSelf;
                }
            }
            else if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }
            return false;
        }

        private void OnLoginSocialMsgMenuOpen(LoginSocialMsgMenuOpenEvent theEvent)
        {
            // A non-empty id invokes the unchecked button's click, selects the account field
            // through the PC or mobile path, and fills in the id. An empty id invokes the checked
            // button's click instead. In both cases the UI is then shown.
            if (!string.IsNullOrEmpty(theEvent.tellemexId))
            {
                Debug.Log("[LoginCanvasController::OnLoginSocialMsgMenuOpen] string.IsNullOrEmpty false size, " + theEvent.tellemexId.Length);
                unCheckbox.onClick.Invoke();
                if (NoneVRPlayerUtils.IsPcMode())
                {
                    OnSelectInputField(0);
                }
                else
                {
                    OnMobileSelectInputField(0);
                }
                CurrentInputId.text = theEvent.tellemexId;
            }
            else
            {
                Debug.Log("[LoginCanvasController::OnLoginSocialMsgMenuOpen] theEvent.tellemexId is not empty");
                checkbox.onClick.Invoke();
            }
            SetUiVisible(true);
        }

        private void OnTellemexLoginErrMsg(TellemexLoginErrMsgEvent nowEvent)
        {
            // Restores the login button so the user can retry; Enter also works again because
            // Update checks that the button is active.
            CurrentLoginBtn.SetActive(true);
            CurrentLoadingIcon.SetActive(false);
            CurrentErrMsg.text = nowEvent.errMsg;
            // Only error code 14 also turns the account underline to its error colour.
            if (nowEvent.errorCode == 14)
            {
                loginCanvasView.SetAccountUnderlineColor(true);
            }
        }

        private void OnUploadLogMenuOpenedEvent(UploadLogMenuOpenedEvent inEvent)
        {
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log("[LoginCanvasController::OnViewerModeUiOrientationChangeEvent] orientation:" + theEvent.uiOrientation);
            // HandleUiOrientationChange reads the orientation from VRMeeting2DMenuManager, not
            // from the event.
            HandleUiOrientationChange();
        }

        public void SetAccountUnderlineColor(bool isErrorColor)
        {
            loginCanvasView.SetAccountUnderlineColor(isErrorColor);
        }

        public void OnLoginButtonClicked()
        {
            Debug.Log("[LoginCanvasController::OnLoginButtonClicked]");
            // Hiding the button also stops Update from resending on Enter, until an error event or
            // OnDisable shows the button again.
            CurrentLoginBtn.SetActive(false);
            CurrentLoadingIcon.SetActive(true);
            CurrentErrMsg.text = "";
            CommonComponent.EventBus.TriggerEvent(new UserLoginEvent(CurrentInputId.text, CurrentInputPassword.text, isKeepAccount));
        }

        public void OnKeepAccount(bool isKeep)
        {
            Debug.Log("[LoginCanvasController::OnKeepAccount] isKeep:" + isKeep);
            isKeepAccount = isKeep;
        }

        public void OnSelectInputField(int index)
        {
            // Index 0 is the account field; selecting it clears any error underline left by a
            // failed login.
            if (index == 0)
            {
                loginCanvasView.SetAccountUnderlineColor(false);
            }
            isSelectedInputField = true;
            loginCanvasView.OnSelectInputField(index);
        }

        public void OnDeSelectInputField(int index)
        {
            isSelectedInputField = false;
            loginCanvasView.OnDeSelectInputField(index);
            // Undoes the IME Off setting that Update applies while a desktop field has focus.
            Input.imeCompositionMode = IMECompositionMode.Auto;
        }

        public void OnUrlClicked(string url)
        {
            Application.OpenURL(url);
        }

        public void OnForgetPasswordButtonClick()
        {
            Debug.Log("[LoginCanvasController::OnForgetPasswordButtonClick]");
            Application.OpenURL(UrlUtils.ForgetPasswordUrl);
        }

        public void OnCreateNewAccountButtonClick()
        {
            Debug.Log("[LoginCanvasController::OnCreateNewAccountButtonClick]");
            Application.OpenURL(UrlUtils.GetCreateTellemexAccountUrl());
        }

        public void OnNeedHelpButtonClick()
        {
            Debug.Log("[LoginCanvasController::OnNeedHelpButtonClick]");
            SendLogUI.SetActive(true);
        }

        private void OnSendLogBack()
        {
            Debug.Log("[LoginCanvasController::OnSendLogBack]");
            SendLogUI.SetActive(false);
        }

        void Update()
        {
            // activeInHierarchy is false while the button is hidden or its layout root is
            // inactive, so Enter only logs in from the visible layout.
            if (CurrentLoginBtn.activeInHierarchy)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    OnLoginButtonClicked();
                }
            }
            // Checked each frame, but the IME mode is written only when it is not already Off.
            if (isSelectedInputField && loginCanvasView != null && loginCanvasView.IsInputFieldFocus() && Input.imeCompositionMode != IMECompositionMode.Off)
            {
                Input.imeCompositionMode = IMECompositionMode.Off;
            }
        }

        public void OnMobileSelectInputField(int index)
        {
            if (index == 0)
            {
                loginCanvasView.SetAccountUnderlineColor(false);
            }
            // Unlike the desktop path, this leaves isSelectedInputField unchanged, so Update never
            // alters IME on mobile.
            loginCanvasView.OnSelectInputField(index, 12);
        }

        public void OnMobileDeSelectInputField(int index)
        {
            loginCanvasView.OnDeSelectInputField(index, 18);
        }

        private void HandleUiOrientationChange()
        {
            // Does nothing off mobile or while the login UI is hidden. The active root is switched
            // to match orientation before text is copied into the newly current fields.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone && IsUiVisible())
            {
                SetOrientationGameObjectActive(uiPortraitRoot, uiLandscapeRoot, true);
                if (VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait)
                {
                    portraitTellemexId.text = landscapeTellemexId.text;
                    portraitPassword.text = landscapePassword.text;
                    portraitErrMsg.text = landscapeErrMsg.text;
                    return;
                }
                // For example, text typed in portrait followed by a turn to landscape takes this
                // branch, and the id, password and error text move into the landscape fields.
                landscapeTellemexId.text = portraitTellemexId.text;
                landscapePassword.text = portraitPassword.text;
                landscapeErrMsg.text = portraitErrMsg.text;
            }
        }

        private void SetOrientationGameObjectActive(GameObject portraitObj, GameObject landscapeObj, bool value)
        {
            bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
            // Showing activates exactly one of the two objects according to orientation; hiding
            // deactivates both.
            if (value)
            {
                SetGameObjectActive(portraitObj, isPortrait);
                SetGameObjectActive(landscapeObj, !isPortrait);
                return;
            }
            SetGameObjectActive(portraitObj, false);
            SetGameObjectActive(landscapeObj, false);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Unassigned objects are ignored, and SetActive is called only when the state actually
            // changes.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
