/*
 * Handles the app user's account sign-in, periodic token refresh, sign-out and device
 * registration, and owns the dialogs these flows show. There are three sign-in routes: mail and
 * password from the login menu, an auth code from the web-view menu, and
 * SocialManager.SigninByTellemexUser. Each result callback copies token, name, location and org
 * data into VRMeetingDataManager's profile and fetches the public id, and then AfterSignIn or
 * AfterTellemexSignIn raises the sign-in events. Two coroutines poll the ScheduleRetryLogin and
 * ScheduleRefreshToken flags and stop when IsDestroy is set. App pause stops both coroutines, and
 * resume refreshes the token. Menus are built lazily on first use and reused, while device
 * registration, paid-type lookup and display-name checks run as separate request chains with small
 * bounded retry counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Dialog;
using VRMeeting.AgoraRtm;
using VRMeeting.AddressBook;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.ViverseHome.Events;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.SpawnLocation;

namespace VRMeeting
{
    /// <summary>
    /// Expected once in the scene on an active GameObject; the static instance property locates it
    /// by a type search and caches it.
    /// </summary>
    public class VRMeetingUserLoginManager : MonoBehaviour
    {
        private enum ReturnVal
        {
            Success = 0,
            Failed_TokenExpired
        }

        /// <summary>
        /// Invoked by AfterSignIn and AfterTellemexSignIn after the profile fields are assigned and
        /// before the sign-in events are raised, so subscribers already see the new token, name and
        /// location in VRMeetingDataManager.
        /// </summary>
        public System.Action ConfirmedLoginCallback { get; set; }
        /// <summary>
        /// Invoked last in LogoutUser, after account sign-out, data reset and closing the logout
        /// dialog.
        /// </summary>
        public System.Action ConfirmedLogoutCallback { get; set; }
        /// <summary>
        /// Raised by OnChangeLoginAccountClicked after the select-account menu is closed and
        /// IsCheckLogin is cleared.
        /// </summary>
        public System.Action ChangeLoginAccountCallback { get; set; }
        /// <summary>
        /// Raised by OnGetUserPaidType once a paid type has been stored, either a known type or,
        /// after the retry budget runs out, Unkown; listeners read the value from
        /// UsersData.Me.UserPaidType.
        /// </summary>
        public System.Action GetUserPaidTypeCallback { get; set; }
        /// <summary>
        /// Raised at the end of DoDeviceRegisterCoroutine on every path that destruction does not
        /// cut short, including when registration ultimately fails, so it signals that the flow
        /// finished, not that it succeeded.
        /// </summary>
        public System.Action RegisterDeviceCallback { get; set; }
        public System.Action UpSellCloseButtonCallback { get; set; }

        private static VRMeetingUserLoginManager loginManager;
        /// <summary>
        /// Unity's overloaded bool test treats a destroyed component as false, so once the cached
        /// object is destroyed the next access searches the scene again. If nothing is found it
        /// logs an error and returns null, so external callers must cope with null.
        /// </summary>
        public static VRMeetingUserLoginManager instance
        {
            get
            {
                if (!loginManager)
                {
                    loginManager = FindObjectOfType(typeof(VRMeetingUserLoginManager)) as VRMeetingUserLoginManager;
                    if (!loginManager)
                    {
                        Debug.LogError("There need to be one active UserLoginManager script on a GameObject in your scene.");
                    }
                }
                return loginManager;
            }
        }

        private GameObject loginMenu;
        private Transform loginMenuTransform;
        private Menu.TellemexUserLoginMenuController tellemexLoginMenuController;
        private TellemexUserLoginWebViewMenuController tellemexLoginWebViewMenuController;

        // Logout related settings
        private GameObject logoutMenu;
        private Menu.CommonConfirmMessageMenuController confirmOrCancelMessageMenuController;

        // Upsell related settings
        private GameObject upSellMenu;
        private Menu.CommonConfirmMessageMenuController upSellMenuController;

        // MultiDevice related settings
        private GameObject kickMultipleMenu;
        private Menu.CommonConfirmMessageMenuController kickMultipleMenuController;

        // Regsiter fail warning related settings
        private GameObject registerWarningMenu;
        private Menu.CommonConfirmMessageMenuController registerWarningMenuController;

        // Common confirm message related settings
        private GameObject commonConfirmMenu;
        private Menu.CommonConfirmMessageMenuController confirmMessageMenuController;

        // Select account related settings
        private GameObject selectAccountMenu;
        private Menu.SelectAccountMenuController selectAccountMenuController;

        private GameObject waitMenu;

        private VerseHomeUI.ViverseHomeDialog MessageConfirmMenuController;

        [SerializeField]
        private Transform LoginMenuTrans;
        [SerializeField]
        private Transform LogoutMenuTrans;
        [SerializeField]
        private Transform UpSellMenuTrans;
        [SerializeField]
        private Transform CommonCofirmMenuTrans;

        /// <summary>
        /// Set to true by GoToReturnTellemexLoginState whenever a failed refresh, failed external
        /// sign-in or account suspension sends the user back; the public setter logs every change.
        /// </summary>
        private bool signOutFromSelfPersonalOffice = false;
        public bool SignOutFromSelfPersonalOffice
        {
            get
            {
                return signOutFromSelfPersonalOffice;
            }
            set
            {
                signOutFromSelfPersonalOffice = value;
                Debug.Log("[VRMeetingUserLoginManager] set SignOutFromSelfPersonalOffice : " + signOutFromSelfPersonalOffice.ToString());
            }
        }

        /// <summary>
        /// Retry budget for the mail/password sign-in. Counting from 0, OnSignin schedules retries
        /// while the count is below 3, so a persistently failing sign-in is attempted 4 times (1
        /// plus 3 retries, each 2 seconds apart) before the network error text is shown.
        /// </summary>
        private int loginMaxRetryCount = 3;
        private int loginRetryCount = 0;

        /// <summary>
        /// Paid-type lookups retry while the count is not above 2. Starting at 0, an Unknown answer
        /// raises the count to 1, 2 and 3, and the fourth answer is stored even if Unknown, so at
        /// most 4 requests are made, one second apart.
        /// </summary>
        private readonly int MAX_RETRY_PAID_COUNT = 2;
        private int getPaidTypeRetryCount = 0;
        /// <summary>
        /// For both the register and the get-list chains, the counter is pre-incremented before
        /// comparison, so a value of 2 means two requests in total: the first failure (count 1)
        /// retries once, and the second (count 2) ends the chain.
        /// </summary>
        private readonly int MAX_REGISTER_DEVICE_COUNT = 2;
        private readonly int MAX_GET_REGISTER_DEVICE_COUNT = 2;
        /// <summary>
        /// Completion flags that the async request callbacks set and DoDeviceRegisterCoroutine
        /// polls each frame; the coroutine resets them at its start. Both complete flags also turn
        /// true after the retries are exhausted, so only isRegisterDeviceSuccess tells the outcome.
        /// </summary>
        private bool isGetDeviceRegisterComplete = false;
        private bool isRegisterDeviceComplete = false;
        private bool isRegisterDeviceSuccess = false;
        /// <summary>
        /// Gates the wait in DoDeviceRegisterCoroutine: OpenKickMultipleDeviceMenu sets it false,
        /// and closing that menu sets it true again.
        /// </summary>
        private bool isKickDeviceMenuClosed = false;

        /// <summary>
        /// Last device list returned by GetRegisterDevices or GetRegisterDevicesWithCb.
        /// Delete-device callbacks clear it, and DoDeviceRegisterCoroutine watches for that
        /// clearing to tell when the delete request has answered.
        /// </summary>
        private List<RegisterDeviceData> regDevicesList;
        /// <summary>
        /// Built in Start from BusinessProfileUtils; its SN is compared against the server list and
        /// used as the key for deleting this device's registration, so Start must have run before
        /// OnQuit, LogoutUser or any registration call.
        /// </summary>
        private RegisterDeviceData userDeviceData;

        /// <summary>
        /// Inspector switch: when set, OnRefreshToken takes the failure branch even after a
        /// successful refresh.
        /// </summary>
        [SerializeField]
        private bool debugToken = false;
        /// <summary>
        /// Inspector switch: when set, LoginUserIfExpired and LoginTellemexUserIfNotChanged treat
        /// the saved login as expired and show the sign-in UI.
        /// </summary>
        [SerializeField]
        private bool debugAccount = false;
        /// <summary>
        /// Gate for OnPause: false until a login check (LoginUserIfExpired, SetAutoSigninSSO or
        /// LoginTellemexUserIfNotChanged) runs, and cleared again when the user chooses to change
        /// account.
        /// </summary>
        private bool IsCheckLogin = false;

        private const string LOCAL_ORG_INFO_CONFIG_FILENAME = "OrgInfoConfig.txt";
        private Coroutine loadOrgIdConfigCoroutine;

        /// <summary>
        /// Set first thing in OnDestroy; the polling loops, RetryGetUserPaidType and the
        /// device-registration waits check it and stop.
        /// </summary>
        private bool IsDestroy = false;
        /// <summary>
        /// Read by doRetryLoginPeriod. InternalLoginUser and ExternalTellemexLoginUser clear it, so
        /// a sign-in started by hand cancels a retry that is still waiting.
        /// </summary>
        private bool ScheduleRetryLogin = false;
        private Coroutine retryLoginPeriodCoroutine;
        /// <summary>
        /// Read by doRefreshTokenPeriod. AddScheduleTaskForRefreshToken sets it, and RefreshToken
        /// and LogoutUser clear it; clearing it during the 30-minute wait prevents the refresh at
        /// the end of that wait.
        /// </summary>
        private bool ScheduleRefreshToken = false;
        private Coroutine refreshTokenPeriodCoroutine;

        /// <summary>
        /// Registers pause/quit callbacks under the UserLoginManager priority and subscribes to the
        /// event bus. The refresh-failure subscription is removed in DestroyConfirmMenu, and the
        /// FTUE and stay-signin ones in OnDestroy.
        /// </summary>
        void Start()
        {
            IsCheckLogin = false;
            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.UserLoginManager, OnPause);
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.UserLoginManager, OnQuit);
            }
            EventBus.StartListeningEvent<RefreshTokenFailedDialogConfirmedEvent>(OnRefreshTokenFailedDialogConfirmed);
            EventBus.StartListeningEvent<VRMeeting.ViverseHome.Events.ViverseHomeFTUEEvent>(OnViverseHomeFTUEEvent);
            EventBus.StartListeningEvent<VRMeeting.NewLobby.Events.EnterFTUECalibrationEvent>(OnEnterFTUECalibration);
            EventBus.StartListeningEvent<VRMeeting.NewLobby.Events.ExitFTUECalibrationEvent>(OnCloseCalibrationMenu);
            EventBus.StartListeningEvent<VRMeeting.NewLobby.Events.FinishFTUECalibrationEvent>(OnFinishFTUECalibrationEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.ShowAskingStaySigninDialogueEvent>(OnShowAskingStaySigninDialogueEvent);

            // The device identity is captured once here and reused for every register and delete
            // request in this component's lifetime.
            userDeviceData = new RegisterDeviceData();
            userDeviceData.SN = BusinessProfileUtils.devId;
            userDeviceData.Name = BusinessProfileUtils.devName;
            userDeviceData.Type = BusinessProfileUtils.devType;
        }

        //LoginUI for account and password
        #region Login Menu
        private void InstantiateLoginMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Login Menu]");

            // Each part is created or looked up only while its field is still null, so every entry
            // point can call this first. The root is spawned under LoginMenuTrans at the lobby
            // dialogue pose. In VR mode the local position is replaced by a fixed offset, and the
            // resulting transform is kept in loginMenuTransform.
            if (loginMenu == null)
            {
                loginMenu = Instantiate(VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.tellemexLoginMenuPrefab, this.LoginMenuTrans);
                loginMenu.transform.localPosition = VRMeeting.NewLobby.UiGlobal.LoginDialoguePos;
                if (!CommonComponent.VRSystem.instance.IsNonVRMode)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager]: Adjust Login UI Position for VFB");
                    loginMenu.transform.localPosition = new Vector3(0, 0.4f, -0.2f);
                }
                loginMenu.transform.localEulerAngles = VRMeeting.NewLobby.UiGlobal.LoginDialogueEulerAngle;
                Debug.LogFormat("[VRMeetingUserLoginManager]: Keep login menu transform");
                loginMenuTransform = loginMenu.transform;
            }

            // The first call finds the web-view controller among the children and subscribes
            // OnWebUserSignIn. Later calls only re-show it through EnableWebLoginMenu(true), so
            // any path that re-enters this method also makes the web view visible again.
            if (tellemexLoginWebViewMenuController == null)
            {
                tellemexLoginWebViewMenuController = loginMenu.GetComponentInChildren<TellemexUserLoginWebViewMenuController>();
                tellemexLoginWebViewMenuController.OnWebUserSignInCallback += OnWebUserSignIn;
            }
            else
            {
                instance.EnableWebLoginMenu(true);
            }

            // The mail/password controller starts closed, with OnConfirmedButtonClicked wired as
            // its confirm handler; callers open it explicitly.
            if (tellemexLoginMenuController == null)
            {
                tellemexLoginMenuController = loginMenu.GetComponent<Menu.TellemexUserLoginMenuController>();
                tellemexLoginMenuController.ConfirmedCallback += OnConfirmedButtonClicked;
                tellemexLoginMenuController.Close(null);
            }

            // Runs once per install: the PlayerPrefs key is empty only before the first non-SSO
            // call and afterwards holds a marker, so later calls skip this block. The language
            // code loaded at that moment is kept in voiceFTULanguage.
            if (!isSSOSignIn &&
                string.IsNullOrEmpty(PlayerPrefs.GetString("FirstTimeReadyLogin")))
            {
                Debug.Log("[VRMeetingUserLoginManager]:FirstTimeReadyLoginSound");
                PlayerPrefs.SetString("FirstTimeReadyLogin", "Done");
                voiceFTULanguage = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            }
        }

        /// <summary>
        /// Forwards to the login menu controller; before InstantiateLoginMenu has run, the
        /// controller is null and nothing happens.
        /// </summary>
        public void DisableLoginWebView()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::DisableLoginWebView]");
            if (tellemexLoginMenuController != null)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::DisableLoginWebView] tellemexLoginMenuController != null");
                tellemexLoginMenuController.DisableLoginWebView();
            }
        }

        /// <summary>
        /// The id, password and keep flag passed in are not used. InternalLoginUser reads them
        /// again from the controller's login model. Resetting loginRetryCount gives an attempt
        /// started by the user the full retry budget.
        /// </summary>
        private void OnConfirmedButtonClicked(string id, string password, bool isKeepId)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnConfirmedButtonClicked]");

            InstantiateLoginMenu();

            if (tellemexLoginMenuController == null)
            {
                Debug.LogError("[VRMeetingUserLoginManager::OnConfirmedButtonClicked] tellemexLoginMenuController as null");
                return;
            }
            loginRetryCount = 0;
            InternalLoginUser();
        }

        /// <summary>
        /// A false isLogin ends here with no UI change. Otherwise SocialManager exchanges the
        /// authorization code and passes its answer to OnSigninWithAuthCode.
        /// </summary>
        private void OnWebUserSignIn(bool isLogin, string authCode)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnWebUserSignIn] isLogin:{0}", isLogin);
            if (isLogin == false)
                return;

            CommonComponent.SocialManager.instance.SetLoginInfoByAuthorizeCode(authCode, OnSigninWithAuthCode);
        }

        /// <summary>
        /// Removed as a handler in OnDestroy. It resets the retry counter and starts the external
        /// sign-in; if the select-account controller is missing, the early return leaves the
        /// current screen unchanged.
        /// </summary>
        private void OnTellemexLoginButtonClicked()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexLoginButtonClicked]");

            InstantiateSelectAccountMenu();

            if (selectAccountMenuController == null)
            {
                Debug.LogError("[VRMeetingUserLoginManager::OnTellemexLoginButtonClicked] selectAccountMenuController as null");
                return;
            }

            loginRetryCount = 0;

            ExternalTellemexLoginUser();
        }

        /// <summary>
        /// Clearing IsCheckLogin makes OnPause ignore pause and resume until a new login check sets
        /// it again, so no token refresh runs on resume for the account being left.
        /// </summary>
        private void OnChangeLoginAccountClicked()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnChangeLoginAccountClicked]");

            CloseSelectAccountMenu();
            IsCheckLogin = false;
            ChangeLoginAccountCallback?.Invoke();
        }
        #endregion

        #region Select Account Menu
        private void InstantiateSelectAccountMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Select Account Menu]");
        }
        #endregion

        #region Logout Menu
        /// <summary>
        /// Builds the sign-out confirmation (with checkbox) once. Confirm runs LogoutUser and
        /// cancel runs CloseLogoutMenu, and the dialog stays closed until OpenLogoutMenu opens it.
        /// </summary>
        private void InstantiateLogoutMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Logout Menu]");
            if (logoutMenu == null)
            {

                logoutMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmOrCancelMessageMenuWithCheckBoxPrefab, this.LogoutMenuTrans);
                logoutMenu.transform.localPosition = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuPos;
                logoutMenu.transform.localEulerAngles = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuEulerAngle;
            }

            if (confirmOrCancelMessageMenuController == null)
            {
                confirmOrCancelMessageMenuController = logoutMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                confirmOrCancelMessageMenuController.SetDialogId("QuitAppAndSignOutDialog");
                confirmOrCancelMessageMenuController.SetDialogType(Dialog.VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox);
                confirmOrCancelMessageMenuController.SetApplyCheckboxValueImmediately(true);
                confirmOrCancelMessageMenuController.SetTitle("STRING_MessageMenu_Title_SignOut");
                confirmOrCancelMessageMenuController.SetMessage("STRING_MessageMenu_Message_SignOut", "");
                confirmOrCancelMessageMenuController.SetConfirmButtonText("STRING_BtnHint_SignOut");
                confirmOrCancelMessageMenuController.SetConfirmedCallback(LogoutUser);
                confirmOrCancelMessageMenuController.SetWaitSaveCompleted(true);
                confirmOrCancelMessageMenuController.SetCanceledCallback(CloseLogoutMenu);
                confirmOrCancelMessageMenuController.SetApplyCheckboxValueImmediately(false);
                confirmOrCancelMessageMenuController.Close(null);
            }
        }
        #endregion

        #region Upsell Menu
        /// <summary>
        /// Built once, with a layout chosen by the platform at the first call. WaveVR and
        /// OculusVRMobile get a single-button notice that only closes. Other platforms get
        /// confirm/cancel, where confirm opens BusinessProfileUtils.PricingPageUrl through
        /// Application.OpenURL and then closes. The choice is not revisited later, because
        /// upSellMenu is then non-null.
        /// </summary>
        private void InstantiateUpsellMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Upsell Menu]");
            if (upSellMenu == null)
            {
                if (CommonComponent.VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.WaveVR
                    || CommonComponent.VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.OculusVRMobile)
                {
                    this.upSellMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab, this.UpSellMenuTrans);
                    this.upSellMenu.transform.localPosition = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuPos;
                    this.upSellMenu.transform.localEulerAngles = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuEulerAngle;
                    this.upSellMenu.transform.localPosition = Vector3.zero;
                    upSellMenuController = upSellMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                    upSellMenuController.SetDialogType(VRMeetingDialogManager.DialogType.Confirm);
                    upSellMenuController.SetTitle("STRING_Business_Menu_Title_UpgradeAIO");
                    upSellMenuController.SetMessage("STRING_Business_Menu_Content_UpgradeAIO", "");
                    upSellMenuController.SetConfirmedCallback(CloseUpSellMenu);
                    upSellMenuController.Close(null);
                }
                else
                {
                    this.upSellMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab, this.UpSellMenuTrans);
                    this.upSellMenu.transform.localPosition = Vector3.zero;
                    upSellMenuController = upSellMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                    upSellMenuController.SetDialogType(VRMeetingDialogManager.DialogType.ConfirmCancel);
                    upSellMenuController.SetTitle("STRING_Business_Menu_Title_Upgrade");
                    upSellMenuController.SetMessage("STRING_Business_Menu_Content_Upgrade", "");
                    upSellMenuController.SetConfirmButtonText("STRING_FTUE_LoginMenu_Button_Upgrade");
                    upSellMenuController.SetCancelButtonText("STRING_MessageMenu_Btn_NotRightNow");
                    upSellMenuController.SetConfirmedCallback(() =>
                    {
                        Application.OpenURL(BusinessProfileUtils.PricingPageUrl);
                        CloseUpSellMenu();
                    });
                    upSellMenuController.SetCanceledCallback(CloseUpSellMenu);
                    upSellMenuController.Close(null);
                }
            }
        }
        #endregion

        #region Kick Multiple Menu
        /// <summary>
        /// Built once under CommonCofirmMenuTrans and set not to follow the user. Confirm closes it
        /// through CloseKickMultipleDeviceMenu, which sets isKickDeviceMenuClosed and so releases a
        /// waiting DoDeviceRegisterCoroutine.
        /// </summary>
        private void InstantiateKickMultipleMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Kick Multiple Menu]");
            if (kickMultipleMenu == null)
            {
                kickMultipleMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab, this.CommonCofirmMenuTrans);
                kickMultipleMenu.transform.localPosition = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuPos;
                kickMultipleMenu.transform.localEulerAngles = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuEulerAngle;
                kickMultipleMenuController = kickMultipleMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                kickMultipleMenuController.SetTitle("STRING_Business_Menu_Title_KickOtherDevice");
                kickMultipleMenuController.SetMessage("STRING_Business_Menu_Content_KickOtherDevice", "");
                kickMultipleMenuController.AlwaysFollowUser(false, Vector3.zero);
                kickMultipleMenuController.SetConfirmedCallback(() =>
                {
                    CloseKickMultipleDeviceMenu();
                });
                kickMultipleMenu.transform.localPosition = Vector3.zero;
                kickMultipleMenuController.Close(null);
            }
        }
        #endregion

        #region Register Warning Menu
        /// <summary>
        /// Confirming this warning closes it and then stops the application through
        /// VRMeetingErrorHandlingManager, so opening it leads to shutdown.
        /// </summary>
        private void InstantiateRegisterWarningMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Register Warning Menu]");
            if (registerWarningMenu == null)
            {
                registerWarningMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab, this.CommonCofirmMenuTrans);
                registerWarningMenu.transform.localPosition = Vector3.zero;
                registerWarningMenuController = registerWarningMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                registerWarningMenuController.SetTitle("STRING_Business_Menu_Title_RegisterDeviceFail");
                registerWarningMenuController.SetMessage("STRING_Business_Menu_Content_RegisterDeviceFail", "");
                registerWarningMenuController.SetConfirmedCallback(() =>
                {
                    CloseRegisterWarningMenu();
                    VRMeetingErrorHandlingManager.instance.StopApplication();
                });
                registerWarningMenuController.Close(null);
            }
        }
        #endregion

        #region Confirm Message Menu
        /// <summary>
        /// One shared confirm dialog that OpenConfirmMenu reuses for different notices.
        /// DestroyConfirmMenu destroys it, and the next call builds it again.
        /// </summary>
        private void InstantiateConfirmMessageMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::Instantiate Common Confirm Menu]");
            if (commonConfirmMenu == null)
            {
                commonConfirmMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab, this.CommonCofirmMenuTrans);
                commonConfirmMenu.transform.localPosition = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuPos;
                commonConfirmMenu.transform.localEulerAngles = VRMeeting.NewLobby.UiGlobal.LobbyCommonMenuEulerAngle;
            }

            if (confirmMessageMenuController == null)
            {
                confirmMessageMenuController = commonConfirmMenu.GetComponent<Menu.CommonConfirmMessageMenuController>();
                confirmMessageMenuController.Close(null);
            }
        }
        /// <summary>
        /// Each call overwrites title, message and confirm callback on the single shared dialog, so
        /// opening a second notice while one is showing replaces the first one's text and action.
        /// </summary>
        private void OpenConfirmMenu(string localizationTitle, string localizationMsg, System.Action confirmedCB)
        {
            InstantiateConfirmMessageMenu();

            if (confirmMessageMenuController == null)
            {
                Debug.LogErrorFormat("[VRMeetingUserLoginManager:OpenConfirmMenu] confirmMessageMenuController is null");
                return;
            }

            confirmMessageMenuController.SetTitle(localizationTitle);
            confirmMessageMenuController.SetMessage(localizationMsg, "");
            confirmMessageMenuController.SetConfirmedCallback(confirmedCB);
            confirmMessageMenuController.Open(null);
        }
        #endregion

        /// <summary>
        /// IsDestroy is set first so that loops and delayed calls which are not stopped here end at
        /// their next check. Then the dialogs are destroyed, both schedule coroutines stopped,
        /// controller handlers removed and the lifecycle callbacks unregistered with the same
        /// priority they were registered with.
        /// </summary>
        private void OnDestroy()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnDestory]");
            IsDestroy = true;

            DestroyConfirmMenu();
            DestroyLogoutMenu();

            if (refreshTokenPeriodCoroutine != null)
            {
                StopCoroutine(refreshTokenPeriodCoroutine);
                refreshTokenPeriodCoroutine = null;
            }

            if (retryLoginPeriodCoroutine != null)
            {
                StopCoroutine(retryLoginPeriodCoroutine);
                retryLoginPeriodCoroutine = null;
            }

            if (tellemexLoginWebViewMenuController != null)
            {
                tellemexLoginWebViewMenuController.OnWebUserSignInCallback -= OnWebUserSignIn;
                tellemexLoginWebViewMenuController = null;
            }

            if (tellemexLoginMenuController != null)
            {
                tellemexLoginMenuController.ConfirmedCallback -= OnConfirmedButtonClicked;
                tellemexLoginMenuController.Close(null);
                Destroy(tellemexLoginMenuController);
                tellemexLoginMenuController = null;
            }

            if (selectAccountMenuController != null)
            {
                selectAccountMenuController.TellemexLoginCallback -= OnTellemexLoginButtonClicked;
                selectAccountMenuController.Close(null);
                Destroy(selectAccountMenu);
                selectAccountMenuController = null;
            }

            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.UserLoginManager, OnPause);
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.UserLoginManager, OnQuit);
            }

            EventBus.StopListeningEvent<VRMeeting.ViverseHome.Events.ViverseHomeFTUEEvent>(OnViverseHomeFTUEEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.ShowAskingStaySigninDialogueEvent>(OnShowAskingStaySigninDialogueEvent);

            if (loadOrgIdConfigCoroutine != null)
            {
                StopCoroutine(loadOrgIdConfigCoroutine);
                loadOrgIdConfigCoroutine = null;
            }
        }

        /// <summary>
        /// Opens a yes/no dialog at Confirm priority. Both answers end by raising
        /// StaySigninCompleteEvent, so listeners go on with the flow whichever answer is given.
        /// </summary>
        private void OnShowAskingStaySigninDialogueEvent(VRMeeting.Events.UI.ShowAskingStaySigninDialogueEvent evt)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnShowAskingStaySigninDialogueEvent]");

            Dialog.VRMeetingDialogManager.instance.OpenDialog(
            dialogId: "StaySignin", 
            priority: Dialog.VRMeetingDialogManager.DialogPriority.Confirm,
            dialogType: Dialog.VRMeetingDialogManager.DialogType.ViverseConfirmCancel,
            titleLocaleKey: "STRING_StaySignin_Title",
            messageLocaleKey: "STRING_StaySignin_Content",
            confirmButtonLocaleKey: "STRING_MessageMenu_Btn_Yes",
            cancelButtonLocaleKey: "STRING_MessageMenu_Btn_No",
            confirmedAction: OnConfirmStaySignin,
            canceledAction: OnCancelStaySignin);
        }

        /// <summary>
        /// Yes stores the preference as the string "true" and forces the current sign-in data to be
        /// written locally.
        /// </summary>
        private void OnConfirmStaySignin()
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnConfirmStaySignin]");

            CommonComponent.SocialManager.instance.SetStaySigninPlayerPrefs("true");

            CommonComponent.SocialManager.instance.ForceSaveSigninDataToLocal();

            EventBus.TriggerEvent(new VRMeeting.Events.UI.StaySigninCompleteEvent());
        }

        /// <summary>
        /// No stores the string "false" and clears any sign-in data saved locally.
        /// </summary>
        private void OnCancelStaySignin()
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnCancelStaySignin]");

            CommonComponent.SocialManager.instance.SetStaySigninPlayerPrefs("false");

            CommonComponent.SocialManager.instance.ForceClearSigninDataFromLocal();

            EventBus.TriggerEvent(new VRMeeting.Events.UI.StaySigninCompleteEvent());
        }

        /// <summary>
        /// Uses activeInHierarchy, so the menu counts as inactive when a parent is disabled; it is
        /// false while the menu has not been created.
        /// </summary>
        private bool IsSelectAccountActive()
        {
            if (selectAccountMenu == null)
            {
                return false;
            }
            return selectAccountMenu.activeInHierarchy;
        }

        private bool IsLoginMenuActive()
        {
            if (loginMenu == null)
            {
                return false;
            }
            return loginMenu.activeInHierarchy;
        }

        /// <summary>
        /// Ignored until a login check has run. On resume with a sign-in screen showing or no
        /// access token, no refresh is made. A sign-in already retrying has its counter pushed to
        /// the maximum, so its next failure shows the error instead of retrying. Otherwise the
        /// token is refreshed at once, and success restarts the 30-minute loop. On pause both
        /// schedule coroutines stop, but the Schedule flags keep their values.
        /// </summary>
        private void OnPause(bool isPause)
        {
            if (!IsCheckLogin)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnPause] Doesn't login, skip refresh token");
                return;
            }

            if (!isPause)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnPause] Resume");
                if (IsSelectAccountActive() || IsLoginMenuActive() || SocialManager.instance.GetAccessToken() == null)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnPause] Doesn't detect access token, stop retry login if need.");
                    if (loginRetryCount > 0)
                    {
                        loginRetryCount = loginMaxRetryCount;
                    }
                    return;
                }
                else
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnPause] Access token not null, will RefreshToken");
                    RefreshToken();
                }
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnPause] Pause");
                if (refreshTokenPeriodCoroutine != null)
                {
                    StopCoroutine(refreshTokenPeriodCoroutine);
                    refreshTokenPeriodCoroutine = null;
                }

                if (retryLoginPeriodCoroutine != null)
                {
                    StopCoroutine(retryLoginPeriodCoroutine);
                    retryLoginPeriodCoroutine = null;
                }
            }
        }

        /// <summary>
        /// On app quit, asks the server to remove this device's registration; the callback only
        /// logs and clears the cached list.
        /// </summary>
        private void OnQuit()
        {
            Debug.Log("[VRMeetingUserLoginManager::OnQuit]");
            DeleteRegisterDevice();
        }

        /// <summary>
        /// Raises LoginSocialMsgMenuOpenEvent before the menu is guaranteed to exist, then makes
        /// sure it is built, open and active. LoginUser reaches this overload by passing an
        /// argument.
        /// </summary>
        private void OpenLoginMenu(string tellemexId = null)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu]");

            EventBus.TriggerEvent(new VRMeeting.Events.UI.LoginSocialMsgMenuOpenEvent(tellemexId));

            InstantiateLoginMenu();

            if (tellemexLoginMenuController != null)
            {
                tellemexLoginMenuController.Open(null);
                // Sent only when the mail/password controller exists and was just opened.
                AndroidIntentUtils.SendStopTransitionIntent();
            }

            if (!loginMenu.activeSelf)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu]: loginMenu.SetActive(true)");
                loginMenu.SetActive(true);
            }
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu]: reset login menu transform");
            loginMenu.transform.localPosition = loginMenuTransform.localPosition;
            loginMenu.transform.localRotation = loginMenuTransform.localRotation;

            // A non-empty id pre-fills the id field and turns keep-id on. Null or empty turns
            // keep-id off. For example, LoginUserIfExpired with KeepInfo set passes the saved Mail
            // here.
            if (!string.IsNullOrEmpty(tellemexId))
            {
                if (tellemexLoginMenuController != null)
                {
                    tellemexLoginMenuController.SetTellemexId(tellemexId);
                    tellemexLoginMenuController.SetKeepTellemexID(true);
                }
            }
            else
            {
                if (tellemexLoginMenuController != null)
                {
                    tellemexLoginMenuController.SetKeepTellemexID(false);
                }
            }
        }

        private void OpenSelectAccountMenu(string tellemexId = null)
        {
        }

        /// <summary>
        /// When the mail/password controller exists, only that controller is closed and the root
        /// object stays active; the root is deactivated only when the controller was never found.
        /// </summary>
        public void CloseLoginMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::CloseLoginMenu]");

            if (tellemexLoginMenuController != null)
            {
                tellemexLoginMenuController.Close(null);
                return;
            }

            // For tellemex webview menu
            if (loginMenu != null)
            {
                loginMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Unity's overloaded == reports the destroyed child controllers as null afterwards, so the
        /// next InstantiateLoginMenu spawns a new root and looks the controllers up again.
        /// </summary>
        public void DestroyLoginMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::DestroyLoginMenu]");

            if (loginMenu != null)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::DestroyLoginMenu]: destroy loginMenu");
                Destroy(loginMenu);
                loginMenu = null;
            }
        }

        /// <summary>
        /// Parameterless public overload: builds and opens the mail/password menu without raising
        /// the open event or touching position and keep-id. A call written OpenLoginMenu() with no
        /// argument binds here, because C# prefers the candidate that needs no default argument.
        /// </summary>
        public void OpenLoginMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu]");

            if (tellemexLoginMenuController == null)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu : InstantiateLoginMenu]");
                InstantiateLoginMenu();
            }


            if (tellemexLoginMenuController != null)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OpenLoginMenu : Open]");
                tellemexLoginMenuController.Open(null);
            }
        }

        /// <summary>
        /// Builds the menu if needed, so the result is null only if instantiation failed to produce
        /// a root.
        /// </summary>
        public Transform GetLoginMenuTransform()
        {
            InstantiateLoginMenu();
            return loginMenu == null ? null : loginMenu.transform;
        }

        /// <summary>
        /// Shows or hides the web-view child object; InstantiateLoginMenu calls this with true on
        /// every repeat call.
        /// </summary>
        public void EnableWebLoginMenu(bool bEnable)
        {
            Debug.Log(string.Format("[VRMeetingUserLoginManager::EnableWebLoginMenu] bEnable:{0}", bEnable));
            if (tellemexLoginWebViewMenuController != null)
            {
                tellemexLoginWebViewMenuController.gameObject.SetActive(bEnable);
            }
        }

        /// <summary>
        /// Changes the active state only when it differs from the requested one.
        /// </summary>
        public void EnableLoginMenu(bool bEnable)
        {
            Debug.Log(string.Format("[VRMeetingUserLoginManager::EnableLoginMenu] bEnable:{0}", bEnable));
            if (tellemexLoginMenuController != null)
            {
                if (tellemexLoginMenuController.gameObject.activeSelf != bEnable)
                    tellemexLoginMenuController.gameObject.SetActive(bEnable);
            }
        }

        public void OpenWaitMenuLogo()
        {
            StartCoroutine(OpenWaitMenuCoroutine());
        }

        public void CloseWaitMenuLogo()
        {
            if (waitMenu == null)
            {
                return;
            }
            waitMenu.SetActive(false);
        }

        /// <summary>
        /// Created once at a fixed world pose, not under a menu anchor. Activation waits one frame,
        /// so calling OpenWaitMenuLogo and then CloseWaitMenuLogo in the same frame still ends with
        /// the menu shown, because the deactivation runs first.
        /// </summary>
        private IEnumerator OpenWaitMenuCoroutine()
        {
            if (waitMenu == null)
            {
                waitMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.waitMenuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(180 * Vector3.up));
            }
            yield return null;
            waitMenu.SetActive(true);
        }

        public void CloseSelectAccountMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::CloseSelectAccountMenu]");
            InstantiateSelectAccountMenu();

            if (selectAccountMenuController != null)
            {
                selectAccountMenuController.Close(null);
            }
        }

        /// <summary>
        /// Passing the id, even null, binds to the private OpenLoginMenu(string) overload, which
        /// raises the open event and sets keep-id from the id.
        /// </summary>
        public void LoginUser(string tellemexId = null)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::LoginUser]");
            OpenLoginMenu(tellemexId);
        }

        public void LoginTellemexUser(string tellemexId = null)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::LoginTellemexUser]");
            OpenSelectAccountMenu(tellemexId);
        }

        /// <summary>
        /// Clears ScheduleRefreshToken first, so a 30-minute wait already under way does not
        /// trigger a second refresh; OnRefreshToken sets the flag again on success.
        /// </summary>
        public void RefreshToken()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::RefreshToken]");
            ScheduleRefreshToken = false;
            SocialManager.instance.RefreshAccessTokenAsync(OnRefreshToken);
        }

        /// <summary>
        /// Decides between the sign-in UI and reuse of the saved login. IsLastLoginExpired must
        /// fill a non-null profile, because KeepInfo is read in the log line and in the expired
        /// branch without a null check.
        /// </summary>
        public void LoginUserIfExpired()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::LoginUserIfExpired]");

            AccountProfile accountProfile = null;

            bool loginExpired = SocialManager.instance.IsLastLoginExpired(out accountProfile);
            Debug.LogFormat("[VRMeetingUserLoginManager::LoginUserIfExpired] LoginExpired:{0} debugAccount:{1} AccoutKeepInfo:{2}", loginExpired, debugAccount, accountProfile.KeepInfo);

            IsCheckLogin = true;
            // Expired, or debugAccount set: stay-signin is reset to "false" and the login menu
            // opens, pre-filled with the saved Mail only when KeepInfo is true.
            if (loginExpired || debugAccount)
            {
                SocialManager.instance.SetStaySigninPlayerPrefs("false");
                if (accountProfile.KeepInfo)
                {
                    LoginUser(accountProfile.Mail);
                }
                else
                {
                    LoginUser(null);
                }
            }
            else
            {
                // Still valid: a login type other than SSO is marked byLocalFile. AfterSignIn is
                // then called with ImmediatelyRefreshToken true, so a local-file login refreshes
                // its token right away, while an SSO login raises the success events directly.
                eLoginType type = SocialManager.instance.GetLoggedType();
                Debug.LogFormat("[VRMeetingUserLoginManager::LoginUserIfExpired]: " + type.ToString());
                // SSO will set logged type in login.
                if (type != eLoginType.bySSO)
                {
                    SocialManager.instance.SetLoggedType(eLoginType.byLocalFile);
                }

                AfterSignIn(accountProfile, true);
            }
        }

        #region ViveAIO SSO Sign In

        /// <summary>
        /// Set by both SSO entry points and not cleared in this class; once true,
        /// InstantiateLoginMenu skips the first-time marker block.
        /// </summary>
        bool isSSOSignIn = false;

        /// <summary>
        /// Resets the retry counter, marks this as SSO, enables the pause gate and starts the
        /// external sign-in, whose answer goes to OnTellemexSignin.
        /// </summary>
        public void SetAutoSigninSSO()
        {
            Debug.Log("[VRMeetingUserLoginManager]:[SetAutoSigninSSO]");

            loginRetryCount = 0;
            isSSOSignIn = true;
            IsCheckLogin = true;
            ExternalTellemexLoginUser();
        }

        #endregion

        #region VFB Compatibility - Sign In In

        /// <summary>
        /// Expired or debugAccount leads to LoginTellemexUser, which forwards to
        /// OpenSelectAccountMenu, passing the outside profile's PublicName when one was returned
        /// and null otherwise. A still-valid login runs the external sign-in directly.
        /// </summary>
        public void LoginTellemexUserIfNotChanged()
        {
            isSSOSignIn = true;

            Debug.LogFormat("[VRMeetingUserLoginManager]:[LoginTellemexUserIfNotChanged]");

            List<AccountProfile> profileList = new List<AccountProfile>();
            AccountProfile accountProfileOutside = null;
            bool joinMobileDevice = false;
            bool loginExpired = SocialManager.instance.IsLastLoginExpired(out profileList, out accountProfileOutside, out joinMobileDevice);

            IsCheckLogin = true;
            if (loginExpired || debugAccount)
            {
                if (debugAccount)
                {
                    Debug.Log("[VRMeetingUserLoginManager]:[LoginTellemexUserIfNotChanged]: DebugAccount");
                }
                else if (loginExpired)
                {
                    Debug.Log("[VRMeetingUserLoginManager]:[LoginTellemexUserIfNotChanged]: IsExpired");
                }

                if (accountProfileOutside != null)
                {
                    LoginTellemexUser(accountProfileOutside.PublicName);
                }
                else
                {
                    LoginTellemexUser(null);
                }
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager]:[LoginTellemexUserIfNotChanged]: ExternalTellemexLoginUser");
                ExternalTellemexLoginUser();
            }
        }
        #endregion

        #region Logout
        /// <summary>
        /// The backdrop shown here is hidden by CloseLogoutMenu; both happen only when the dialog
        /// controller exists.
        /// </summary>
        public void OpenLogoutMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenLogoutMenu]");

            InstantiateLogoutMenu();

            if (confirmOrCancelMessageMenuController != null)
            {
                BackdropUiManager.instance.ShowBackdropUi(BackdropUiManager.UI_TYPE.LoginLogoutConfirmMenu);
                confirmOrCancelMessageMenuController.Open(null);
            }
        }

        /// <summary>
        /// Builds the dialog first, so a close request before it was ever opened still reaches an
        /// existing controller.
        /// </summary>
        private void CloseLogoutMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::CloseLogoutMenu]");

            InstantiateLogoutMenu();

            if (confirmOrCancelMessageMenuController != null)
            {
                BackdropUiManager.instance.HideBackdropUi();
                confirmOrCancelMessageMenuController.Close(null);
            }
        }

        /// <summary>
        /// Tears down the session in order: stop the refresh schedule, drop the device
        /// registration, sign out, shut down RTM, restore the system language, reset cached user
        /// data and social sessions, close the dialog, and notify ConfirmedLogoutCallback last.
        /// </summary>
        public void LogoutUser()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::LogoutUser]");
            ScheduleRefreshToken = false;
            // The delete request is sent before AccountSignOut in the same call; its answer only
            // clears the cached device list.
            DeleteRegisterDevice();

            // For a web auth-code login, the static NeedLoginAgain flag on the web-view controller
            // is raised before sign-out.
            if (SocialManager.instance.GetLoggedType() == CommonComponent.eLoginType.byWebViewAuthCode)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::LogoutUser] byWebViewAuthCode set NeedLoginAgain to rrue");
                TellemexUserLoginWebViewMenuController.NeedLoginAgain = true;
            }
            SocialManager.instance.AccountSignOut(false);

            // For fix crash when main thread call unity UI APIs in SyncRTM thread
            if (SyncRTMManager.instance != null)
            {
                SyncRTMManager.instance.UnInit();
            }

            // The UI language goes back to the device's system language, whatever language the
            // signed-in user had.
            string realLanguageName = "";
            LanguageUtils.GetSystemLanguage(out realLanguageName);
            SmartLocalization.LanguageManager.Instance.ChangeLanguage(realLanguageName);

            Debug.LogFormat("[VRMeetingUserLoginManager::LogoutUser] Reset data in VRMeetingDataManager.");
            // Clears user data, spawn data and org fields held for the signed-out user, so the
            // next login repopulates them from scratch.
            VRMeetingDataManager.instance.Reset();
            SpawnLocationMoverGeneralDevice.ClearData();
            ResetUserOrgInfos();
            NoneVRPlayerUtils.ResetViewerCameraZoomDeltaRatio();

            // Uninit VERSE - Social
            VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.UninitFriendGraphSession();
            VRMeeting.Altatro.BusinessCommunity.VRMeetingVFBCommunityManager.instance.UninitBusinessFriendGraphSession();

            CloseLogoutMenu();

            ConfirmedLogoutCallback?.Invoke();
        }
        #endregion

        #region Upsell
        public void OpenUpSellMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenUpSellMenu]");

            this.InstantiateUpsellMenu();

            if (upSellMenuController != null)
            {
                this.upSellMenuController.Open(null);
            }
        }

        /// <summary>
        /// Builds the menu if needed and closes it only when it is active in the hierarchy, so
        /// repeated close calls do nothing.
        /// </summary>
        private void CloseUpSellMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::CloseUpSellMenu]");

            this.InstantiateUpsellMenu();

            if (upSellMenuController && upSellMenuController.gameObject.activeInHierarchy)
            {
                upSellMenuController.Close(null);
            }
        }
        #endregion

        #region KickMultipleDevice
        /// <summary>
        /// Clearing isKickDeviceMenuClosed before opening makes a DoDeviceRegisterCoroutine in its
        /// multi-device step wait until the user confirms.
        /// </summary>
        private void OpenKickMultipleDeviceMenu()
        {
            Debug.Log("[VRMeetingUserLoginManager::OpenKickMultipleDeviceMenu]");
            this.InstantiateKickMultipleMenu();
            isKickDeviceMenuClosed = false;
            if (kickMultipleMenuController != null)
            {
                kickMultipleMenuController.Open(null);
                Debug.Log("[VRMeetingUserLoginManager::OpenKickMultipleDeviceMenu] pos: " + kickMultipleMenuController.transform.localPosition.ToString());
            }
        }

        /// <summary>
        /// Sets isKickDeviceMenuClosed even if the menu was not active, so this call always
        /// releases the registration wait.
        /// </summary>
        private void CloseKickMultipleDeviceMenu()
        {
            Debug.Log("[VRMeetingUserLoginManager::CloseKickMultipleDeviceMenu]");
            this.InstantiateKickMultipleMenu();
            isKickDeviceMenuClosed = true;
            if (kickMultipleMenuController && kickMultipleMenuController.gameObject.activeInHierarchy)
            {
                kickMultipleMenuController.Close(null);
            }
        }
        #endregion

        #region Register Warning

        public void OpenRegisterWarningMenu()
        {
            Debug.Log("[VRMeetingUserLoginManager::OpenRegisterWarningMenu]");

            this.InstantiateRegisterWarningMenu();

            if (registerWarningMenuController != null)
            {
                this.registerWarningMenuController.Open(null);
            }
        }

        private void CloseRegisterWarningMenu()
        {
            Debug.Log("[VRMeetingUserLoginManager::CloseRegisterWarningMenu]");

            this.InstantiateRegisterWarningMenu();

            if (registerWarningMenuController && registerWarningMenuController.gameObject.activeInHierarchy)
            {
                registerWarningMenuController.Close(null);
            }
        }

        #endregion

        #region Account Management
        /// <summary>
        /// Stores the token as given; null or empty only adds a log line, so passing either clears
        /// the stored token.
        /// </summary>
        private void AssignToken(string token)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AssignToken]");
            if (string.IsNullOrEmpty(token))
            {
                Debug.Log("[VRMeetingUserLoginManager::AssignToken] clear token");
            }
            VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = token;
        }

        private void AssignPublicId(string id)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AssignPublicId]");
            VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId = id;
        }

        /// <summary>
        /// Only a null or empty list has an effect here: org id and name are then loaded from the
        /// local OrgInfoConfig.txt JSON. A non-empty list leaves the profile's org fields as they
        /// are.
        /// </summary>
        private void AssignOrgInfo(List<EnterpriseOrgInfo> inOrgInfo)
        {
            Debug.Log("[VRMeetingUserLoginManager::AssignOrgInfo]");

            if (inOrgInfo == null || inOrgInfo.Count <= 0)
            {
                // The load completes through a callback, so the org fields may still be empty when
                // AssignUserInfo and the sign-in events that follow it run.
                VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(LOCAL_ORG_INFO_CONFIG_FILENAME, (inConfigStr) =>
                {
                    if (!string.IsNullOrEmpty(inConfigStr))
                    {
                        OrgInfoConfig config = null;
                        // A parse error is logged and leaves config null, so the profile's org
                        // fields stay unchanged.
                        try
                        {
                            config = JsonUtility.FromJson<OrgInfoConfig>(inConfigStr);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError("[VRMeetingUserLoginManager][AssignOrgInfo] Exception when parse org info config, e : " + e.Message);
                        }

                        if (config != null)
                        {
                            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = config.OrgId;
                            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = config.OrgName;
                            Debug.Log("[VRMeetingUserLoginManager][AssignOrgInfo] Assign org id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId + ", name : " + VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Writes empty strings rather than null; it only logs when UsersData or Me is missing.
        /// </summary>
        private void ResetUserOrgInfos()
        {
            Debug.Log("[VRMeetingUserLoginManager::ResetUserOrgInfos]");
            if (VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null)
            {
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = "";
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = "";
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager::ResetUserOrgInfos] Unexpected case.");
            }
        }

        /// <summary>
        /// The raw name is kept in accountNameBRARIBEX for CheckAccountName, while the profile gets
        /// the name passed through NameUtils.RemoveParentheses.
        /// </summary>
        private void AssignPublicName(string name)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AssignPublicName]");

            accountNameBRARIBEX = name;

            VRMeetingDataManager.instance.UsersData.Me.Profile.Name = NameUtils.RemoveParentheses(name);
        }

        private void AssignLocation(string location)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AssignLocation]");
            VRMeetingDataManager.instance.UsersData.Me.Profile.Location = location;
        }

        /// <summary>
        /// Called from AfterSignIn and AfterTellemexSignIn with a profile built in the public-id
        /// callbacks or by IsLastLoginExpired. Profiles built in OnGetPublicId have no OrgList, so
        /// the org step falls back to the local config file.
        /// </summary>
        private void AssignUserInfo(AccountProfile accountProfile)
        {
            AssignToken(accountProfile.AccessToken);
            AssignOrgInfo(accountProfile.OrgList);
            AssignPublicId(accountProfile.PublicId);
            AssignPublicName(accountProfile.PublicName);
            AssignLocation(accountProfile.Location);
        }

        /// <summary>
        /// Result handler for the mail/password sign-in. Success stores the profile fields and
        /// chains to the public-id request. The named failure codes show errors in place, and any
        /// other code counts as a transient failure that is retried.
        /// </summary>
        private void OnSignin(AccountBaseResult accountBaseResult)
        {
            InstantiateLoginMenu();

            Debug.LogFormat("[VRMeetingUserLoginManager::OnSignin] ResultCode:{0} Message:{1}", accountBaseResult.nResultCode, accountBaseResult.szMsg);

            // On success the fields are stored now, and OnGetPublicId later reads token, name and
            // location back from the profile to build the AccountProfile for AfterSignIn.
            if ((int)AccountHelperRetCode.LOGIN_SUCCESSFUL == accountBaseResult.nResultCode)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnSignin] Success");

                AccountProfile accountProfile = accountBaseResult.GetResultObject() as AccountProfile;
                if (accountProfile != null)
                {
                    AssignToken(accountProfile.AccessToken);
                    AssignPublicName(accountProfile.PublicName);
                    AssignLocation(accountProfile.Location);
                    AssignOrgInfo(accountProfile.OrgList);
                }

                SocialManager.instance.GetPublicIdAsync(OnGetPublicId);
            }
            else if ((int)AccountHelperRetCode.USER_ACCOUNT_SUSPENDED == accountBaseResult.nResultCode)
            {
                // Suspended accounts close the login menu and show a notice whose confirm runs
                // GoToReturnTellemexLoginState.
                CloseLoginMenu();
                OpenAccountSuspendedNotice();
            }
            else if ((int)AccountHelperRetCode.LOGIN_WRONG_USERNAME_OR_PASSWORD == accountBaseResult.nResultCode)
            {
                // Wrong credentials only change the error text when the login menu is active;
                // otherwise the result is dropped without retry.
                if (IsLoginMenuActive())
                {
                    tellemexLoginMenuController.SetErrorMessageText(
                        "STRING_ErrorHandling_UserLogin_LoginFailedEmail",
                        accountBaseResult.nResultCode);
                }
            }
            else if ((int)AccountHelperRetCode.REFRESH_LOGIN_TOKEN_FAIL == accountBaseResult.nResultCode)
            {
                // Besides the message, this code also resets the error colour and the user-name
                // input border on the menu.
                if (IsLoginMenuActive())
                {
                    tellemexLoginMenuController.SetErrorMessageText(
                        "STRING_ErrorHandling_UserLogin_InvalidPhoneNumber",
                        accountBaseResult.nResultCode);
                    tellemexLoginMenuController.SetDefaultColorToError();
                    tellemexLoginMenuController.SetUserNameInputBorderNormal();
                }
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnSignin] Failed, retryCount:{0}", loginRetryCount);

                // Example: with the counter at 2, this failure makes it 3 and retries once more.
                // The next failure finds 3 not below 3 and shows the network error instead.
                if (loginRetryCount < loginMaxRetryCount)
                {
                    AddScheduleTaskForRetryLogin();
                }
                else
                {
                    if (IsLoginMenuActive())
                    {
                        tellemexLoginMenuController.SetErrorMessageText(
                            "STRING_ErrorHandling_Network_Exception",
                            accountBaseResult.nResultCode);
                    }
                }
            }
        }

        /// <summary>
        /// Result handler for the web auth-code sign-in. Unlike OnSignin it does not retry: on
        /// failure it salvages whatever profile fields came back and goes on only if an access
        /// token was among them.
        /// </summary>
        private void OnSigninWithAuthCode(AccountBaseResult accountBaseResult)
        {
            InstantiateLoginMenu();

            Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] ResultCode:{0} Message:{1}", accountBaseResult.nResultCode, accountBaseResult.szMsg);

            if ((int)AccountHelperRetCode.LOGIN_SUCCESSFUL == accountBaseResult.nResultCode)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] Success");

                AccountProfile accountProfile = accountBaseResult.GetResultObject() as AccountProfile;
                if (accountProfile != null)
                {
                    AssignToken(accountProfile.AccessToken);
                    AssignPublicName(accountProfile.PublicName);
                    AssignLocation(accountProfile.Location);
                    AssignOrgInfo(accountProfile.OrgList);
                }

                SocialManager.instance.GetPublicIdAsync(OnGetPublicId);
            }
            else if ((int)AccountHelperRetCode.USER_ACCOUNT_SUSPENDED == accountBaseResult.nResultCode)
            {
                CloseLoginMenu();
                OpenAccountSuspendedNotice();
            }
            else
            {
                // A failed result can still carry a profile. Non-empty fields are stored one by
                // one, and the login menu is closed either way.
                AccountProfile accountProfile = accountBaseResult.GetResultObject() as AccountProfile;
                if (accountProfile != null)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode]: failed, but accountProfile != null");
                    bool isRefresh = false;
                    if (!string.IsNullOrEmpty(accountProfile.AccessToken))
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, but get user token..");
                        AssignToken(accountProfile.AccessToken);
                        isRefresh = true;
                    }

                    if (!string.IsNullOrEmpty(accountProfile.PublicName))
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, but get user publicName..");
                        AssignPublicName(accountProfile.PublicName);
                    }

                    if (!string.IsNullOrEmpty(accountProfile.Location))
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, but get user location..");
                        AssignLocation(accountProfile.Location);
                    }

                    if (accountProfile.OrgList != null)
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, but get user orgList..");
                        AssignOrgInfo(accountProfile.OrgList);
                    }

                    CloseLoginMenu();
                    // With a token the flow continues as a success through the public-id request;
                    // without one it ends at the refresh-failure dialog.
                    if (isRefresh)
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, GetPublicIdAsync");
                        SocialManager.instance.GetPublicIdAsync(OnGetPublicId);
                    }
                    else
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] failed, OpenRefreshTokenFailedNotice");
                        OpenRefreshTokenFailedNotice();
                    }
                }
                else
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnSigninWithAuthCode] Authcode failed.. ");
                    CloseLoginMenu();
                    OpenRefreshTokenFailedNotice();
                }
            }
        }

        // After SDK has completed the login, it will call this callback
        // This callback can only trigger once.
        private void OnTellemexSignin(AccountBaseResult accountBaseResult)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexSignin]");

            Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexSignin]: ResultCode:{0} Message:{1}", accountBaseResult.nResultCode, accountBaseResult.szMsg);

            // Success stores the fields and requests the public id for OnTellemexLoginGetPublicId.
            // ExternalTellemexLoginUserCallbackEvent is raised straight after that request starts,
            // before the public id or AfterTellemexSignIn has run.
            if ((int)AccountHelperRetCode.LOGIN_SUCCESSFUL == accountBaseResult.nResultCode)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexSignin]: Success");

                AccountProfile accountProfile = accountBaseResult.GetResultObject() as AccountProfile;
                if (accountProfile != null)
                {
                    AssignToken(accountProfile.AccessToken);
                    AssignPublicName(accountProfile.PublicName);
                    AssignLocation(accountProfile.Location);
                    AssignOrgInfo(accountProfile.OrgList);
                }

                SocialManager.instance.GetPublicIdAsync(OnTellemexLoginGetPublicId);

                EventBus.TriggerEvent(new ExternalTellemexLoginUserCallbackEvent());
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexSignin] Fail");

                // On failure an SSO login also resets the stored client secret; then the login
                // type becomes notLogin and the refresh-failure dialog opens.
                if (SocialManager.instance.GetLoggedType() == eLoginType.bySSO)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexSignin] Reset client secret");
                    ViverseHomeLoginAuthInfo.ResetClientSecret();
                }
                
                SocialManager.instance.SetLoggedType(eLoginType.notLogin);

                OpenRefreshTokenFailedNotice();
            }
        }
        #endregion

        /// <summary>
        /// Checks the flag once per frame. When it is set, the loop waits 2 seconds and checks
        /// again, so clearing the flag during the wait cancels that retry. InternalLoginUser clears
        /// the flag, so each scheduling yields one attempt.
        /// </summary>
        private IEnumerator doRetryLoginPeriod()
        {
            while (!IsDestroy)
            {
                yield return null;
                if (ScheduleRetryLogin)
                {
                    yield return waitTwoSeconds;
                    if (ScheduleRetryLogin)
                    {
                        InternalLoginUser();
                    }
                }
            }
        }

        /// <summary>
        /// Each call uses up one retry and sets the flag. The coroutine is started only if none is
        /// running, and it keeps running after the retry.
        /// </summary>
        private void AddScheduleTaskForRetryLogin()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AddScheduleTaskForRetryLogin]");
            loginRetryCount++;
            ScheduleRetryLogin = true;
            if (retryLoginPeriodCoroutine == null)
            {
                retryLoginPeriodCoroutine = StartCoroutine(doRetryLoginPeriod());
            }
        }

        private void InternalLoginUser()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::InternalLoginUser]");

            InstantiateLoginMenu(); // must, could be call in the future.
            ScheduleRetryLogin = false;
            // Credentials and the keep-id choice come from the menu's current model, so a retry
            // reuses whatever is still typed in the menu.
            Menu.TellemexLoginMenuModel tellemexLoginMenuModel = tellemexLoginMenuController.GetLoginModel();

            SocialManager.instance.SigninByMailAsync(tellemexLoginMenuModel.TellemexId, tellemexLoginMenuModel.Password, OnSignin, tellemexLoginMenuModel.IsKeepTellemexId);
        }

        /// <summary>
        /// Clears any pending mail/password retry before starting, so the two routes do not both
        /// fire.
        /// </summary>
        public void ExternalTellemexLoginUser()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager]:[ExternalTellemexLoginUser]");

            ScheduleRetryLogin = false;
            SocialManager.instance.SigninByTellemexUser(OnTellemexSignin);
        }

        /// <summary>
        /// Rebuilds a profile from the values OnSignin or OnSigninWithAuthCode stored plus the
        /// fetched public id. OrgList stays null, so AssignOrgInfo reloads the local org config,
        /// and AfterSignIn runs with ImmediatelyRefreshToken false.
        /// </summary>
        private void OnGetPublicId(AccountBaseResult accountBaseResult)
        {
            InstantiateLoginMenu();

            string publicId = accountBaseResult.GetResultObject() as string;
            Debug.LogFormat("[VRMeetingUserLoginManager::OnGetPublicId] ResultCode: {0}, ResultObj: {1}", accountBaseResult.nResultCode, publicId);

            if ((int)AccountHelperRetCode.LOGIN_SUCCESSFUL == accountBaseResult.nResultCode)
            {
                AccountProfile accountProfile = new AccountProfile();
                accountProfile.AccessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                accountProfile.PublicName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                accountProfile.PublicId = publicId;
                accountProfile.Location = VRMeetingDataManager.instance.UsersData.Me.Profile.Location;

                AfterSignIn(accountProfile);
            }
            else
            {
                if (IsLoginMenuActive())
                {
                    tellemexLoginMenuController.SetErrorMessageText(
                        "STRING_ErrorHandling_UserLogin_LoginFailedEmail",
                        accountBaseResult.nResultCode);
                }
            }
        }

        /// <summary>
        /// External-route counterpart of OnGetPublicId. Success closes the select-account menu and
        /// finishes through AfterTellemexSignIn; any other code opens the refresh-failure dialog
        /// instead of a menu error.
        /// </summary>
        private void OnTellemexLoginGetPublicId(AccountBaseResult accountBaseResult)
        {
            string publicId = accountBaseResult.GetResultObject() as string;
            Debug.LogFormat("[VRMeetingUserLoginManager::OnTellemexLoginGetPublicId] ResultCode: {0}, ResultObj: {1}", accountBaseResult.nResultCode, publicId);

            if ((int)AccountHelperRetCode.LOGIN_SUCCESSFUL == accountBaseResult.nResultCode)
            {
                AccountProfile accountProfile = new AccountProfile();
                accountProfile.AccessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
                accountProfile.PublicName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                accountProfile.PublicId = publicId;
                accountProfile.Location = VRMeetingDataManager.instance.UsersData.Me.Profile.Location;

                CloseSelectAccountMenu();
                AfterTellemexSignIn(accountProfile);
            }
            else
            {
                OpenRefreshTokenFailedNotice();
            }
        }

        /// <summary>
        /// Stores the profile, notifies ConfirmedLoginCallback, then branches on the login type
        /// SocialManager reports.
        /// </summary>
        private void AfterSignIn(AccountProfile accountProfile, bool ImmediatelyRefreshToken = false)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn]");
            Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn] ImmediatelyRefreshToken: {0}", ImmediatelyRefreshToken);
            AssignUserInfo(accountProfile);

            ConfirmedLoginCallback?.Invoke();

            // Local-file logins still need a live token. With the immediate flag they refresh now
            // and get their events from OnRefreshToken. Without it they raise SigninSuccessEvent
            // and first refresh after 30 minutes. Other login types raise both success events at
            // once.
            if (SocialManager.instance.GetLoggedType() == eLoginType.byLocalFile)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn] eLoginType.byLocalFile");
                if (ImmediatelyRefreshToken)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn] RefreshToken");
                    RefreshToken();
                }
                else
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn] AddScheduleTaskForRefreshToken");
                    EventBus.TriggerEvent(new SigninSuccessEvent());
                    AddScheduleTaskForRefreshToken();
                }
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::AfterSignIn] Signin Success");
                EventBus.TriggerEvent(new RefreshTokenSuccessEvent());
                EventBus.TriggerEvent(new SigninSuccessEvent());
            }
        }

        /// <summary>
        /// Same steps as AfterSignIn; OnTellemexLoginGetPublicId reaches it with the default false.
        /// </summary>
        private void AfterTellemexSignIn(AccountProfile accountProfile, bool ImmediatelyRefreshToken = false)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn]");
            Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn] ImmediatelyRefreshToken: {0}", ImmediatelyRefreshToken);
            AssignUserInfo(accountProfile);

            ConfirmedLoginCallback?.Invoke();

            if (SocialManager.instance.GetLoggedType() == eLoginType.byLocalFile)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn] eLoginType.byLocalFile");
                if (ImmediatelyRefreshToken)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn] RefreshToken");
                    RefreshToken();
                }
                else
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn] AddScheduleTaskForRefreshToken");
                    EventBus.TriggerEvent(new SigninSuccessEvent());
                    AddScheduleTaskForRefreshToken();
                }
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::AfterTellemexSignIn] Signin Success");
                EventBus.TriggerEvent(new RefreshTokenSuccessEvent());
                EventBus.TriggerEvent(new SigninSuccessEvent());
            }
        }

        /// <summary>
        /// Cached yield instructions, reused on every wait instead of allocating a new
        /// WaitForSeconds each time.
        /// </summary>
        WaitForSeconds waitTwoSeconds = new WaitForSeconds(2);
        WaitForSeconds waitHalfHour = new WaitForSeconds(30 * 60);
        /// <summary>
        /// The loop runs while the component lives. Once the flag is set it waits 30 minutes (30 *
        /// 60 seconds) and refreshes only if the flag is still set. RefreshToken clears the flag
        /// and a successful OnRefreshToken sets it again, which gives one refresh every half hour.
        /// </summary>
        private IEnumerator doRefreshTokenPeriod()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::doRefreshTokenPeriod]");
            while (!IsDestroy)
            {
                yield return null;
                if (ScheduleRefreshToken)
                {
                    yield return waitHalfHour;
                    if (ScheduleRefreshToken)
                    {
                        Debug.LogFormat("[VRMeetingUserLoginManager::doRefreshTokenPeriod]: RefreshToken");
                        RefreshToken();
                    }
                }
            }
        }

        /// <summary>
        /// Arms the next refresh and starts the loop if it is not running; OnPause and OnDestroy
        /// stop it and set the handle to null, so a later call starts it again.
        /// </summary>
        private void AddScheduleTaskForRefreshToken()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::AddScheduleTaskForRefreshToken]");
            ScheduleRefreshToken = true;
            if (refreshTokenPeriodCoroutine == null)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::AddScheduleTaskForRefreshToken]: doRefreshTokenPeriod");
                refreshTokenPeriodCoroutine = StartCoroutine(doRefreshTokenPeriod());
            }
        }

        /// <summary>
        /// Success needs TASK_SUCCESS and debugToken off. It stores the new token, raises both
        /// success events and arms the next 30-minute refresh; failure does not arm it.
        /// </summary>
        private void OnRefreshToken(AccountBaseResult accountBaseResult)
        {
            InstantiateLoginMenu();
            string token = accountBaseResult.GetResultObject() as string;
            Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] ResultCode:{0}, HasToken:{1} debugToken:{2}", accountBaseResult.nResultCode, !string.IsNullOrEmpty(token), debugToken);

            if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode && !debugToken)
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] SocialManager Get token success");
                AssignToken(accountBaseResult.GetResultObject() as string);
                EventBus.TriggerEvent(new RefreshTokenSuccessEvent());
                EventBus.TriggerEvent(new SigninSuccessEvent());
                AddScheduleTaskForRefreshToken();
            }
            else
            {
                Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] SocialManager Get token failed:{0}", accountBaseResult.nResultCode);

                // A failed refresh of a local-file login turns stay-signin off.
                if (SocialManager.instance.GetLoggedType() == eLoginType.byLocalFile)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] eLoginType.byLocalFile: Clean PlayerPrefs Setting");
                    SocialManager.instance.SetStaySigninPlayerPrefs("false");
                }

                // The failure is reported in exactly one place: the login menu error text if that
                // menu is active, otherwise RefreshTokenFailedEvent while in a room, otherwise the
                // refresh-failure dialog.
                if (IsLoginMenuActive())
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] SetErrorMessageText");
                    tellemexLoginMenuController.SetErrorMessageText(
                        "STRING_ErrorHandling_UserLogin_LoginFailedEmail",
                        accountBaseResult.nResultCode);
                }
                else if (Multiplayer.VRMeetingMultiplayerManager.instance.IsInRoom())
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] RefreshTokenFailedEvent");
                    EventBus.TriggerEvent(new RefreshTokenFailedEvent());
                }
                else
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] OpenRefreshTokenFailedNotice");
                    OpenRefreshTokenFailedNotice(false);
                }

                // Telemetry is sent only for login types other than local file.
                if (SocialManager.instance.GetLoggedType() != eLoginType.byLocalFile)
                {
                    Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshToken] Send telemetry of failed to refresh token for non-local file case.");
                    EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryRefreshAccountTokenFailedEvent());
                }
            }
        }

        /// <summary>
        /// Answer to the refresh-failure dialog raised from elsewhere through the event bus; it
        /// leads to the same reset as confirming the local notice.
        /// </summary>
        private void OnRefreshTokenFailedDialogConfirmed(RefreshTokenFailedDialogConfirmedEvent eventArg)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OnRefreshTokenFailedDialogConfirmed]");

            GoToReturnTellemexLoginState();
        }

        /// <summary>
        /// Resets the retry counter so each call starts a fresh budget of up to 4 requests.
        /// </summary>
        public void GerUserPaidType() 
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::GerUserPaidType]");

            getPaidTypeRetryCount = 0;

            SocialManager.instance.GetUserPaidTypeAsync(OnGetUserPaidType);
        }

        /// <summary>
        /// A non-success code or a null result leaves paidType as Unkown, and Unkown triggers the
        /// retry path until the budget is spent. A known type is stored and reported on the first
        /// answer.
        /// </summary>
        private void OnGetUserPaidType(AccountBaseResult accountBaseResult)
        {
            Debug.Log("[VRMeetingUserLoginManager::OnGetUserPaidType] ResultCode:" + accountBaseResult.nResultCode.ToString());
            ESyncPaidType paidType = ESyncPaidType.Unkown;
            if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode)
            {
                if (accountBaseResult.GetResultObject() != null)
                {
                    // This cast unboxes, so the result object must be a boxed ESyncPaidType or its
                    // underlying integer type.
                    paidType = (ESyncPaidType)accountBaseResult.GetResultObject();
                }
                else
                {
                    Debug.LogError("[VRMeetingUserLoginManager::OnGetUserPaidType] Unexpect case, result obj is null");
                    paidType = ESyncPaidType.Unkown;
                }
            }

            if ((getPaidTypeRetryCount > MAX_RETRY_PAID_COUNT)
                || (ESyncPaidType.Unkown != paidType))
            {
                VRMeetingDataManager.instance.UsersData.Me.UserPaidType = paidType;
                GetUserPaidTypeCallback?.Invoke();
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager::OnGetUserPaidType] Unexpect case, retry get paid type again.");
                getPaidTypeRetryCount++;
                // Invoke calls the method by name after one second; RetryGetUserPaidType checks
                // IsDestroy before sending the request.
                Invoke("RetryGetUserPaidType", 1);
            }
        }

        private void RetryGetUserPaidType()
        {
            if (!IsDestroy)
            {
                Debug.Log("[VRMeetingUserLoginManager::RetryGetUserPaidType] Count:" + getPaidTypeRetryCount.ToString());
                SocialManager.instance.GetUserPaidTypeAsync(OnGetUserPaidType);
            }
        }

        public void DoDeviceRegister()
        {
            Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegister]");
            StartCoroutine(DoDeviceRegisterCoroutine());
        }

        /// <summary>
        /// Resets all flags, waits one frame, then fetches the device list and polls each frame
        /// until it completes. If this device is already listed, it reports and stops. If other
        /// devices are listed, it removes the first one and then registers this device.
        /// RegisterDeviceCallback fires on both register outcomes.
        /// </summary>
        private IEnumerator DoDeviceRegisterCoroutine()
        {
            isGetDeviceRegisterComplete = false;
            isRegisterDeviceComplete = false;
            isRegisterDeviceSuccess = false;
            // Starts as closed, so the multi-device wait below passes straight through unless
            // OpenKickMultipleDeviceMenu was called meanwhile.
            isKickDeviceMenuClosed = true;
            yield return null;
            GetRegisterDevices();
            while (!IsDestroy && !isGetDeviceRegisterComplete)
            {
                yield return null;
            }
            Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Get registerd device list complete.");

            if (!IsDestroy)
            {
                if (IsCurrentDeviceRegisted())
                {
                    Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Detect same device, skip register flow.");
                    RegisterDeviceCallback?.Invoke();
                    yield break;
                }

                // Reached only when this device is not in the list, so any non-empty list counts
                // as other devices. Example: list [A, B] with this device C: A is deleted and B
                // stays.
                if (IsOtherDeviceRegister())
                {
                    Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Detect multiple device, pop-up warning dialog");
                    while (!IsDestroy && !isKickDeviceMenuClosed)
                    {
                        yield return null;
                    }

                    if (regDevicesList != null && regDevicesList.Count > 0 && regDevicesList[0] != null)
                    {
                        // Delete old registered device
                        Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Try to remove old register device Start.");
                        // Waits until the delete callback clears the list, or 5 seconds of game
                        // time, whichever comes first; registration then proceeds whatever the
                        // delete result.
                        float tempTime = Time.time;
                        SocialManager.instance.DeleteDeviceAsync(regDevicesList[0].SN, (AccountBaseResult result) =>
                        {
                            Debug.Log("[VRMeetingUserLoginManager::OnDeleteOldRegisterDeviceCallback] ResultCode:" + result.nResultCode.ToString());
                            if (regDevicesList != null)
                            {
                                regDevicesList.Clear();
                            }
                        });

                        while (regDevicesList != null &&
                            regDevicesList.Count != 0 &&
                            ((Time.time - tempTime) < 5))
                        {
                            yield return null;
                        }
                        Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Try to remove old register device End.");
                    }
                }

                // Registration is sent in every non-destroyed case that gets past the
                // already-registered check, including when the list fetch failed and
                // regDevicesList is null.
                RegisterCurrentDevice();
                while (!IsDestroy && !isRegisterDeviceComplete)
                {
                    yield return null;
                }
                Debug.Log("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Register current device complete.");

                if (isRegisterDeviceSuccess)
                {
                    RegisterDeviceCallback?.Invoke();
                }
                else
                {
                    Debug.LogError("[VRMeetingUserLoginManager::DoDeviceRegisterCoroutine] Can't register device.");
                    RegisterDeviceCallback?.Invoke();
                }
            }
        }

        /// <summary>
        /// Example: the first request fails, retryCount becomes 1, and 1 is below 2, so it retries
        /// with 1. That second request fails, the count reaches 2 and the chain ends with the
        /// complete flag set and the list unchanged.
        /// </summary>
        private void GetRegisterDevices(int retryCount = 0)
        {
            Debug.Log("[VRMeetingUserLoginManager::GetRegisterDevices] retryCount:" + retryCount.ToString());
            SocialManager.instance.GetRegisterDeviceListAsync((AccountBaseResult accountBaseResult) =>
            {
                Debug.Log("[VRMeetingUserLoginManager::GetRegisterDevices] get device result:" + accountBaseResult.nResultCode.ToString());
                if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode)
                {
                    isGetDeviceRegisterComplete = true;
                    // A successful answer with a null result keeps the previously cached list.
                    if (accountBaseResult.GetResultObject() != null)
                    {
                        regDevicesList = accountBaseResult.GetResultObject() as List<RegisterDeviceData>;
                    }
                }
                else
                {
                    if ((++retryCount) < MAX_GET_REGISTER_DEVICE_COUNT)
                    {
                        GetRegisterDevices(retryCount++);
                    }
                    else
                    {
                        isGetDeviceRegisterComplete = true;
                    }
                }
            });
        }

        /// <summary>
        /// Same fetch and retry rule as GetRegisterDevices, and it also sets the shared complete
        /// flag. inCb receives the cached list on both outcomes, so after failed retries it gets
        /// the earlier list or null.
        /// </summary>
        public void GetRegisterDevicesWithCb(int retryCount = 0, System.Action<object> inCb = null)
        {
            Debug.Log("[VRMeetingUserLoginManager::GetRegisterDevicesWithCb] retryCount:" + retryCount.ToString());
            SocialManager.instance.GetRegisterDeviceListAsync((AccountBaseResult accountBaseResult) =>
            {
                Debug.Log("[VRMeetingUserLoginManager::GetRegisterDevicesWithCb] get device result:" + accountBaseResult.nResultCode.ToString());
                if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode)
                {
                    isGetDeviceRegisterComplete = true;
                    if (accountBaseResult.GetResultObject() != null)
                    {
                        regDevicesList = accountBaseResult.GetResultObject() as List<RegisterDeviceData>;
                    }

                    inCb?.Invoke(regDevicesList);
                }
                else
                {
                    if ((++retryCount) < MAX_GET_REGISTER_DEVICE_COUNT)
                    {
                        GetRegisterDevicesWithCb(retryCount++, inCb);
                    }
                    else
                    {
                        isGetDeviceRegisterComplete = true;
                        inCb?.Invoke(regDevicesList);
                    }
                }
            });
        }

        /// <summary>
        /// Same register and retry rule as RegisterCurrentDevice, also setting the flags
        /// DoDeviceRegisterCoroutine polls. inCb receives the last result code once: on success, or
        /// after the second failure.
        /// </summary>
        public void RegisterCurrentDeviceWithCb(int retryCount = 0, CallbackDefs.ObjDelegate inCb = null)
        {
            Debug.Log("[VRMeetingUserLoginManager::RegisterCurrentDeviceWithCb] retryCount:" + retryCount.ToString());

            SocialManager.instance.RegisterDeviceAsync(userDeviceData, (AccountBaseResult accountBaseResult) =>
            {
                // The unauthorized flag on WebRequestManager is reset on every register response,
                // success or failure.
                CommonComponent.ManagerComponent<WebRequestManager>.Instance.IsUnAuthorized = false;

                Debug.Log("[VRMeetingUserLoginManager::RegisterCurrentDeviceWithCb] register device result:" + accountBaseResult.nResultCode.ToString());
                if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode)
                {
                    isRegisterDeviceComplete = true;
                    isRegisterDeviceSuccess = true;

                    inCb?.Invoke(accountBaseResult.nResultCode);
                }
                else
                {
                    if ((++retryCount) < MAX_REGISTER_DEVICE_COUNT)
                    {
                        RegisterCurrentDeviceWithCb(retryCount++, inCb);
                    }
                    else
                    {
                        isRegisterDeviceComplete = true;
                        inCb?.Invoke(accountBaseResult.nResultCode);
                    }
                }
            });
        }

        /// <summary>
        /// Two attempts at most. The complete flag is set after success or after the second
        /// failure, and only success sets isRegisterDeviceSuccess.
        /// </summary>
        private void RegisterCurrentDevice(int retryCount = 0)
        {
            Debug.Log("[VRMeetingUserLoginManager::RegisterCurrentDevice] retryCount:" + retryCount.ToString());

            SocialManager.instance.RegisterDeviceAsync(userDeviceData, (AccountBaseResult accountBaseResult) =>
            {
                CommonComponent.ManagerComponent<WebRequestManager>.Instance.IsUnAuthorized = false;

                Debug.Log("[VRMeetingUserLoginManager::RegisterCurrentDevice] register device result:" + accountBaseResult.nResultCode.ToString());
                if ((int)AccountHelperRetCode.TASK_SUCCESS == accountBaseResult.nResultCode)
                {
                    isRegisterDeviceComplete = true;
                    isRegisterDeviceSuccess = true;
                }
                else
                {
                    if ((++retryCount) < MAX_REGISTER_DEVICE_COUNT)
                    {
                        RegisterCurrentDevice(retryCount++);
                    }
                    else
                    {
                        isRegisterDeviceComplete = true;
                    }
                }
            });
        }

        /// <summary>
        /// True when this device's SN appears anywhere in the cached list; false for a null or
        /// empty list.
        /// </summary>
        private bool IsCurrentDeviceRegisted()
        {
            if (regDevicesList != null)
            {
                for (int i = 0; i < regDevicesList.Count; i++)
                {
                    if (userDeviceData.SN == regDevicesList[i].SN)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any entry's SN differs from this device's, so a list holding this device
        /// and another one also counts.
        /// </summary>
        private bool IsOtherDeviceRegister()
        {
            if (regDevicesList != null)
            {
                for (int i = 0; i < regDevicesList.Count; i++)
                {
                    if (userDeviceData.SN != regDevicesList[i].SN)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes by this device's SN. The callback clears the cached list whatever the result
        /// code.
        /// </summary>
        private void DeleteRegisterDevice()
        {
            Debug.Log("[VRMeetingUserLoginManager::DeleteRegisterDevice]");
            SocialManager.instance.DeleteDeviceAsync(userDeviceData.SN, (AccountBaseResult result) => 
            {
                Debug.Log("[VRMeetingUserLoginManager::OnDeleteCurrentRegisterDeviceCallback] ResultCode:" + result.nResultCode.ToString());
                if (regDevicesList != null)
                {
                    regDevicesList.Clear();
                }
            });
        }

        #region Tellemex Login

        /// <summary>
        /// Common end of failed refresh, failed external sign-in and account suspension. With a
        /// fast-pass ticket the app is stopped. Otherwise all dialogs close and a state change is
        /// requested: to RoomDisconnectionState from an online room, or to DetermineNextRoomState
        /// from any other state.
        /// </summary>
        private void GoToReturnTellemexLoginState()
        {
            Debug.Log("[VRMeetingUserLoginManager:GoToReturnTellemexLoginState]");
            SignOutFromSelfPersonalOffice = true;
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingErrorHandlingManager.instance.StopApplication();
                return;
            }
            VRMeetingDialogManager.instance.CloseAllDialog();
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.LeaveRoomCauseEvent(VRMeeting.Events.TelemetryEvents.LeaveRoomCauseEvent.LeaveRoomCause.SignOut));
            EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuItemSelectEvent());
            if (VRMeetingStateManager.instance.GetCurStateId() == (int)VRMeetingStateEnum.OnlineRoomState)
            {
                Debug.Log("[VRMeetingUserLoginManager:GoToReturnTellemexLoginState]: Go RoomDisconnectionState");
                EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager:GoToReturnTellemexLoginState]: Go DetermineNextRoomState");
                EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.DetermineNextRoomState));
            }
            // Cleared after the state-change event is raised, so handlers that run synchronously
            // on that event still see the old user info and meetings data.
            VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = null;
            CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ClearMeetingsData();
        }

        /// <summary>
        /// The shared dialog is reset to the local origin with identity rotation and unit scale
        /// before opening, overriding the pose it was built with, and shows no title.
        /// </summary>
        private void OpenAccountSuspendedNotice()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenAccountSuspendedNotice]");
            InstantiateConfirmMessageMenu();
            commonConfirmMenu.transform.localPosition = Vector3.zero;
            commonConfirmMenu.transform.localRotation = Quaternion.identity;
            commonConfirmMenu.transform.localScale = Vector3.one;
            OpenConfirmMenu("", "STRING_ErrorHandling_UserLogin_AccountSuspended", GoToReturnTellemexLoginState);
        }

        /// <summary>
        /// Opens an Error-priority single-button dialog through VRMeetingDialogManager, independent
        /// of the shared confirm menu; confirming it runs GoToReturnTellemexLoginState.
        /// </summary>
        private void OpenRefreshTokenFailedNotice(bool beforeLogin = true)
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenRefreshTokenFailedNotice]");

            VRMeetingDialogManager.instance.OpenDialog(
                dialogId: "FailedRefreshTokenDialog",
                priority: VRMeetingDialogManager.DialogPriority.Error,
                dialogType: Dialog.VRMeetingDialogManager.DialogType.ViverseConfirm,
                messageBoxTitleLocalizationKey: "",
                messageBoxContentLocalizationKey: "STRING_ErrorHandling_UserLogin_RefreshTokenFailed",
                messageBoxConfirmButtonLocalizationKey: "STRING_MessageMenu_Btn_GotIt",
                messageBoxCancelButtonLocalizationKey: "",
                confirmButtonCallback: GoToReturnTellemexLoginState,
                cancelButtonCallback: null,
                true,
                false,
                null,
                VRMeetingDialogManager.DialogIconType.Error);

        }

        /// <summary>
        /// Also removes the refresh-failure event subscription made in Start. It is called from
        /// OnDestroy, and calling it at any other time would stop that event from being handled.
        /// </summary>
        private void DestroyConfirmMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::DestroyRefreshTokenFailedNotice]");
            EventBus.StopListeningEvent<RefreshTokenFailedDialogConfirmedEvent>(OnRefreshTokenFailedDialogConfirmed);
            if (confirmMessageMenuController != null)
            {
                confirmMessageMenuController = null;
            }

            if (commonConfirmMenu != null)
            {
                Destroy(commonConfirmMenu);
                commonConfirmMenu = null;
            }
        }

        private void DestroyLogoutMenu()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::DestroyLogoutMenu]");
            if (confirmOrCancelMessageMenuController != null)
            {
                confirmOrCancelMessageMenuController = null;
            }

            if (logoutMenu != null)
            {
                Destroy(logoutMenu);
                logoutMenu = null;
            }
        }

        #endregion

        /// <summary>
        /// Voice-over player that PlayVoice activates. Only DisableVoiceAfterDelay deactivates it;
        /// StopVoice leaves it active.
        /// </summary>
        [SerializeField]
        private VoiceOverController voiceFTU;
        private string voiceFTULanguage = "";

        /// <summary>
        /// Only avatar-creation events count. If the web view was never found, the login menu is
        /// built and opened, which also finds the web-view controller. The root is then activated,
        /// the avatar site opened, and the voice line played after a 5-second delay.
        /// </summary>
        private void OnViverseHomeFTUEEvent(ViverseHomeFTUEEvent theEvent)
        {
            Debug.Log(string.Format("[VRMeetingUserLoginManager::OnViverseHomeFTUEEvent] isCreateAvatar: {0}", theEvent.isCreateAvatar));
            if (!theEvent.isCreateAvatar)
                return;

            if (tellemexLoginWebViewMenuController == null)
            {
                InstantiateLoginMenu();
                tellemexLoginMenuController.Open(null);
                AndroidIntentUtils.SendStopTransitionIntent();
            }

            if (!loginMenu.activeSelf)
            {
                loginMenu.SetActive(true);
            }

            tellemexLoginWebViewMenuController.OpenAvatarWebSite();


            PlayVoice("FTU_CreateAvatar", 5f);
        }

        /// <summary>
        /// Hides the voice player 10 seconds after calibration finishes, whatever is still playing.
        /// </summary>
        private IEnumerator DisableVoiceAfterDelay()
        {
            yield return new WaitForSeconds(10f);
            voiceFTU.gameObject.SetActive(false);
        }

        private void PlayVoice(string sVoice, float fDelay)
        {
            voiceFTU.gameObject.SetActive(true);
            voiceFTU.PlayVoice(sVoice, fDelay);
        }

        public void StopVoice()
        {
            voiceFTU.StopVoice();
        }

        /// <summary>
        /// Calibration start plays its line after 1 second; leaving calibration stops playback, and
        /// finishing it schedules the hide.
        /// </summary>
        private void OnEnterFTUECalibration(VRMeeting.NewLobby.Events.EnterFTUECalibrationEvent inEvent)
        {
            PlayVoice("FTU_CalibtrteHeight", 1f);
        }

        private void OnCloseCalibrationMenu(VRMeeting.NewLobby.Events.ExitFTUECalibrationEvent inEvent)
        {
            StopVoice();
        }

        private void OnFinishFTUECalibrationEvent(VRMeeting.NewLobby.Events.FinishFTUECalibrationEvent inEvent)
        {
            StartCoroutine(DisableVoiceAfterDelay());
        }


        /// <summary>
        /// Kept across the async calls, so the check started by CheckVFBUserName is answered from
        /// OnCheckVFBUserInfoComplete or, after the name panel is used, from
        /// OnSetUserNameForVFBComplete. A second call replaces the stored callback.
        /// </summary>
        private System.Action<bool, string> checkVFBUserDisplayNameCallback;
        /// <summary>
        /// Looks up the signed-in account's user info. A found name is applied and reported as
        /// true. A failed request, a null result or a missing name opens the name-entry panel
        /// instead, leaving the callback to be answered later.
        /// </summary>
        public void CheckVFBUserName(System.Action<bool, string> callback)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[CheckVFBUserDisplayName]");
            checkVFBUserDisplayNameCallback = callback;

            string accId = SocialManager.instance.GetLoggedAccountId();
            Debug.Log("[VRMeetingUserLoginManager]:[CheckVFBUserDisplayName]: Account ID: " + accId);

            string[] accIdList = new string[] { accId };
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accIdList, OnCheckVFBUserInfoComplete, OnCheckVFBUserInfoFail, true);
        }

        private void OnCheckVFBUserInfoFail(ErrorResponse errorRes)
        {
            Debug.LogWarning("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoFail]: msg: " + errorRes.Msg);
            ShowInputVFBUserNamePanel();
        }

        private void OnCheckVFBUserInfoComplete(VfbUserInfos vfbUserInfos)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]");
            if (vfbUserInfos == null)
            {
                Debug.LogError("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]:Error: vfbOrgInfos is null");
                ShowInputVFBUserNamePanel();
                return;
            }

            string tempName = "";
            // Stops at the first entry matching the logged account id. That entry is stored as
            // MyVfbUserInfo even when its name is empty.
            foreach (VfbUserInfo it in vfbUserInfos.members)
            {
                if (it.acc_id == SocialManager.instance.GetLoggedAccountId())
                {
                    VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = it;
                    Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete] Set vfb user info");
                    if (string.IsNullOrEmpty(it.name))
                    {
                        break;
                    }
                    tempName = it.name;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(tempName))
            {
                Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: Got VFB User Name");
                VRMeetingDataManager.instance.UsersData.SetMyName(tempName);
                checkVFBUserDisplayNameCallback?.Invoke(true, "");
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: No VFB User Name");
                ShowInputVFBUserNamePanel();
            }
        }

        /// <summary>
        /// Marks the no-org case and tries the raw account name through the same validation as
        /// typed names. With no stored name it answers the callback with false first and then still
        /// opens the panel.
        /// </summary>
        private void CheckAccountName()
        {
            Debug.Log("[VRMeetingUserLoginManager]:[CheckAccountName]");
            isNoOrgUserInfo = true;

            if (!string.IsNullOrEmpty(accountNameBRARIBEX))
            {
                Debug.Log("[VRMeetingUserLoginManager]:[CheckAccountName]: Account Name: " + accountNameBRARIBEX);
                SetUserNameForVFB(accountNameBRARIBEX);
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager]:[CheckAccountName]: Have No Account Name");
                checkVFBUserDisplayNameCallback?.Invoke(false, "Have No User Name");

                ShowInputVFBUserNamePanel();
            }
        }

        /// <summary>
        /// Reuses the login menu for name entry: it opens the menu, hides the web view and opens
        /// the name panel 0.1 seconds later.
        /// </summary>
        private void ShowInputVFBUserNamePanel()
        {
            Debug.Log("[VRMeetingUserLoginManager]:[ShowInputVFBUserNamePanel]");
            OpenLoginMenu();

            Debug.Log("[VRMeetingUserLoginManager]:[ShowInputVFBUserNamePanel]: disable web view loading event");
            EventBus.TriggerEvent(new SelteRen.DisableWebViewLoadingEvent());
            EnableWebLoginMenu(false);

            StartCoroutine(OpenVFBUserNamePanelDelayed());
        }

        private IEnumerator OpenVFBUserNamePanelDelayed()
        {
            yield return new WaitForSeconds(0.1f);
            tellemexLoginMenuController.OpenVFBUserNamePanel();
        }

        /// <summary>
        /// Set to true only in CheckAccountName and never reset here.
        /// </summary>
        private bool isNoOrgUserInfo = false;
        public bool IsNoOrgUserInfo
        {
            get
            {
                return isNoOrgUserInfo;
            }
        }

        /// <summary>
        /// Holds the requested name until the server confirms; OnSetUserNameForVFBComplete then
        /// applies it with SetMyName.
        /// </summary>
        private string tempVFBSetName = "";
        public string TempVFBSetName
        {
            get
            {
                return tempVFBSetName;
            }
        }

        /// <summary>
        /// Checks in order, each failure reporting a reason key to the login menu: empty, longer
        /// than 30 characters, spaces only, then forbidden symbols. Only a name that passes all
        /// four is sent. For example, "Ann (HR)" fails on the parentheses, and a 31-character name
        /// fails the length check.
        /// </summary>
        public void SetUserNameForVFB(string sName)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[SetUserNameForVFB]: " + sName);

            if (string.IsNullOrEmpty(sName))
            {
                Debug.LogError("[VRMeetingUserLoginManager]:[SetUserNameForVFB]:  User name is null or empty");
                tellemexLoginMenuController.OnSetVFBDisplayNameFail("NumberLimit");
                return;
            }

            if (sName.Length > 30)
            {
                Debug.LogError("[VRMeetingUserLoginManager]:[SetUserNameForVFB]: sName.Length > 30, " + sName);
                tellemexLoginMenuController.OnSetVFBDisplayNameFail("NumberLimit");
                return;
            }

            // The name counts as blank only when every character is an ASCII space; an empty name
            // never gets here.
            bool isSpace = true;
            char[] charList = sName.ToCharArray();
            for (int i = 0; i < charList.Length; ++i)
            {
                if (charList[i].ToString() != " ")
                {
                    isSpace = false;
                    break;
                }
            }
            if (isSpace)
            {
                Debug.LogError("[VRMeetingUserLoginManager]:[SetAccountNameForVFB]: User name is all space");
                tellemexLoginMenuController.OnSetVFBDisplayNameFail("SpecialCharacter");
                return;
            }

            // The verbatim string's doubled quote stands for one double quote. The class rejects
            // square brackets, hyphen, caret, slash, both quote marks, tilde, backtick, ! @ # $ %
            // & * + = ; , braces, |, angle brackets, parentheses and colon.
            string regex = @"[\[\]\-\^/'""~`!@#$%^&*+=;,{}|<>\(\)\:]";
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(regex);
            if (rg.IsMatch(sName))
            {
                Debug.LogError("[VRMeetingUserLoginManager]:[SetAccountNameForVFB]: Special Character: " + sName);
                tellemexLoginMenuController.OnSetVFBDisplayNameFail("SpecialCharacter");
                return;
            }
            Debug.Log("[VRMeetingUserLoginManager]:[SetAccountNameForVFB]: UpdateSelfName: " + sName);

            tempVFBSetName = sName;
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.UpdateSelfName(sName, OnSetUserNameForVFBComplete, OnSetUserNameForVFBFail);
        }

        /// <summary>
        /// A null response counts as failure. Otherwise the menu is told the name succeeded, the
        /// pending name is applied, and the waiting check callback gets true.
        /// </summary>
        private void OnSetUserNameForVFBComplete(VfbResponse vfbUserInfos)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnSetUserNameForVFBComplete]");
            if (vfbUserInfos == null)
            {
                Debug.Log("[VRMeetingUserLoginManager]:[OnSetUserNameForVFBComplete]: Error Response");
                tellemexLoginMenuController.OnSetVFBDisplayNameFail("Error Response");
                return;
            }

            Debug.Log("[VRMeetingUserLoginManager]:[OnSetUserNameForVFBComplete]: " + vfbUserInfos.message);

            tellemexLoginMenuController.OnSetVFBDisplayNameComplete();
            VRMeetingDataManager.instance.UsersData.SetMyName(tempVFBSetName);

            checkVFBUserDisplayNameCallback?.Invoke(true, "");
        }

        /// <summary>
        /// Passes the server's message text through as the failure reason shown by the menu.
        /// </summary>
        private void OnSetUserNameForVFBFail(ErrorResponse errorRes)
        {
            Debug.Log("[VRMeetingUserLoginManager]:[OnSetUserNameForVFBFail]");
            tellemexLoginMenuController.OnSetVFBDisplayNameFail(errorRes.Msg);
        }

        /// <summary>
        /// Raw public name from the last AssignPublicName call, before parentheses are removed;
        /// CheckAccountName reads it.
        /// </summary>
        private string accountNameBRARIBEX = "";

        private float tempRequestDisplayNameTime = 0;
        /// <summary>
        /// Asks the address book to fetch the current user; an exception from that call is logged,
        /// and polling starts anyway.
        /// </summary>
        public void CheckUserDisplayNameId()
        {
            Debug.Log("[VRMeetingUserLoginManager]:: CheckUserDisplayNameId");
            tempRequestDisplayNameTime = 0;
            try
            {
                VRMeetingAddressBookDataManager.instance.RetrieveCurrentUser();
            }
            catch (System.SystemException e)
            {
                Debug.Log("[VRMeetingUserLoginManager]:: CheckUserDisplayNameId : ERROR : " + e.Message);
            }

            StartCoroutine(CheckUserDisplayNameIdCoroutine());
        }

        /// <summary>
        /// Polls every 0.5 seconds. The counter must exceed 10, so the timeout fires on the 21st
        /// poll at 10.5 seconds. A timeout takes the same route as a found user: close the login
        /// menu, go to avatar selection and start the loading progress.
        /// </summary>
        private IEnumerator CheckUserDisplayNameIdCoroutine()
        {
            while (!VRMeetingAddressBookDataManager.instance.IsRetrievedUser)
            {
                yield return new WaitForSeconds(.5f);
                tempRequestDisplayNameTime += 0.5f;

                if (tempRequestDisplayNameTime > 10f)
                {
                    Debug.Log("[VRMeetingUserLoginManager]:: CheckUserDisplayNameIdCoroutine : time out");
                    tempRequestDisplayNameTime = 0;
                    CloseLoginMenu();
                    EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarSelectionState));
                    EventBus.TriggerEvent(new VRMeeting.VerseHome.LoadingProgress.StartLoadingProgressEvent());
                    yield break;
                }
            }

            // Only a retrieved user reported as not found gets the display-name/ID panel; the menu
            // stays open for it.
            if (VRMeetingAddressBookDataManager.instance.IsCurrentUserNotFound)
            {
                Debug.Log("[VRMeetingUserLoginManager]:: CheckUserDisplayNameIdCoroutine : ShowUserDisplayNameIdPanel");
                ShowUserDisplayNameIdPanel();
            }
            else
            {
                Debug.Log("[VRMeetingUserLoginManager]:: CheckUserDisplayNameIdCoroutine : NewLobbyAvatarSelectionState");
                CloseLoginMenu();
                EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarSelectionState));
                EventBus.TriggerEvent(new VRMeeting.VerseHome.LoadingProgress.StartLoadingProgressEvent());
            }
        }

        /// <summary>
        /// Same pattern as the name panel: open the menu, hide the web view, and after 0.1 seconds
        /// play the prompt and open the display-name/ID panel.
        /// </summary>
        private void ShowUserDisplayNameIdPanel()
        {
            OpenLoginMenu();
            EnableWebLoginMenu(false);
            StartCoroutine(OpenUserDisplayNameIdPanelDelayed());
        }

        private IEnumerator OpenUserDisplayNameIdPanelDelayed()
        {
            yield return new WaitForSeconds(0.1f);
            PlayVoice("FTU_InputDisplayNameID", 0);
            tellemexLoginMenuController.OpenUserDisplayNameIdPanel();
        }

        /// <summary>
        /// Returns the controller's world position, not its local one; Vector3.zero while the
        /// controller is missing.
        /// </summary>
        public Vector3 GetLoginMenuPos()
        {
            return (tellemexLoginMenuController != null) ? tellemexLoginMenuController.transform.position : Vector3.zero;
        }

        public void SetLoginMenuPos(Vector3 pos)
        {
            if (tellemexLoginMenuController != null)
                tellemexLoginMenuController.transform.position = pos;
        }

        /// <summary>
        /// Uses the controller object's own activeSelf, unlike IsLoginMenuActive, which checks the
        /// root's activeInHierarchy.
        /// </summary>
        public bool IsLoginMenuVisible()
        {
            return tellemexLoginMenuController != null && tellemexLoginMenuController.gameObject != null && tellemexLoginMenuController.gameObject.activeSelf;
        }

        public bool IsLoginWebViewInitialized()
        {
            return tellemexLoginWebViewMenuController != null && tellemexLoginWebViewMenuController.GetWebView() != null && tellemexLoginWebViewMenuController.GetWebView().IsInitialized();
        }

        /// <summary>
        /// Starts two cookie clears at once. Each completion sets its flag, and whichever finishes
        /// second sees both set and calls resultCb. The individual clear results are not passed on.
        /// </summary>
        public void ClearMSSignInCookie(System.Action resultCb)
        {
            Debug.Log("[VRMeetingUserLoginManager::ClearMSSignInCookie]");
            bool bMSCleared = false;
            bool bGeneralCleared = false;

            ClearTargetCookie("login.microsoftonline.com",
                (bClearResult) =>
                {
                    bMSCleared = true;
                    if (bMSCleared && bGeneralCleared)
                    {
                        Debug.Log("[VRMeetingUserLoginManager::ClearMSSignInCookie] All cookie cleared.");
                        resultCb?.Invoke();
                    }
                });

            ClearTargetCookie("https://login.live.com/",
                (bClearResult) =>
                {
                    bGeneralCleared = true;
                    if (bMSCleared && bGeneralCleared)
                    {
                        Debug.Log("[VRMeetingUserLoginManager::ClearMSSignInCookie] All cookie cleared.");
                        resultCb?.Invoke();
                    }
                });
        }

        /// <summary>
        /// Deletes each cookie found for the URL by name, then asks for a delete of all cookies at
        /// that URL and reports that last result. With no cookies found it reports true without
        /// deleting anything.
        /// </summary>
        private async void ClearTargetCookie(string theUrl, System.Action<bool> resultCb)
        {
            // The URL is logged through SyncStringUtils.GetHideString with 10 as its length
            // argument.
            Debug.Log("[VRMeetingUserLoginManager::ClearTargetCookie] url:" + SyncStringUtils.GetHideString(theUrl, 10) + " start");
            Vuplex.WebView.Cookie[] cookies = await Vuplex.WebView.Web.CookieManager.GetCookies(theUrl, null);
            bool bResult = false;
            if (cookies != null && cookies.Length > 0)
            {
                for (int i = 0; i < cookies.Length; ++i)
                {
                    await Vuplex.WebView.Web.CookieManager.DeleteCookies(theUrl, cookies[i].Name);
                }
                bResult = await Vuplex.WebView.Web.CookieManager.DeleteCookies(theUrl, null);
            }
            else
            {
                // No target URL, done.
                Debug.Log("[VRMeetingUserLoginManager::ClearTargetCookie] url:" + SyncStringUtils.GetHideString(theUrl, 10) + ", doesn't find target url.");
                bResult = true;
            }
            Debug.Log(string.Format("[VRMeetingUserLoginManager::ClearTargetCookie] url:{0}, result:{1}", SyncStringUtils.GetHideString(theUrl, 10), bResult));
            resultCb?.Invoke(bResult);
        }

        /// <summary>
        /// Uses the stored access token. The profile name is overwritten only when the call
        /// succeeds with a non-empty name and UsersData exists, so a failure or empty name keeps
        /// the current name.
        /// </summary>
        public async void GetViverseWorldUserName()
        {
            Debug.Log("[VRMeetingAddressBookDataManager][GetViverseWorldUserName]");
            await CommonComponent.ViverseWorldHelper.GetViverseWorldUserNameAsync(VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken, (ret, displayName) =>
            {
                if (ret)
                {
                    Debug.Log(string.Format("[VRMeetingUserLoginManager][GetViverseWorldUserName][Callback] Result: {0}, display name: {1}", ret, displayName));
                    if (string.IsNullOrEmpty(displayName))
                    {
                        Debug.LogError("[VRMeetingUserLoginManager][GetViverseWorldUserName][Callback] Do not overwrite my name due to name from World is empty.");
                        return;
                    }

                    if (VRMeetingDataManager.instance.UsersData != null)
                    {
                        Debug.Log("[VRMeetingUserLoginManager][GetViverseWorldUserName][Callback] Set display name to my profile.");
                        VRMeetingDataManager.instance.UsersData.SetMyName(displayName);
                    }
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingUserLoginManager][GetViverseWorldUserName][Callback] Failed to get viverse world display name. Result: {0}", ret));
                }
            });
        }
    }
}
