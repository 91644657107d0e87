/*
 * Runs the room-entry screen shown outside a meeting. A room is chosen in one of three ways:
 * typing an id and code in the code view, picking an agenda item, or picking a business-building
 * room. Each choice fills the two input fields and the room token and scene-key fields. The join
 * then goes either straight to a portal-transit event or first through a coroutine that fetches
 * the room info and downloads the room's scene. A UI mode value controls which sub-panels are
 * shown and where error text goes. EventBus listeners, deep-link hooks, a pause callback and the
 * coroutines are set up in OnEnable and torn down in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using TMPro;
using SmartLocalization;
using VRMeeting.Events.UI;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.NewLobby.Events.UI;
using CommonComponent;
using VRMeeting.Events.PDS;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Menu;
using VRMeeting.Events.ViewerMode;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Session;
using VRMeeting.Events.WebRequest;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Extends MenuController and gets its view through the SetMenuView override. It works through
    /// child controllers for the agenda list, selfie, business building, personal office and
    /// options menu, wiring their callbacks back into this class.
    /// </summary>
    public class ViewerCommonAgendaController : MenuController
    {
        /// <summary>
        /// Replaced at runtime by the view handed to SetMenuView, so the serialized reference only
        /// matters until that call.
        /// </summary>
        [SerializeField]
        private ViewerCommonAgendaView agendaView;
        [SerializeField]
        private GameObject agendaUiRoot;
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private Canvas uiCanvas;

        /// <summary>
        /// These two fields carry the room id and code for every join path. Agenda and
        /// business-building clicks write into them programmatically, and the join methods read
        /// them back.
        /// </summary>
        public TMP_InputField roomIdInputField;
        public TMP_InputField passwordField;
        public TextMeshProUGUI messages;

        // UI > Room selection
        private string roomTitle = "";
        /// <summary>
        /// The token and scene key are passed into the portal model built by OnJoinRoomClick. Each
        /// selection path resets them: the code view clears both, agenda clicks set both, and
        /// business-building clicks set the token only.
        /// </summary>
        private string roomToken = "";
        private string roomSceneKey = "";

        // UI
        private ViewerLoginUiMode currentUiMode = ViewerLoginUiMode.None;
        /// <summary>
        /// While true, the selfie and business-building UI stay hidden. It is also one of the
        /// conditions in IsNeedDisplayBusinessBuildingUi.
        /// </summary>
        private bool isSimpleMode = false;
        /// <summary>
        /// Each mode decides four things in SetMode and SetErrorMessage: whether the code view is
        /// shown, whether the agenda is shown, whether the login button starts out interactable,
        /// and which widget gets error text. The four modes whose names start with Code or
        /// CodeOverlay are the only ones that show the code view.
        /// </summary>
        private enum ViewerLoginUiMode {
            None = 0,
            Code = 1,
            AgendaAndSpecialRoom = 2,
            Agenda = 3,
            SpecialRoom = 4,
            CodeOverlayAgenda = 5,
            CodeOverlayAgendaAndSpecial = 6,
            Agenda_SelfOffice_PersonalOffice = 7,
            CodeOverlayAgenda_SelfOffice_PersonalOffice = 8,
            Mobile_SelfOffice_Agenda = 9,
            Mobile_SelfOffice_PersonalOffice = 10,
        }

        // Log in
        [SerializeField]
        private GameObject loginBtn;
        [SerializeField]
        private GameObject loadingBtn;
        [SerializeField]
        private GameObject codeViewLoadingIcon;
        public GameObject quitBtn;
        public GameObject settingBtn;
        [SerializeField]
        private GameObject upSellBtn;
        [SerializeField]
        private GameObject versionWarningBtn;

        // Code view (Join room w/o selecting room)
        [SerializeField]
        private GameObject codeViewRoot;
        [SerializeField]
        private GameObject switchToAgendaViewBtn;
        [SerializeField]
        private GameObject switchToCodeViewBtn;
        [SerializeField]
        private GameObject closeAgendaBtn;

        // Agenda List
        [SerializeField]
        private ViewerAgendaController agendaController;

        // Selfie
        [SerializeField]
        private ViewerSelfieController selfieController;

        // Business Building Btn
        [SerializeField]
        private ViewerBusinessBuildingController businessBuildingController;
        [SerializeField]
        private LoginOptionsMenuController optionsMenuController;

        // Personal Office
        [SerializeField]
        private ViewerPersonalOfficeController personalOfficeController;
        private readonly string FAKE_SELFOFFICE_TOKEN = "Join_By_Self_Office";

        [SerializeField]
        private RectTransform mobileListRootRectTrans;
        [SerializeField]
        private int mobileListRootTopLandscape = 0;
        [SerializeField]
        private int mobileListRootTopPortrait = -80;

        // Event Listener flag
        private bool isSupportPersonalOffice = true;
        private bool isSupportBusinessBuilding = true;
        /// <summary>
        /// Returns false whenever the data manager or its user data is missing. Otherwise it needs
        /// three things together: support enabled, simple mode off, and a non-empty OrgId on the
        /// current user's profile. An account with no org therefore never sees the
        /// business-building entry.
        /// </summary>
        private bool IsNeedDisplayBusinessBuildingUi {
            get {
                if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null) {
                    return false;
                }

                return isSupportBusinessBuilding &&
                        !isSimpleMode &&
                        !string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId);
            }
        }
        private bool detectDeepLinkActive = false;
        private bool isNeedForceUpdateAgendaAndSpecialRoomInfo = false;
        /// <summary>
        /// When set before the object is enabled, OnEnable asks the agenda controller to reload its
        /// room info.
        /// </summary>
        public bool IsNeedForceUpdateAgendaAndSpecialRoomInfo {
            get { return isNeedForceUpdateAgendaAndSpecialRoomInfo; }
            set { isNeedForceUpdateAgendaAndSpecialRoomInfo = value; }
        }
        /// <summary>
        /// Set while one of the input fields is selected. Update reads it to keep IME composition
        /// off during typing.
        /// </summary>
        private bool isSelectedInputField = false;
        /// <summary>
        /// Guards against registering the EventBus handlers twice. Both StartListenEvents and
        /// SetAgendaVisible can subscribe, so the flag keeps a single subscription.
        /// </summary>
        private bool isEvenListened = false;
        /// <summary>
        /// Holds the dialog's don't-show-again checkbox state until DoSignOut saves it. When the
        /// dialog is skipped because the option was already saved, it is set to true so the save
        /// keeps that choice.
        /// </summary>
        private bool isDontShowAgainSignOutNotifyTempData = false;

        /// <summary>
        /// Filled only by a ViewerModeReturnProgressUiEvent whose request id matches this instance.
        /// The download coroutine clears it after each download attempt, so every join asks for it
        /// again.
        /// </summary>
        private ViewerProgressUiController progressUiController = null;

        /// <summary>
        /// Hooks for the options menu buttons, invoked from OnOptionsMenuButtonClick. A null hook
        /// makes that button do nothing but close the menu.
        /// </summary>
        public Action optionsAvatarSelectCallback = null;
        public Action optionsSettingCallback = null;
        public Action optionsSendLogCallback = null;

        /// <summary>
        /// Stores the view and points each child controller's callback at this class. Every
        /// controller is null-checked, so a missing child simply leaves its feature unwired.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            agendaView = view as ViewerCommonAgendaView;

            if (agendaController != null) {
                agendaController.clickCallback = OnAgendaRoomItemClick;
                agendaController.refreshCallback = OnAgendaRefreshCallback;
            }

            if (selfieController != null) {
                selfieController.callback = OnSelfieItemClick;
            }

            if (businessBuildingController != null) {
                businessBuildingController.clickCallback = OnBusinessBuildingClick;
            }

            if (optionsMenuController != null) {
                optionsMenuController.callback = OnOptionsMenuButtonClick;
            }
        }

        protected override void CreateMenuModel()
        {
            
        }

        /// <summary>
        /// Refreshes the view's language and clears any loading icon left from a previous join. It
        /// then subscribes to events and the app-pause callback, and starts the quit-button polling
        /// coroutine. OnDisable undoes each of these steps.
        /// </summary>
        private void OnEnable()
        {
            agendaView.ChangeLanguage();

            SetLoadingIconVisible(false);

            HandleUiOrientationChange();

            StartListenEvents();

            RegisterDeepLinkListener();

            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ViewerLoginRoomController, OnAppPause);

            // Reloads the agenda only when a caller requested it through
            // IsNeedForceUpdateAgendaAndSpecialRoomInfo. The flag is not cleared here, so the
            // reload repeats on every enable until it is reset.
            if (isNeedForceUpdateAgendaAndSpecialRoomInfo) {
                if (agendaController != null) {
                    agendaController.ReloadAgendaRoomInfo();
                }
            }

            // The handle is kept so OnDisable can stop this coroutine, which otherwise loops
            // forever.
            checkUIByStatusCoroutine = StartCoroutine(CheckUIByStatusCoroutine());
        }

        /// <summary>
        /// Resets IME composition to Auto, because Update may have switched it off and leaving it
        /// off would affect input elsewhere. It also stops a join-with-download in progress, so
        /// disabling the screen abandons that join without restoring the button state.
        /// </summary>
        private void OnDisable()
        {
            isSelectedInputField = false;
            Input.imeCompositionMode = IMECompositionMode.Auto;

            StopListenEvents();

            UnregisterDeepLinkListener();

            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ViewerLoginRoomController, OnAppPause);

            if (checkUIByStatusCoroutine != null) {
                StopCoroutine(checkUIByStatusCoroutine);
                checkUIByStatusCoroutine = null;
            }
            if (joinRoomWithDownloadCoroutine != null) {
                StopCoroutine(joinRoomWithDownloadCoroutine);
                joinRoomWithDownloadCoroutine = null;
            }
        }

        /// <summary>
        /// Subscribes every screen-level handler once. The handlers for portal-transit results are
        /// separate and are added per join attempt.
        /// </summary>
        private void StartListenEvents()
        {
            if (!isEvenListened) {
                isEvenListened = true;
                EventBus.StartListeningEvent<LoginMenuErrMsgEvent>(OnLoginMenuErrMsg);
                EventBus.StartListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
                EventBus.StartListeningEvent<LanguageChangeEvent>(OnLanguageChanged);
                EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
                EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
                EventBus.StartListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
                EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
                EventBus.StartListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnNewLobbyJoinRoomCompleteEvent);
                EventBus.StartListeningEvent<ViewerModeReturnVRAgendaVisibleEvent>(OnViewerModeReturnVRAgendaVisibleEvent);
                EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
                EventBus.StartListeningEvent<ViewerModeReturnProgressUiEvent>(OnViewerModeReturnProgressUiEvent);
                EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
                EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            }
        }

        /// <summary>
        /// Mirrors StartListenEvents handler for handler. It runs only when the flag says a
        /// subscription exists.
        /// </summary>
        private void StopListenEvents()
        {
            if (isEvenListened) {
                isEvenListened = false;                
                EventBus.StopListeningEvent<LoginMenuErrMsgEvent>(OnLoginMenuErrMsg);
                EventBus.StopListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
                EventBus.StopListeningEvent<LanguageChangeEvent>(OnLanguageChanged);
                EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
                EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
                EventBus.StopListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
                EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
                EventBus.StopListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnNewLobbyJoinRoomCompleteEvent);
                EventBus.StopListeningEvent<ViewerModeReturnVRAgendaVisibleEvent>(OnViewerModeReturnVRAgendaVisibleEvent);
                EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
                EventBus.StopListeningEvent<ViewerModeReturnProgressUiEvent>(OnViewerModeReturnProgressUiEvent);
                EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
                EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            }
        }
        /// <summary>
        /// In VR the screen opens in the agenda, self-office and personal-office mode, and
        /// HandleMeetingDataExist may put it into a loading state. Outside VR, phone and tablet
        /// layouts start in the mobile agenda mode and other platforms start in the same mode as
        /// VR.
        /// </summary>
        private void Start()
        {
            UpdateVersionWarningButtonStatus();
            // VR detection here uses VRSystem.IsNonVRMode, while SetMode branches on
            // VRMeeting2DMenuManager.UiPlatform instead.
            if (!VRSystem.instance.IsNonVRMode) {
                SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice);
                SetGameObjectActive(switchToAgendaViewBtn, true);
                SetGameObjectActive(settingBtn, false);
                HandleMeetingDataExist();
                return;
            }

            // Non VR mode
            SetGameObjectActive(switchToAgendaViewBtn, true);

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone || VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad) {
                SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
                return;
            }
            SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice);
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Showing or hiding the agenda also makes sure the event handlers are active, because the
        /// reply to the retrieve event triggered below arrives through one of them.
        /// </summary>
        public void SetAgendaVisible(bool value)
        {
            SetGameObjectActive(agendaUiRoot, value);
            if (!isEvenListened) {
                Debug.Log("[ViewerCommonAgendaController::SetAgendaVisible] Listen event.");
                StartListenEvents();
            }
            // The reply comes back as ViewerModeReturnVRAgendaVisibleEvent.
            // OnViewerModeReturnVRAgendaVisibleEvent then either requests the agenda be shown or
            // loads the agenda data.
            EventBus.TriggerEvent(new ViewerModeRetrieveVRAgendaVisibleEvent());
        }

        /// <summary>
        /// Returns false when no root object is assigned. Otherwise it reports the root's own
        /// active flag, not whether it is visible in the hierarchy.
        /// </summary>
        public bool IsAgendaVisible()
        {
            if (agendaUiRoot == null) {
                return false;
            }
            return agendaUiRoot.activeSelf;
        }

        /// <summary>
        /// Simple mode hides the selfie, makes the background transparent and shows the close
        /// button. Calling it with the default false reverses all three.
        /// </summary>
        public void SetSimpleMode(bool isSimpleMode = false)
        {
            this.isSimpleMode = isSimpleMode;
            SetSelfieVisible(!isSimpleMode);
            SetBackgroundTransparent(isSimpleMode);
            SetGameObjectActive(closeAgendaBtn, isSimpleMode);
            if (businessBuildingController != null) {
                // IsNeedDisplayBusinessBuildingUi already returns false in simple mode, so this
                // shows the business-building UI only when it is not in simple mode and the
                // property's other conditions hold.
                businessBuildingController.SetUiVisible(IsNeedDisplayBusinessBuildingUi && !isSimpleMode);
            }
        }

        private void RegisterDeepLinkListener()
        {
        }

        private void UnregisterDeepLinkListener()
        {
        }

        private void onDeepLinkActivated(string url)
        {
            Debug.Log("[ViewerCommonAgendaController::onDeepLinkActivated]");
            detectDeepLinkActive = true;
        }

        private IEnumerator CheckDeepLinkWhenAppResume()
        {
            yield return new WaitForSeconds(0.2f);
        }

        private void OnAppPause(bool inPause)
        {

        }

        /// <summary>
        /// Empties both input fields. Any join started afterwards fails the empty-input check until
        /// a new room is chosen.
        /// </summary>
        private void ClearRoomPasswordCache()
        {
            Debug.Log("[ViewerCommonAgendaController::ClearRoomPasswordCache]");
            roomIdInputField.text = "";
            passwordField.text = "";
        }

        public void OnPcCloseCodeViewUiButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnPcCloseCodeViewUiButtonClick]");
            SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice);
        }

        public void OnSwitchToAgendaAndSpecialRoomModeButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSwitchToAgendaAndSpecialRoomModeButtonClick]");
            SetMode(ViewerLoginUiMode.AgendaAndSpecialRoom);
        }

        /// <summary>
        /// Phone and tablet switch to the stand-alone code view. Other platforms show the code view
        /// over the agenda, self-office and personal-office layout.
        /// </summary>
        public void OnSwitchToCodeModeButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSwitchToCodeModeButtonClick]");
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone || VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad) {
                SetMode(ViewerLoginUiMode.Code);
                return;
            }
            SetMode(ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
        }

        public void OnSwitchToAgendaModeButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSwitchToAgendaModeButtonClick]");

            SetMode(ViewerLoginUiMode.Agenda);
        }

        public void OnSwitchToMobileSelfAgendaModeButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSwitchToMobileSelfAgendaModeButtonClick]");
            SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
        }

        public void OnCloseButtonClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnCloseButtonClick]");
            SetAgendaVisible(false);
        }

        /// <summary>
        /// Does nothing without an agenda controller. With the default reset, it also clears the
        /// inputs and error text and enables the login button only in code-view modes. For example,
        /// switching to Agenda_SelfOffice_PersonalOffice on the VR platform hides the code view and
        /// disables login. It shows the agenda, the personal office if supported, and the business
        /// building if IsNeedDisplayBusinessBuildingUi is true.
        /// </summary>
        private void SetMode(ViewerLoginUiMode mode, bool isNeedResetData = true)
        {
            if (agendaController == null) {
                Debug.Log("[ViewerCommonAgendaController::SetMode] Unexpect case, can't switch mode.");
                return;
            }
            Debug.Log("[ViewerCommonAgendaController::SetMode] mode:" + mode);
            currentUiMode = mode;

            // ClearRoomPasswordCache runs before the mode-dependent login state is set, so the new
            // mode never starts with the previous room's id and code.
            if (isNeedResetData) {
                ClearRoomPasswordCache();

                SetErrorMessage("");
                // The agenda controller's join button shares this flag, so agenda modes start with
                // it disabled until an item or refresh enables it.
                SetLoginButtonInteractable(
                    (currentUiMode == ViewerLoginUiMode.Code) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice));
            }

            // The code view is shown in exactly the four modes that also enable the login button
            // above.
            if (codeViewRoot != null) {
                bool codeViewRootIsActive =
                    (currentUiMode == ViewerLoginUiMode.Code) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                SetGameObjectActive(codeViewRoot, codeViewRootIsActive);
            }

            if (agendaController != null) {
                // Only None, Code, SpecialRoom and Mobile_SelfOffice_PersonalOffice hide the
                // agenda.
                bool agendaControllerVisible =
                    (currentUiMode == ViewerLoginUiMode.AgendaAndSpecialRoom) ||
                    (currentUiMode == ViewerLoginUiMode.Agenda) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial) ||
                    (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice) ||
                    (currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
                agendaController.SetUiVisible(agendaControllerVisible);
            }

            // In VR, the personal-office and business-building panels are shown only in the two
            // agenda, self-office and personal-office modes.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.VR) {
                if (personalOfficeController != null) {
                    bool personalOfficeVisible =
                    isSupportPersonalOffice &&
                        (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice || currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                    personalOfficeController.SetUiVisible(personalOfficeVisible);
                }

                if (businessBuildingController != null) {
                    bool businessBuildingVisible =
                        IsNeedDisplayBusinessBuildingUi &&
                        (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice || currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                    businessBuildingController.SetUiVisible(businessBuildingVisible);
                }
            } else {
                // On phone, tablet and desktop, the personal office appears only in
                // Mobile_SelfOffice_PersonalOffice and business building only in
                // Mobile_SelfOffice_Agenda. The mobile title and join button show in both mobile
                // modes.
                if (personalOfficeController != null) {
                    bool personalOfficeVisible =
                        isSupportPersonalOffice &&
                        (currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice);
                    personalOfficeController.SetUiVisible(personalOfficeVisible);
                }

                if (businessBuildingController != null) {
                    bool businessBuildingVisible =
                        IsNeedDisplayBusinessBuildingUi &&
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda;
                    businessBuildingController.SetUiVisible(businessBuildingVisible);
                }

                if (agendaView != null) {
                    bool mobileTitleItemsRootVisible =
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda ||
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice;
                    agendaView.SetMobileJoinButtonVisible(mobileTitleItemsRootVisible);
                    agendaView.SetMobileTitleItemsRootVisible(mobileTitleItemsRootVisible);
                }
            }
        }

        /// <summary>
        /// When session data already holds a current room, the screen enters the loading state with
        /// that room's id and code filled in. The one exception is the
        /// personal-office-to-meeting-room state, which leaves the screen as it is.
        /// </summary>
        private void HandleMeetingDataExist()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null) {
                if (VRMeetingStateManager.instance.GetCurStateId() != (int)VRMeetingStateEnum.FromPersonalOfficeToNormalMeetingRoomState) {
                    SetLoginButtonInteractable(false);
                    SetLoadingIconVisible(true);
                    roomIdInputField.text = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
                    passwordField.text = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
                }
            }
        }

        private Coroutine checkUIByStatusCoroutine = null;
        /// <summary>
        /// Checks the app state every 0.5 seconds and shows the quit button only in the wait-login
        /// and lobby-landing states. If no quit button is assigned, the coroutine ends at once.
        /// </summary>
        private IEnumerator CheckUIByStatusCoroutine()
        {
            if (quitBtn != null) {
                while (true) {
                    switch ((VRMeetingStateEnum)VRMeetingStateManager.instance.GetCurStateId()) {
                        case VRMeetingStateEnum.WaitLoginState:
                        case VRMeetingStateEnum.NewLobbyLandingState:
                            quitBtn.SetActive(true);
                            break;

                        default:
                            quitBtn.SetActive(false);
                            break;
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        /// <summary>
        /// The agenda path joins directly with the stored fields and skips the scene download that
        /// the code view performs.
        /// </summary>
        public void OnJoinRoomByAgendaView()
        {
            Debug.Log("[ViewerCommonAgendaController::OnJoinRoomByAgendaView]");
            OnJoinRoomClick(JoinRoomEntry.Agenda);
        }

        /// <summary>
        /// Clears the token and scene key so a code-view join uses only the typed id and code. The
        /// coroutine refills roomToken from the fetched room info, but roomSceneKey stays empty for
        /// this path.
        /// </summary>
        public void OnJoinRoomByCodeView()
        {
            Debug.Log("[ViewerCommonAgendaController::OnJoinRoomByCodeView]");
            roomTitle = "";
            roomToken = "";
            roomSceneKey = "";

            if (joinRoomWithDownloadCoroutine != null) {
                StopCoroutine(joinRoomWithDownloadCoroutine);
                joinRoomWithDownloadCoroutine = null;
            }
            // Any running join-with-download is stopped first, so repeated clicks never leave two
            // of them running.
            joinRoomWithDownloadCoroutine = StartCoroutine(HandleJoinRoomWithDownloadFileCoroutine(JoinRoomEntry.CodeView));
        }

        /// <summary>
        /// Tells the join methods which UI started the join. Only logging reads it in the shown
        /// code.
        /// </summary>
        public enum JoinRoomEntry {
            Agenda,
            CodeView,
            BusinessBuildUI
        }
        /// <summary>
        /// Validates the inputs and offline mode before doing anything. Each rejection shows an
        /// error and leaves the button state unchanged. Otherwise it locks the UI and hands the
        /// room id, token, code and scene key to the portal-transit event. The success or failed
        /// handler then restores or hides the UI.
        /// </summary>
        public void OnJoinRoomClick(JoinRoomEntry joinEntry = JoinRoomEntry.Agenda)
        {
            Debug.Log("[ViewerCommonAgendaController::OnJoinRoomClick] Join entry:" + joinEntry);

            // Empty id or empty code both produce the invalid room id or password message.
            if (string.IsNullOrEmpty(roomIdInputField.text) || string.IsNullOrEmpty(passwordField.text)) {
                Debug.Log("[ViewerCommonAgendaController::OnJoinRoomClick] Input incorrect.");
                SetErrorMessage(LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password"));
                return;
            }
            // When the web request manager reports offline mode, the join stops with the generic
            // unknown-error text.
            if (ManagerComponent<WebRequestManager>.Instance != null && ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode) {
                Debug.LogError("[ViewerCommonAgendaController][OnJoinRoomClick] Detect offline mode. Stop join room behaviour.");
                SetErrorMessage(LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_UnknownError"));
                return;
            }

            // Both the login button and the agenda join button are disabled here. Only the error,
            // failure and refresh paths enable them again.
            SetLoginButtonInteractable(false);
            SetLoadingIconVisible(true);

            // Result listeners are added before the event fires, so a result raised during
            // TriggerEvent is not missed.
            StartListenPortalTransitResultEvent();
            // Only the room id, token, code and scene key carry values. Every other constructor
            // argument is empty, zero or null.
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(new ViverseSuperAppPortalModel(
                roomIdInputField.text,
                roomToken,
                passwordField.text,
                "",
                Vector3.zero,
                Vector3.zero,
                "", /* channelCode */
                "", /* channelCategory */
                "", /* channelArea */
                "", /* channelRegion */
                "", /* channelName */
                "", /* refChannelId */
                null,
                "", /* channelLightPropUrlId */
                ""  /* lightingIndex */) { sceneKey = roomSceneKey }));
        }

        /// <summary>
        /// An empty message clears the error text but leaves the button disabled and the loading
        /// icon on. A non-empty message ends the loading state.
        /// </summary>
        private void OnLoginMenuErrMsg(LoginMenuErrMsgEvent errMsgEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnLoginMenuErrMsg] " + errMsgEvent.errMsg);
            if (!string.IsNullOrEmpty(errMsgEvent.errMsg)) {
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
            }
            SetErrorMessage(errMsgEvent.errMsg);
        }

        public void OnQuitBtnClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnQuitBtnClick]");
        }

        /// <summary>
        /// Skips the confirmation dialog when don't-show-again was saved for
        /// QuitAppAndSignOutDialog. Otherwise it opens a confirm-cancel dialog with a checkbox, and
        /// OnReceiveCommonConfirmMenuClicked then calls DoSignOut.
        /// </summary>
        public void OnSignOutClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSignOutClick]");

            string checkResult = "";
            if (VRMeetingDialogManager.instance.GetDontShowAgain("QuitAppAndSignOutDialog", out checkResult)) {
                Debug.Log("[ViewerCommonAgendaController::OnSignOutClick] Don't show dialogue and leave directly, return");
                isDontShowAgainSignOutNotifyTempData = true;
                DoSignOut();
                return;
            }
            // Resets the checkbox state so only a tick during this dialog can set it.
            // OnReceiveCommonCheckBoxSelecte updates it from the dialog.
            isDontShowAgainSignOutNotifyTempData = false;

            string titleId = "STRING_MessageMenu_Title_SignOut";
            string contentId = "STRING_MessageMenu_Message_SignOut";
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                LanguageManager.Instance.GetTextValue(titleId),
                LanguageManager.Instance.GetTextValue(contentId),
                contentId,
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.NonVrSignOut,
                VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox,
                "STRING_MessageMenu_Btn_SignOut",
                "STRING_MessageMenu_Btn_Cancel"
                ));
        }

        /// <summary>
        /// With a fast-pass ticket the whole app stops, and the don't-show-again choice is not
        /// saved. Otherwise the choice is saved, the leave cause and menu-select events are raised,
        /// and the state machine moves to the lobby landing state, in that order.
        /// </summary>
        private void DoSignOut()
        {
            Debug.Log("[ViewerCommonAgendaController::DoSignOut]");

            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;

            if (ExtendArgumentUtils.BHasFastPassTicket) {
                VRMeetingErrorHandlingManager.instance.StopApplication();
                return;
            }

            VRMeetingDialogManager.instance.SaveDontShowAgain("QuitAppAndSignOutDialog", isDontShowAgainSignOutNotifyTempData, "DialogOptionOk");
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));

            EventBus.TriggerEvent(new MenuItemSelectEvent());

            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }

        private Coroutine joinRoomWithDownloadCoroutine;

        public void OnVersionWarningBtnClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnVersionWarningBtnClick]");
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.IconHint, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.ViewerOnly));
        }

        /// <summary>
        /// The index parameter is ignored. Any selected field turns on the IME suppression in
        /// Update.
        /// </summary>
        public void OnSelectInputField(int index)
        {
            isSelectedInputField = true;
        }

        /// <summary>
        /// Restoring Auto here is what re-enables IME after Update switched it off.
        /// </summary>
        public void OnDeSelectInputField(int index)
        {
            isSelectedInputField = false;
            Input.imeCompositionMode = IMECompositionMode.Auto;
        }

        /// <summary>
        /// Dispatches on the dialog goal. Each handled goal performs its action and then closes
        /// that dialog. Goals not listed fall through and leave their dialog open for other
        /// listeners.
        /// </summary>
        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null) {
                Debug.LogError("[ViewerCommonAgendaController::OnReceiveCommonConfirmMenuClicked] Menu is null.");
                return;
            }

            Debug.Log("[ViewerCommonAgendaController::OnReceiveCommonConfirmMenuClicked] goal:" + nowEvent.menuController.DialogGoal);
            // Opens the pricing page from BusinessProfileUtils before closing the up-sell dialog.
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellDialog) {
                Application.OpenURL(BusinessProfileUtils.PricingPageUrl);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));

                return;
            }
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellAIODialog) {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));

                return;
            }
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrSignOut) {
                DoSignOut();
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
                return;
            }

            // Confirming an agenda room joins with the fields set in OnAgendaRoomItemClick,
            // without the scene download.
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinRoomConfirmDialog) {
                OnJoinRoomClick(JoinRoomEntry.Agenda);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
                return;
            }

            // A business-building room goes through the download coroutine, so its scene is
            // fetched before the portal join.
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinContainerRoomConfirmDialog) {
                if (joinRoomWithDownloadCoroutine != null) {
                    StopCoroutine(joinRoomWithDownloadCoroutine);
                    joinRoomWithDownloadCoroutine = null;
                }
                joinRoomWithDownloadCoroutine = StartCoroutine(HandleJoinRoomWithDownloadFileCoroutine(JoinRoomEntry.BusinessBuildUI));
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
                return;
            }
        }

        /// <summary>
        /// Up-sell and sign-out cancels only close the dialog. Join cancels also reset the agenda
        /// items' display mode before closing.
        /// </summary>
        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null) {
                Debug.LogError("[ViewerCommonAgendaController::OnReceiveCommonCancelMenuClicked] Menu is null.");
                return;
            }

            Debug.Log("[ViewerCommonAgendaController::OnReceiveCommonCancelMenuClicked] goal:" + nowEvent.menuController.DialogGoal);
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellDialog ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellAIODialog ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrSignOut) {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
                return;
            }

            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinRoomConfirmDialog ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinContainerRoomConfirmDialog) {
                if (agendaController != null) {
                    agendaController.ResetItemsDisplayMode();
                }
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }

        }

        /// <summary>
        /// Only the sign-out dialog's checkbox is tracked here. Events that arrive while this
        /// object is inactive are ignored.
        /// </summary>
        public void OnReceiveCommonCheckBoxSelecte(CommonCheckBoxSelectedEvent nowEvent)
        {
            if (!gameObject.activeSelf) {
                Debug.LogWarning("[ViewerCommonAgendaController::OnReceiveCommonCheckBoxSelecte] Don't handle this cancel event, due to the object is deactive");
                return;
            }

            if (nowEvent.menuController == null) {
                Debug.LogError("[ViewerCommonAgendaController::OnReceiveCommonCheckBoxSelecte] Menu is null.");
                return;
            }

            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrSignOut) {
                isDontShowAgainSignOutNotifyTempData = nowEvent.isChecked;
                Debug.Log("[ViewerCommonAgendaController::OnReceiveCommonCheckBoxSelecte] signout checkbox:" + isDontShowAgainSignOutNotifyTempData);
            }
        }

        /// <summary>
        /// Only a Language setting change is handled. It refreshes the text of the view and each
        /// child controller that is assigned.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language) {
                if (agendaView != null) {
                    Debug.Log("[ViewerCommonAgendaController::OnPDSSettingsChangedEvent] Language change:" + (string)theEvent.newSettingValue);
                    agendaView.ChangeLanguage();
                }
                if (agendaController != null) {
                    agendaController.OnLanguageChange();
                }
                if (selfieController != null) {
                    selfieController.OnLanguageChange();
                }
                if (businessBuildingController != null) {
                    businessBuildingController.OnLanguageChange();
                }
                if (optionsMenuController != null) {
                    optionsMenuController.OnLanguageChange();
                }
            }
        }

        /// <summary>
        /// A successful join hides the agenda root and restores the menu manager's message text and
        /// center logo. A failed join changes nothing here.
        /// </summary>
        private void OnNewLobbyJoinRoomCompleteEvent(NewLobbyJoinRoomCompleteEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnNewLobbyJoinRoomCompleteEvent] isSuccess:" + theEvent.isSuccess);
            if (theEvent.isSuccess) {
                VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);
                VRMeeting2DMenuManager.instance.ShowCenterLogo(true);
                SetGameObjectActive(agendaUiRoot, false);
            }
        }

        /// <summary>
        /// Answers the request triggered by SetAgendaVisible. When the agenda is not visible, it
        /// asks for it to be shown; when it is visible, it loads and displays the agenda data.
        /// </summary>
        private void OnViewerModeReturnVRAgendaVisibleEvent(ViewerModeReturnVRAgendaVisibleEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnViewerModeReturnVRAgendaVisibleEvent]");

            if (!theEvent.isVisible) {
                // Not agenda ui
                EventBus.TriggerEvent(new ViewerModeControlVRAgendaVisibleEvent(true));
            } else {
                // Is agenda ui
                agendaController.RetrieveAgendaDataAndDisplay();
            }
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnViewerModeUiOrientationChangeEvent] orientation:" + theEvent.uiOrientation);

            HandleUiOrientationChange();
        }

        /// <summary>
        /// Several controllers may request the progress UI, so the reply is accepted only when its
        /// request id equals this object's instance id.
        /// </summary>
        private void OnViewerModeReturnProgressUiEvent(ViewerModeReturnProgressUiEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnViewerModeReturnProgressUiEvent] ");
            if (theEvent.requestInstanceId == GetInstanceID()) {
                Debug.Log("[ViewerCommonAgendaController::OnViewerModeReturnProgressUiEvent] Get the progress UI controller.");
                progressUiController = theEvent.uiController;
            }
        }

        /// <summary>
        /// This handler and the success handler below only log the current service mode of the web
        /// request manager.
        /// </summary>
        private void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent theEvent)
        {
            if (ManagerComponent<WebRequestManager>.Instance != null) {
                Debug.Log(string.Format("[ViewerCommonAgendaController][OnWebRequestEncounterErrorEvent] mode:{0}", ManagerComponent<WebRequestManager>.Instance.ServiceMode));
            }
        }

        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {

            if (ManagerComponent<WebRequestManager>.Instance != null) {
                Debug.Log(string.Format("[ViewerCommonAgendaController][OnWebRequestCheckWebRequestSuccessEvent] mode:{0}", ManagerComponent<WebRequestManager>.Instance.ServiceMode));
            }
        }

        /// <summary>
        /// An agenda click stores the room's id, code, title, token and scene key, then asks for
        /// confirmation. The join happens only if the dialog is confirmed.
        /// </summary>
        private void OnAgendaRoomItemClick(string roomId, string roomCode, string roomTitle, string roomToken, string sceneKey)
        {
            Debug.Log("[ViewerCommonAgendaController::OnAgendaRoomItemClick] roomId:" + SyncStringUtils.GetHideString(roomId));
            roomIdInputField.text = roomId;
            passwordField.text = roomCode;
            this.roomTitle = roomTitle;
            this.roomToken = roomToken;
            this.roomSceneKey = sceneKey;
            if (personalOfficeController != null) {
                personalOfficeController.ResetItemsDisplayMode();
            }
            DisplayViewerJoinRoomConfirmDialog();
        }

        /// <summary>
        /// After an agenda refresh, the join button is enabled again when the stored token matches
        /// a room the personal-office controller holds. An empty token never matches.
        /// </summary>
        private void OnAgendaRefreshCallback()
        {
            if (!string.IsNullOrEmpty(roomToken) && personalOfficeController != null && personalOfficeController.IsContainTargetRoom(roomToken)) {
                Debug.Log("[ViewerCommonAgendaController::OnAgendaRefreshCallback] Find target room, enable join button");
                SetLoginButtonInteractable(true);
            }
        }

        /// <summary>
        /// Toggles the options menu, so a second click closes it.
        /// </summary>
        private void OnSelfieItemClick()
        {
            Debug.Log("[ViewerCommonAgendaController::OnSelfieItemClick]");
            bool visible = optionsMenuController.IsVisible();
            optionsMenuController.SetVisible(!visible);
        }

        private void OnBusinessBuildingClick(string roomId, string hostCode, string guestCode, string token)
        {
            Debug.Log("[ViewerCommonAgendaController::OnBusinessBuildingClick]");
            roomIdInputField.text = roomId;
            // The non-VR viewer joins with the guest code and VR with the host code. The title and
            // scene key are cleared because this path does not supply them.
            passwordField.text = CommonComponent.VRSystem.instance.IsNonVRMode ? guestCode : hostCode;
            roomTitle = "";
            roomToken = token;
            roomSceneKey = "";
            DisplayViewerJoinContainerRoomConfirmDialog();
        }

        /// <summary>
        /// Every button, Close included, ends by hiding the options menu. Quit goes through the
        /// sign-out flow.
        /// </summary>
        private void OnOptionsMenuButtonClick(OptionsMenuButtons buttonType)
        {
            Debug.Log("[ViewerCommonAgendaController::OnOptionsMenuButtonClick] buttonType:" + buttonType);
            switch (buttonType) {
                case OptionsMenuButtons.AvatarSelect:
                    optionsAvatarSelectCallback?.Invoke();
                    break;
                case OptionsMenuButtons.Settings:
                    optionsSettingCallback?.Invoke();
                    break;
                case OptionsMenuButtons.Quit:
                    OnSignOutClick();
                    break;
                case OptionsMenuButtons.SendLog:
                    optionsSendLogCallback?.Invoke();
                    break;
                case OptionsMenuButtons.Close:
                default:
                    break;
            }

            optionsMenuController.SetVisible(false);
        }

        /// <summary>
        /// Pressing Return or keypad Enter while the login button is active in the hierarchy starts
        /// a code-view join with download. A join already running is stopped and replaced.
        /// </summary>
        private void Update()
        {
            if (loginBtn.activeInHierarchy) {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                    if (joinRoomWithDownloadCoroutine != null) {
                        StopCoroutine(joinRoomWithDownloadCoroutine);
                        joinRoomWithDownloadCoroutine = null;
                    }
                    joinRoomWithDownloadCoroutine = StartCoroutine(HandleJoinRoomWithDownloadFileCoroutine(JoinRoomEntry.CodeView));
                }
            }

            #region Non-VR

            // IME is forced off while a field is selected and the view reports input focus.
            // OnDeSelectInputField and OnDisable turn it back to Auto.
            if (this.isSelectedInputField) {
                if (agendaView != null && agendaView.IsInputFieldFocus()) {
                    if (Input.imeCompositionMode != IMECompositionMode.Off) {
                        Input.imeCompositionMode = IMECompositionMode.Off;
                    }
                }
            }

            #endregion Non-VR
        }

        /// <summary>
        /// Escape is routed to OnQuitBtnClick, which only logs.
        /// </summary>
        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnEscapeButtonPressDownEvent]");
            OnQuitBtnClick();
        }

        /// <summary>
        /// The warning button is shown exactly when the version manager reports an invalid version.
        /// </summary>
        private void UpdateVersionWarningButtonStatus()
        {
            if (VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild) {
                SetGameObjectActive(versionWarningBtn, false);
            } else {
                SetGameObjectActive(versionWarningBtn, true);
            }
        }

        /// <summary>
        /// Shows or hides the login button game object rather than changing a Button's interactable
        /// flag. The same value goes to the agenda controller's join button.
        /// </summary>
        private void SetLoginButtonInteractable(bool value)
        {
            SetGameObjectActive(loginBtn, value);
            if (agendaController != null) {
                agendaController.SetJoinButtonInteractable(value);
            }
        }

        /// <summary>
        /// Both the login-area loading button and the code-view loading icon follow one flag.
        /// </summary>
        private void SetLoadingIconVisible(bool value)
        {
            SetGameObjectActive(loadingBtn, value);
            SetGameObjectActive(codeViewLoadingIcon, value);
        }

        /// <summary>
        /// Routes the text by the current mode. Code-view modes write to the messages label, and
        /// Agenda, AgendaAndSpecialRoom and Agenda_SelfOffice_PersonalOffice go to the agenda
        /// controller. In any other mode, such as Mobile_SelfOffice_Agenda, the message is not
        /// shown anywhere.
        /// </summary>
        private void SetErrorMessage(string errMsg)
        {
            if (messages != null) {
                if ((currentUiMode == ViewerLoginUiMode.Code) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial) ||
                    (currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice)) {
                    messages.SetText(errMsg);
                }
            }
            if (agendaController != null) {
                if ((currentUiMode == ViewerLoginUiMode.Agenda) ||
                    (currentUiMode == ViewerLoginUiMode.AgendaAndSpecialRoom) ||
                    (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice)) {
                    agendaController.DisplayErrorMessage(errMsg);
                }
            }
        }

        public void RefreshSelfie()
        {
            Debug.Log("[ViewerCommonAgendaController::RefreshSelfie]");
            if (selfieController != null) {
                selfieController.RefreshSelfie();
            }
        }

        private void SetSelfieVisible(bool value)
        {
            if (selfieController != null) {
                SetGameObjectActive(selfieController.gameObject, value);
            }
        }

        private void SetBackgroundTransparent(bool value)
        {
            if (agendaView != null) {
                agendaView.SetBackgroundTransparent(value);
            }
        }

        /// <summary>
        /// Called once per join attempt from OnJoinRoomClick. The success and failed handlers each
        /// unsubscribe both events.
        /// </summary>
        private void StartListenPortalTransitResultEvent()
        {
            EventBus.StartListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent);
            EventBus.StartListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent);
        }

        private void StopListenPortalTransitResultEvent()
        {
            EventBus.StopListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent);
            EventBus.StopListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent);
        }

        /// <summary>
        /// On success the agenda root is hidden and the menu manager's message text and center logo
        /// are restored, the same way as OnNewLobbyJoinRoomCompleteEvent.
        /// </summary>
        private void OnViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent(ViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnViverseUseSuperAppPortalTransitToOtherRoomSuccessEvent]");

            VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);
            VRMeeting2DMenuManager.instance.ShowCenterLogo(true);
            SetGameObjectActive(agendaUiRoot, false);
            StopListenPortalTransitResultEvent();
        }

        /// <summary>
        /// On failure the error is translated and shown, and the login button and loading icon
        /// return to their idle state.
        /// </summary>
        private void OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent(ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent theEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent]");

            SetErrorMessage(TranslateLoginErrorMessage(theEvent.error));
            SetLoginButtonInteractable(true);
            SetLoadingIconVisible(false);
            StopListenPortalTransitResultEvent();
        }

        /// <summary>
        /// Maps known error strings to localized text and returns any other string unchanged. The
        /// first two checks ignore case, and the three localization keys must match exactly. The
        /// input must not be null, because ToLower is called on it. For example, Unknown Error
        /// becomes the unknown-error text, and InvalidMeetingRoomId becomes the invalid room id or
        /// password text.
        /// </summary>
        private string TranslateLoginErrorMessage(string errorMessage)
        {
            string msgValue = errorMessage;
            if ("unknown error" == errorMessage.ToLower()) {
                msgValue = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_UnknownError");
            } else if ("invalidmeetingroomid" == errorMessage.ToLower()) {
                msgValue = LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password");
            } else if ("STRING_Web_Request_Error_MeetingRoom_NotStart" == errorMessage ||
                "STRING_Web_Request_Error_MeetingRoom_Expired" == errorMessage ||
                "STRING_Web_Request_Error_Request_Timeout" == errorMessage) {

                // These three messages are already localization keys, so they are looked up
                // directly.
                msgValue = LanguageManager.Instance.GetTextValue(errorMessage);
            }

            return msgValue;
        }

        /// <summary>
        /// Sets the canvas event camera; nothing happens if no canvas is assigned.
        /// </summary>
        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null) {
                uiCanvas.worldCamera = theCamera;
            }
        }

        /// <summary>
        /// The confirmation's goal value is what routes the confirm and cancel clicks back to the
        /// agenda join branches in the two click handlers.
        /// </summary>
        private void DisplayViewerJoinRoomConfirmDialog()
        {
            Debug.Log("[ViewerCommonAgendaController::DisplayViewerJoinRoomConfirmDialog]");
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                "Enter session now?",
                "",
                "",
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.NonVrJoinRoomConfirmDialog,
                VRMeetingDialogManager.DialogType.ConfirmCancel,
                "STRING_Viewer_MessageMenu_Btn_Confirm",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"
                ));
        }

        /// <summary>
        /// Business-building selections use the container goal, so the confirm handler sends them
        /// through the download coroutine.
        /// </summary>
        private void DisplayViewerJoinContainerRoomConfirmDialog()
        {
            Debug.Log("[ViewerCommonAgendaController::DisplayViewerJoinContainerRoomConfirmDialog]");
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                "Enter your company now?",
                "",
                "",
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.NonVrJoinContainerRoomConfirmDialog,
                VRMeetingDialogManager.DialogType.ConfirmCancel,
                "STRING_Viewer_MessageMenu_Btn_Confirm",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"
                ));
        }

        /// <summary>
        /// Handle language changed.
        /// </summary>
        /// <param name="nowEvent">Language change event</param>
        public void OnLanguageChanged(LanguageChangeEvent nowEvent)
        {
            Debug.Log("[ViewerCommonAgendaController::OnLanguageChanged]" + nowEvent.langCode);
            if (agendaView != null) {
                agendaView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Fetches the room info for the typed id and code, waits up to about 10 seconds for a
        /// scene key or an error, and then downloads the scene while reporting progress. Only a
        /// finished download continues into OnJoinRoomClick. Any failure restores the login button
        /// and loading icon.
        /// </summary>
        private IEnumerator HandleJoinRoomWithDownloadFileCoroutine(JoinRoomEntry joinEntry)
        {
            Debug.Log($"[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] start. type:{joinEntry}");

            // These locals are written by the request callback and polled by the loop below. The
            // coroutine reads them after each yield.
            bool isFinishedDownload = false;
            string targetSceneKey = "";
            long targetUgcSceneID = 0;
            string errorMsg = "";


            // The same empty-input check as OnJoinRoomClick, done here so nothing is locked or
            // requested for bad input.
            if (string.IsNullOrEmpty(roomIdInputField.text) || string.IsNullOrEmpty(passwordField.text)) {
                Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Input incorrect.");
                SetErrorMessage(LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password"));

                yield break;
            }

            SetLoginButtonInteractable(false);
            SetLoadingIconVisible(true);

            Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] start get scene key. RoomID:" + SyncStringUtils.GetHideString(roomIdInputField.text));


            #region Download target scene

            float startTime = Time.time;
            // The callback sets either errorMsg or the token and scene fields. A room whose token
            // is not a dynamic, persistent or container org room still has its token and scene key
            // stored, but errorMsg is also set and the error check below stops the join.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.RequestFileRoomInfo(roomIdInputField.text, passwordField.text, (FileRoomData fileRoomData, string msg) => {
                if (fileRoomData == null) {
                    Debug.LogError("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine][RequestFileRoomInfoCallback] Data is null. msg:" + msg);
                    errorMsg = msg;
                    return;
                }
                roomToken = fileRoomData.token;
                targetSceneKey = fileRoomData.customScene;
                targetUgcSceneID = fileRoomData.ugcSceneId;

                if (!ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(fileRoomData.token) &&
                    !ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(fileRoomData.token) &&
                    !ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(fileRoomData.token)) {
                    Debug.LogWarning("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine][RequestFileRoomInfoCallback] : only support to go VFB room");
                    errorMsg = ErrorMessageUtils.GetMappingJoinFileRoomErrorMsg("InvalidMeetingRoomId");
                    return;
                }
            });

            // Gives the request one frame before polling, in case the callback arrives straight
            // away.
            yield return null;

            // Polls every 0.1 seconds until a scene key or an error arrives. For example, a reply
            // at 0.35 seconds is seen on the fourth poll.
            while (string.IsNullOrEmpty(targetSceneKey) && string.IsNullOrEmpty(errorMsg)) {
                yield return new WaitForSeconds(0.1f);

                // On timeout both values stay empty. The download block is skipped and the join
                // fails quietly, with the button and icon restored and no error text.
                if (Time.time > startTime + 10f) {
                    Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Get scene key timeout.");
                    break;
                }
            }

            // An error wins even when a scene key was also set, as in the unsupported-room case.
            if (!string.IsNullOrEmpty(errorMsg)) {
                Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Join fail.");
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
                SetErrorMessage(errorMsg);

                yield break;
            }

            if (!string.IsNullOrEmpty(targetSceneKey)) {
                Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Download target scene ++, key:" + targetSceneKey);
                // Starts the download for this scene key and UGC scene id. The loop below then
                // polls the asset-bundle manager for completion or failure.
                ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.CheckToDownloadSceneAsset(targetSceneKey, targetUgcSceneID);
                // Asks for the progress UI, which arrives in OnViewerModeReturnProgressUiEvent.
                // Any panel that is already assigned is closed first.
                EventBus.TriggerEvent(new ViewerModeRetrieveProgressUiEvent(GetInstanceID()));
                progressUiController?.Close();

                while (true) {
                    yield return new WaitForSeconds(0.1f);
                    if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.CheckSceneAssetbundleDownloaded(targetSceneKey)) {
                        isFinishedDownload = true;
                        break;
                    }
                    if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloadFail(targetSceneKey)) {
                        Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Download target scene fail");
                        break;
                    }

                    // Progress is shown only if the progress UI has been returned. The panel opens
                    // the first time the value is non-zero, so an already-cached scene finishes
                    // without it appearing.
                    if (progressUiController != null) {
                        float value = ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.GetSceneDownloadProgress(targetSceneKey);
                        if (value != 0 && !progressUiController.isVisible()) {
                            progressUiController?.Open();
                        }
                        progressUiController?.SetProgress(value);
                    }
                }
                Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Download target scene --");
            }

            // The controller reference is dropped after each attempt so the next join requests it
            // again.
            progressUiController?.Close();
            progressUiController = null;

            if (isFinishedDownload) {
                OnJoinRoomClick(joinEntry);
            } else {
                Debug.Log("[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] Target scene download fail.");
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
            }
            #endregion Download target scene

            Debug.Log($"[ViewerCommonAgendaController::HandleJoinRoomWithDownloadFileCoroutine] end. type:{joinEntry}");
        }

        private void HandleUiOrientationChange()
        {
            if (agendaView == null) {
                return;
            }
        }

        /// <summary>
        /// Does nothing for a null object and skips SetActive when the state already matches, so
        /// callers can pass optional references freely.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj == null) {
                return;
            }

            if (value == obj.activeSelf) {
                return;
            }

            obj.SetActive(value);
        }
    }
}
