/*
 * Drives the 2D login screen of the viewer lobby, where a user picks a meeting from agenda or
 * office lists or types a room ID and code, then starts a join. One current UI mode, set through
 * SetMode, decides which child lists, code panel, error target and mobile title items are shown,
 * and the button handlers move between modes. Selections from child controllers fill the two input
 * fields and a room token. OnJoinRoomClick turns these into event-bus join requests in the login
 * or lobby-landing state, or otherwise into a direct file-room web request handled by the
 * file-room callbacks. OnEnable and OnDisable pair every event subscription, the pause callback
 * and the quit-button polling coroutine, so bus events reach this screen only while it is enabled.
 */
namespace VRMeeting.NoneVR.UICanvas
{
    using CommonComponent;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SmartLocalization;
    using TMPro;
    using UnityEngine;
    using VRMeeting.Menu;
    using VRMeeting.Experimental.QrCodeScan;
    using VRMeeting.NewLobby.Events.UI;
    using VRMeeting.Events.UI;
    using VRMeeting.Events.TabletOverlay;
    using VRMeeting.Dialog;
    using VRMeeting.Events;
    using VRMeeting.Events.ViewerMode;
    using VRMeeting.Multiplayer;
    using VRMeeting.NewLobby;
    using VRMeeting.Session;
    using VRMeeting.Events.PDS;
    using VRMeeting.Events.TelemetryEvents;
    using UnityEngine.UI;

    public class WaitLoginStateLoginCanvasController : MenuController
    {
        /// <summary>
        /// Whole login UI. It is hidden once a room join succeeds or the personal-space button is
        /// pressed, and shown again when room loading or personal-space selection is cancelled.
        /// </summary>
        [SerializeField]
        private GameObject uiRoot;
        public TMP_InputField roomIdInputField;
        public TMP_InputField passwordField;
        public TextMeshProUGUI messages;
        /// <summary>
        /// Drives every visibility and error-routing decision in SetMode, SetErrorMessage and
        /// HandleUiOrientationChange. It stays None until Start or a button calls SetMode, so the
        /// first OnEnable, which Unity runs before Start, sees None.
        /// </summary>
        private ViewerLoginUiMode currentUiMode = ViewerLoginUiMode.None;
        private WaitLoginStateCanvasView waitLoginStateCanvasView;
        /// <summary>
        /// Join button. SetLoginButtonInteractable activates or deactivates this object rather than
        /// toggling interactivity, and Update accepts the Enter key only while it is active in the
        /// hierarchy.
        /// </summary>
        [SerializeField]
        private GameObject loginBtn;
        [SerializeField]
        private GameObject loadingBtn; // load icon of mobile view
        [SerializeField]
        private GameObject codeViewLoadingIcon; // load icon of code view
        /// <summary>
        /// Visibility of the quit button is set by CheckUIByStatusCoroutine from the global state,
        /// not by SetMode.
        /// </summary>
        public GameObject quitBtn;
        public GameObject settingBtn;
        [SerializeField]
        private GameObject upSellBtn;
        [SerializeField]
        private GameObject versionWarningBtn;
        [SerializeField]
        private GameObject codeViewRoot;
        [SerializeField]
        private GameObject switchToAgendaViewBtn;
        [SerializeField]
        private GameObject switchToCodeViewBtn;
        /// <summary>
        /// SetMode returns early without this controller, so no layout switch happens if it is left
        /// unassigned.
        /// </summary>
        [SerializeField]
        private ViewerAgendaController agendaController;
        [SerializeField]
        private ViewerSelfieController selfieController;
        [SerializeField]
        private LoginOptionsMenuController optionsMenuController;
        [SerializeField]
        private ViewerSelfOfficeController selfOfficeController;
        [SerializeField]
        private ViewerPersonalOfficeController personalOfficeController;
        /// <summary>
        /// Root of the phone list, whose top offset is swapped between the two values below when
        /// the orientation changes.
        /// </summary>
        [SerializeField]
        private RectTransform mobileListRootRectTrans;
        /// <summary>
        /// Top offset (offsetMax.y) used in landscape on phones; 0 unless set in the Inspector.
        /// </summary>
        [SerializeField]
        private int mobileListRootTopLandscape;
        /// <summary>
        /// Top offset used in portrait on phones; with the default -80, the list's top edge sits 80
        /// units below its top anchor.
        /// </summary>
        [SerializeField]
        private int mobileListRootTopPortrait = -80;
        /// <summary>
        /// When roomToken equals this exact string, OnJoinRoomClick raises the self-office join
        /// event instead of a token-based join. OnSelfOfficeClick is where it gets set.
        /// </summary>
        private readonly string FAKE_SELFOFFICE_TOKEN = "Join_By_Self_Office";
        private string roomTitle = "";
        /// <summary>
        /// Token of the room picked from the agenda or personal office lists; an empty token means
        /// the join goes by ID and code.
        /// </summary>
        private string roomToken = "";
        /// <summary>
        /// Set by onDeepLinkActivated and cleared at the start of CheckDeepLinkWhenAppResume.
        /// </summary>
        private bool detectDeepLinkActive = false;
        /// <summary>
        /// Gates the self-office list, the personal office list and the mobile switch-mode button
        /// in SetMode and HandleUiOrientationChange.
        /// </summary>
        private bool isSupportPersonalOffice = true;
        /// <summary>
        /// True between selecting and deselecting an input field; Update uses it to keep IME
        /// composition on.
        /// </summary>
        private bool isSelectedInputField;

        /// <summary>
        /// While set, each OnEnable reloads agenda room info. It is not cleared here, so the reload
        /// repeats on every enable until another caller resets it.
        /// </summary>
        private bool isNeedForceUpdateAgendaAndSpecialRoomInfo = false;
        public bool IsNeedForceUpdateAgendaAndSpecialRoomInfo
        {
            get { return isNeedForceUpdateAgendaAndSpecialRoomInfo; }
            set { isNeedForceUpdateAgendaAndSpecialRoomInfo = value; }
        }

        /// <summary>
        /// Receives the view from the base menu and wires each child controller's callbacks to this
        /// class. A child left unassigned in the Inspector simply gets no callbacks. A view of
        /// another type leaves the field null through the as cast.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            waitLoginStateCanvasView = view as WaitLoginStateCanvasView;

            if (agendaController != null)
            {
                agendaController.clickCallback = OnAgendaRoomItemClick;
                agendaController.refreshCallback = OnAgendaRefreshCallback;
            }

            if (selfieController != null)
            {
                selfieController.callback = OnSelfieItemClick;
            }

            if (optionsMenuController != null)
            {
                optionsMenuController.callback = OnOptionsMenuButtonClick;
            }

            if (selfOfficeController != null)
            {
                selfOfficeController.clickCallback = OnSelfOfficeClick;
            }

            if (personalOfficeController != null)
            {
                personalOfficeController.clickCallback = OnPersonalOfficeRoomClick;
                personalOfficeController.refreshCallback = OnPersonalOfficeRefreshCallback;
            }
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Hides the loading indicators, applies the orientation layout and subscribes to bus
        /// events. ChangeLanguage is called without a null check, so the view must already have
        /// been supplied through SetMenuView.
        /// </summary>
        private void OnEnable()
        {
            waitLoginStateCanvasView.ChangeLanguage();
            SetLoadingIconVisible(false);
            HandleUiOrientationChange();

            EventBus.StartListeningEvent<LoginMenuErrMsgEvent>(OnLoginMenuErrMsg);
            EventBus.StartListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StartListeningEvent<LanguageChangeEvent>(OnLanguageChanged);
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnNewLobbyBtnClickedEvent);
            EventBus.StartListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnNewLobbyJoinRoomCompleteEvent);
            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
            EventBus.StartListeningEvent<ViewerModeJoinPersonalSpaceEvent>(OnViewerModeJoinPersonalSpace);

            RegisterDeepLinkListener();
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ViewerLoginRoomController, OnAppPause);

            // The reload happens only when requested and only when an agenda list exists.
            if(isNeedForceUpdateAgendaAndSpecialRoomInfo && agendaController != null)
            {
                agendaController.ReloadAgendaRoomInfo();
            }

            // The handle is kept so OnDisable can stop the polling loop; starting it on each
            // enable and stopping it on each disable keeps one loop per enabled period.
            checkUIByStatusCoroutine = StartCoroutine(CheckUIByStatusCoroutine());
        }

        /// <summary>
        /// Mirrors OnEnable: each subscription and registration made there is undone here. This
        /// keeps the bus from calling into a disabled screen and avoids double handlers on the next
        /// enable.
        /// </summary>
        private void OnDisable()
        {
            // Drops the focus flag and returns IME to Auto, so composition does not stay forced on
            // after the screen goes away.
            isSelectedInputField = false;
            Input.imeCompositionMode = IMECompositionMode.Auto;
            EventBus.StopListeningEvent<LoginMenuErrMsgEvent>(OnLoginMenuErrMsg);
            EventBus.StopListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StopListeningEvent<LanguageChangeEvent>(OnLanguageChanged);
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnNewLobbyBtnClickedEvent);
            EventBus.StopListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnNewLobbyJoinRoomCompleteEvent);
            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
            EventBus.StopListeningEvent<ViewerModeJoinPersonalSpaceEvent>(OnViewerModeJoinPersonalSpace);

            UnregisterDeepLinkListener();
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ViewerLoginRoomController, OnAppPause);

            if (checkUIByStatusCoroutine != null)
            {
                StopCoroutine(checkUIByStatusCoroutine);
                checkUIByStatusCoroutine = null;
            }
        }

        /// <summary>
        /// Picks the first UI mode by platform. In VR, the combined agenda and office layout is
        /// used, the settings button is hidden and cached meeting data is prefilled. In non-VR,
        /// phones and iPads get the mobile agenda layout and other platforms get the combined
        /// layout.
        /// </summary>
        private void Start()
        {
            UpdateUpSellStatus();
            UpdateVersionWarningButtonStatus();

            if (!CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice, true);
                SetGameObjectActive(switchToAgendaViewBtn, true);
                SetGameObjectActive(settingBtn, false);
                // Must run after SetMode, because SetMode with a reset clears both input fields
                // and would wipe the prefilled room ID and code.
                HandleMeetingDataExist();
            }
            else
            {
                SetGameObjectActive(switchToAgendaViewBtn, true);

                // The early return ends Start for phones and iPads; the else branch covers PC and
                // any other platform.
                if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ||
                    VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda, true);
                    return;
                }
                else
                {
                    SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice, true);
                }
            }
        }

        private void OnDestroy()
        {
        }

        #region Deep Link
        private void RegisterDeepLinkListener()
        {
        }

        private void UnregisterDeepLinkListener()
        {
        }

        /// <summary>
        /// Only records that a deep link arrived; the URL itself is not read here.
        /// </summary>
        private void onDeepLinkActivated(string url)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::onDeepLinkActivated]");
            detectDeepLinkActive = true;
        }

        /// <summary>
        /// Waits 0.2 seconds, reloads the deep-link room info, fills the inputs and fires the same
        /// ID-and-code login event as the code view, with telemetry tagged as a direct-link join.
        /// </summary>
        private IEnumerator CheckDeepLinkWhenAppResume()
        {
            detectDeepLinkActive = false;
            Debug.Log("[WaitLoginStateLoginCanvasController::CheckDeepLinkWhenAppResume] Delay to check deep link.");
            yield return new WaitForSeconds(0.2f);
            ExtendArgumentUtils.ClearRoomInfoCache();
            ExtendArgumentUtils.LoadMobileDeepLink();
            SetLoginButtonInteractable(false);
            SetLoadingIconVisible(true);
            // The host code wins over the guest code. When neither is present, the inputs keep
            // their current text, and that text is still sent in the login event below.
            if (!string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.HostCode))
            {
                Debug.Log("[WaitLoginStateLoginCanvasController::CheckDeepLinkWhenAppResume] Get host code info.");
                roomIdInputField.text = ExtendArgumentUtils.LoginRoom.RoomId;
                passwordField.text = ExtendArgumentUtils.LoginRoom.HostCode;
            }
            else if (!string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.GuestCode))
            {
                Debug.Log("[WaitLoginStateLoginCanvasController::CheckDeepLinkWhenAppResume] Get guest code info.");
                roomIdInputField.text = ExtendArgumentUtils.LoginRoom.RoomId;
                passwordField.text = ExtendArgumentUtils.LoginRoom.GuestCode;
            }
            EventBus.TriggerEvent(new UI2DRoomIdPasswordConfirmClickEvent(roomIdInputField.text, passwordField.text));
            EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.DirectLink));
        }

        private void OnAppPause(bool inPause)
        {
        }

        /// <summary>
        /// Empties both inputs and lets the view reset their visual state; SetMode calls this
        /// whenever it resets data.
        /// </summary>
        private void ClearRoomPasswordCache()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::ClearRoomPasswordCache]");
            roomIdInputField.text = "";
            passwordField.text = "";
            waitLoginStateCanvasView.ResetInputFieldUi();
        }
        #endregion

        #region UI Event Trigger

        public void OnPcCloseCodeViewUiButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnPcCloseCodeViewUiButtonClick]");
            SetMode(ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice, true);
        }

        public void OnSwitchToAgendaAndSpecialRoomModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSwitchToAgendaAndSpecialRoomModeButtonClick]");
            SetMode(ViewerLoginUiMode.AgendaAndSpecialRoom);
        }

        /// <summary>
        /// Phones and iPads switch to the plain code view. Other platforms use the overlay mode,
        /// which keeps the agenda and office lists visible beneath the code panel.
        /// </summary>
        public void OnSwitchToCodeModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSwitchToCodeModeButtonClick]");

            if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ||
                VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                SetMode(ViewerLoginUiMode.Code);
                return;
            }

            SetMode(ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
        }

        public void OnSwitchToAgendaModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSwitchToAgendaModeButtonClick]");
            SetMode(ViewerLoginUiMode.Agenda);
        }

        public void OnSwitchToMobileSelfAgendaModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSwitchToMobileSelfAgendaModeButtonClick]");
            SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
        }

        /// <summary>
        /// Any mode other than Agenda, including None or SpecialRoom, switches to Agenda.
        /// </summary>
        public void OnToggleSwitchAgendaSpecialRoomModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnToggleSwitchAgendaSpecialRoomModeButtonClick]");
            if (currentUiMode == ViewerLoginUiMode.Agenda)
            {
                SetMode(ViewerLoginUiMode.SpecialRoom);
            }
            else
            {
                SetMode(ViewerLoginUiMode.Agenda);
            }
        }

        /// <summary>
        /// The same toggle for the mobile modes; from any mode other than the mobile agenda mode it
        /// goes to Mobile_SelfOffice_Agenda.
        /// </summary>
        public void OnToggleSwitchMobileAgendaPersonalModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnToggleSwitchMobileAgendaPersonalModeButtonClick]");
            if(currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda)
            {
                SetMode(ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice);
            }
            else
            {
                SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
            }
        }

        /// <summary>
        /// Refreshes whichever list the current mobile mode shows; in any other mode it only logs
        /// an error.
        /// </summary>
        public void OnMobileRefreshButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnMobileRefreshButtonClick]");
            if (this.currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda)
            {
                agendaController?.OnRefreshAgendaButtonClick();
            }
            else if (this.currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice)
            {
                personalOfficeController?.OnRefreshPersonalOfficeButtonClick();
            }
            else
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnMobileRefreshButtonClick] Un-expected case.");
            }
        }

        /// <summary>
        /// Unlike the toggle above, a mode outside the two mobile modes is left unchanged and
        /// logged as an error.
        /// </summary>
        public void OnMobileSwitchAgendaAndOfficeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnMobileSwitchAgendaAndOfficeButtonClick]");
            if(this.currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda)
            {
                this.SetMode(ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice);
            }
            else if(this.currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice)
            {
                this.SetMode(ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
            }
            else
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnMobileSwitchAgendaAndOfficeButtonClick] Un-expected case.");
            }
        }

        public void OnSwitchToSpecialRoomModeButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSwitchToSpecialRoomModeButtonClick]");
            SetMode(ViewerLoginUiMode.SpecialRoom);
        }

        /// <summary>
        /// Central mode switch. It stores the mode, optionally resets the inputs and error text,
        /// then shows or hides the code panel, agenda list, office lists and mobile title items.
        /// Example: Mobile_SelfOffice_PersonalOffice on a phone shows the self-office entry, the
        /// personal office list and the mobile title with the office title key, and hides the code
        /// panel and agenda list.
        /// </summary>
        private void SetMode(ViewerLoginUiMode mode, bool isNeedResetData = true)
        {
            // Without the agenda controller nothing changes, not even currentUiMode, so the screen
            // keeps its previous layout.
            if (agendaController == null)
            {
                Debug.Log("[WaitLoginStateLoginCanvasController::SetMode] Unexpect case, can't switch mode.");
                return;
            }
            Debug.Log("[WaitLoginStateLoginCanvasController::SetMode] mode:" + mode.ToString());

            currentUiMode = mode;

            // After a reset, the join button is active only in the four code modes, where the user
            // types input. List modes wait for an item click to activate it.
            if (isNeedResetData)
            {
                ClearRoomPasswordCache();
                SetErrorMessage("");
                SetLoginButtonInteractable(currentUiMode == ViewerLoginUiMode.Code ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
            }

            // The code panel shows for Code and for the three CodeOverlay modes.
            if (codeViewRoot != null)
            {
                bool isActive = (currentUiMode == ViewerLoginUiMode.Code ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                SetGameObjectActive(this.codeViewRoot, isActive);
            }

            if(agendaController != null)
            {
                // Example: SpecialRoom and Mobile_SelfOffice_PersonalOffice are not in this list,
                // so the agenda list is hidden in those modes, while CodeOverlayAgenda keeps it
                // visible under the code panel.
                bool isAgendaVisible = (currentUiMode == ViewerLoginUiMode.AgendaAndSpecialRoom ||
                    currentUiMode == ViewerLoginUiMode.Agenda ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial ||
                    currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice ||
                    currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
                agendaController.SetUiVisible(isAgendaVisible);
            }

            // On PC, both office lists show together only in the two combined modes. Phones, iPads
            // and any other platform follow the mobile rules in the else branch.
            if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.PC)
            {
                if(selfOfficeController != null)
                {
                    bool isSelfOfficeVisible = this.isSupportPersonalOffice &&
                        (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice ||
                        currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                    this.selfOfficeController.SetUiVisible(isSelfOfficeVisible);
                }

                if(personalOfficeController != null)
                {
                    bool isPersonalOfficeVisible = this.isSupportPersonalOffice &&
                        (currentUiMode == ViewerLoginUiMode.Agenda_SelfOffice_PersonalOffice ||
                        currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice);
                    this.personalOfficeController.SetUiVisible(isPersonalOfficeVisible);
                }
            }
            else
            {
                // On mobile, the self-office entry shows in both mobile modes, while the personal
                // office list shows only in the personal office mode.
                if(selfOfficeController != null)
                {
                    bool isSelfOfficeVisible = this.isSupportPersonalOffice && (currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice ||
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda);
                    this.selfOfficeController.SetUiVisible(isSelfOfficeVisible);
                }

                if(personalOfficeController != null)
                {
                    bool isPersonalOfficeERoomListVisible = this.isSupportPersonalOffice && 
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice;
                    this.personalOfficeController.SetUiVisible(isPersonalOfficeERoomListVisible);
                }

                if (waitLoginStateCanvasView != null)
                {
                    // Title text is set only for the two mobile modes; other modes keep the last
                    // text while the title root is hidden below.
                    if(currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda)
                    {
                        waitLoginStateCanvasView.SetMobileTitleItemModeText("STRING_LobbyUI_MeetingList_Agenda_Title");
                    }
                    else if(currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice)
                    {
                        waitLoginStateCanvasView.SetMobileTitleItemModeText("STRING_LobbyUI_PersonalOffice_List_Title");
                    }

                    // The join button, title root and switch button share one condition; the
                    // switch button also requires personal office support, because it toggles to
                    // the office list.
                    bool isAgendaTitleItemsVisible = currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda ||
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice;
                    waitLoginStateCanvasView.SetMobileJoinButtonVisible(isAgendaTitleItemsVisible);
                    waitLoginStateCanvasView.SetMobileTitleItemsRootVisible(isAgendaTitleItemsVisible);
                    waitLoginStateCanvasView.SetMobileSwitchModeButtonVisible(isAgendaTitleItemsVisible && isSupportPersonalOffice);
                }
            }
        }
        #endregion

        /// <summary>
        /// Prefills the login inputs with the cached room data, if any, so users can
        /// rejoin the room quickly.
        /// </summary>
        private void HandleMeetingDataExist()
        {
            // Each link of the chain is checked because the manager, its session data or the
            // current room may be missing. With no cached room, the screen stays as SetMode left
            // it.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null
                && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null)
            {
                SetLoginButtonInteractable(false);
                SetLoadingIconVisible(true);

                roomIdInputField.text = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
                passwordField.text = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            }
        }

        /// <summary>
        /// Handle of the quit-button polling loop, held so OnDisable can stop it.
        /// </summary>
        private Coroutine checkUIByStatusCoroutine;
        /// <summary>
        /// Every 0.5 seconds, shows the quit button only in WaitLoginState or NewLobbyLandingState
        /// and hides it in any other state. With no quit button assigned, the coroutine ends at
        /// once without looping.
        /// </summary>
        private IEnumerator CheckUIByStatusCoroutine()
        {
            if (quitBtn != null)
            {
                while (true)
                {
                    switch ((VRMeetingStateEnum)VRMeetingStateManager.instance.GetCurStateId())
                    {
                        case VRMeetingStateEnum.WaitLoginState:
                        case VRMeetingStateEnum.NewLobbyLandingState:
                            {
                                quitBtn.SetActive(true);
                                break;
                            }
                        default:
                            {
                                quitBtn.SetActive(false);
                                break;
                            }
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        /// <summary>
        /// Agenda, self-office and personal-office selections join through here, so a stored room
        /// token is honoured.
        /// </summary>
        public void OnJoinRoomByAgendaView()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomByAgendaView]");
            OnJoinRoomClick(true);
        }

        /// <summary>
        /// Clears the title and token from any earlier list click, so they do not carry over into
        /// later joins.
        /// </summary>
        public void OnJoinRoomByCodeView()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomByCodeView]");
            this.roomTitle = "";
            this.roomToken = "";
            OnJoinRoomClick();
        }

        /// <summary>
        /// Chooses the join path from the global state. In the login and lobby-landing states the
        /// request goes out on the event bus; in any other state the room is joined directly as a
        /// file room. Both paths hide the join button and show the loading icon until a result,
        /// error or cancel restores them.
        /// </summary>
        public void OnJoinRoomClick(bool isAgendaUi = false)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] Join by agenda:" + isAgendaUi);

            switch ((VRMeetingStateEnum)VRMeetingStateManager.instance.GetCurStateId())
            {
                case VRMeetingStateEnum.WaitLoginState:
                case VRMeetingStateEnum.NewLobbyLandingState:
                    {
                        Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] in waitLoginSate to login room");
                        SetLoginButtonInteractable(false);
                        SetLoadingIconVisible(true);

                        // Telemetry labels: joins from the list side are reported as ManualInput,
                        // and joins from the code view or the Enter key as InputBox.
                        TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod nowMethod;
                        if (isAgendaUi)
                        {
                            nowMethod = TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.ManualInput;
                        }
                        else
                        {
                            nowMethod = TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.InputBox;
                        }

                        // A token join is used only from the list side; the code view and the
                        // Enter key take the ID-and-code branch.
                        if (isAgendaUi && this.roomToken != "")
                        {
                            // A self-office selection carries no room ID. The personal-space event
                            // is handled by OnViewerModeJoinPersonalSpace in this class, which
                            // looks the office up on the server.
                            if(this.roomToken == this.FAKE_SELFOFFICE_TOKEN)
                            {
                                Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] Join self office");
                                EventBus.TriggerEvent(new ViewerModeJoinPersonalSpaceEvent(true));
                            }
                            else
                            {
                                Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] Join by token");
                                EventBus.TriggerEvent(new RecurrentMeetingClickedConfirmEvent(roomIdInputField.text, passwordField.text, roomToken));
                            }
                        }
                        else
                        {
                            Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] Join by id/password");
                            EventBus.TriggerEvent(new UI2DRoomIdPasswordConfirmClickEvent(roomIdInputField.text, passwordField.text));
                        }
                        // Telemetry fires once per click, after whichever join event was sent.
                        EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(nowMethod));
                    }
                    break;
                default:
                    {
                        Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] not in waitLoginSate to login room");

                        SetLoginButtonInteractable(false);
                        SetLoadingIconVisible(true);

                        // Outside the login states, the typed or selected ID and code go to the
                        // file-room web request; the token is not used there.
                        JoinFileRoom();
                    }
                    break;
            }
        }

        /// <summary>
        /// An empty message only clears the displayed error and leaves the button and loading state
        /// unchanged. A non-empty one ends the pending join by restoring the button and hiding the
        /// loading icon.
        /// </summary>
        private void OnLoginMenuErrMsg(LoginMenuErrMsgEvent errMsgEvent)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnLoginMenuErrMsg] " + errMsgEvent.errMsg);
            if (!string.IsNullOrEmpty(errMsgEvent.errMsg))
            {
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
            }
            SetErrorMessage(errMsgEvent.errMsg);
        }

        /// <summary>
        /// Raises the lobby sign-out button event. Escape and the options menu's Quit entry route
        /// here too.
        /// </summary>
        public void OnQuitBtnClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnQuitBtnClick]");
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.SignOutBtn));
        }

        public void OnVersionWarningBtnClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnVersionWarningBtnClick]");
            // Opens the viewer version-check overlay in its icon-hint form.
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.IconHint, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.ViewerOnly));
        }

        /// <summary>
        /// index tells the view which field to highlight; the flag lets Update force IME
        /// composition on while focus stays.
        /// </summary>
        public void OnSelectInputField(int index)
        {
            isSelectedInputField = true;
            waitLoginStateCanvasView.OnSelectInputField(index);
        }

        public void OnDeSelectInputField(int index)
        {
            isSelectedInputField = false;
            waitLoginStateCanvasView.OnDeSelectInputField(index);
            // Returns IME to Auto once the field loses focus, undoing what Update forced.
            Input.imeCompositionMode = IMECompositionMode.Auto;
        }

        public void OnButtonHover(int index)
        {
            waitLoginStateCanvasView.OnButtonHover(index);
        }

        public void OnButtonExit(int index)
        {
            waitLoginStateCanvasView.OnButtonExit(index);
        }

        /// <summary>
        /// WaveVR and OculusVRMobile get a confirm-only upgrade dialog. Other platforms get a
        /// confirm/cancel dialog whose confirm opens the pricing page in
        /// OnReceiveCommonConfirmMenuClicked.
        /// </summary>
        public void OnUpSellButtonClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnUpSellButtonClick]");
            if(VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.WaveVR || VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.OculusVRMobile)
            {
                string title_Upgrade = "STRING_Business_Menu_Title_UpgradeAIO";
                string msg = "STRING_Business_Menu_Content_UpgradeAIO";
                // The third argument receives the untranslated key, while the title and message
                // are passed as translated text.
                string msg_IncludeRoom = msg;

                EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                    LanguageManager.Instance.GetTextValue(title_Upgrade),
                    LanguageManager.Instance.GetTextValue(msg),
                    msg_IncludeRoom,
                    CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                    CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellAIODialog,
                    VRMeetingDialogManager.DialogType.Confirm,
                    "STRING_Viewer_MessageMenu_Btn_Confirm",
                    "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
            }
            else
            {
                string titleKey = "STRING_Business_Menu_Title_Upgrade";
                string msg = "STRING_Business_Menu_Content_Upgrade";
                string msg_IncludeRoom = msg;

                EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                    LanguageManager.Instance.GetTextValue(titleKey),
                    LanguageManager.Instance.GetTextValue(msg),
                    msg_IncludeRoom,
                    CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                    CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellDialog,
                    VRMeetingDialogManager.DialogType.ConfirmCancel,
                    "STRING_MessageMenu_Btn_LearnMore",
                    "STRING_MessageMenu_Btn_NotRightNow"));
            }
        }

        /// <summary>
        /// The confirm event is shared by all common dialogs; DialogGoal narrows handling to the
        /// two upsell goals raised in OnUpSellButtonClick.
        /// </summary>
        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnReceiveCommonConfirmMenuClicked] Menu is null.");
                return;
            }
            Debug.Log("[WaitLoginStateLoginCanvasController::OnReceiveCommonConfirmMenuClicked] goal:" + nowEvent.menuController.DialogGoal);

            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellDialog)
            {
                // "Learn more" opens the pricing page through Application.OpenURL, then closes the
                // dialog.
                Application.OpenURL(BusinessProfileUtils.PricingPageUrl);

                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellAIODialog)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }
        }
        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnReceiveCommonCancelMenuClicked] Menu is null.");
                return;
            }
            Debug.Log("[WaitLoginStateLoginCanvasController::OnReceiveCommonCancelMenuClicked] goal:" + nowEvent.menuController.DialogGoal);

            // Cancel on either upsell dialog only closes it.
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellDialog || nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrUpSellLobbyUpSellAIODialog)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }
        }

        /// <summary>
        /// Reacts only to the Language setting. It refreshes the view text, reapplies the mobile
        /// title key for the current mode and tells each child controller to relocalize. Child
        /// controllers are told even when the view is missing.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                if(waitLoginStateCanvasView != null)
                {
                    Debug.Log("[WaitLoginStateLoginCanvasController::OnPDSSettingsChangedEvent] Language change:" + theEvent.newSettingValue);
                    waitLoginStateCanvasView.ChangeLanguage();

                    if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ||
                        VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
                    {
                        // Update title item mode
                        if (currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda)
                        {
                            waitLoginStateCanvasView.SetMobileTitleItemModeText("STRING_LobbyUI_MeetingList_Agenda_Title");
                        }
                        else if (currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice)
                        {
                            waitLoginStateCanvasView.SetMobileTitleItemModeText("STRING_LobbyUI_PersonalOffice_List_Title");
                        }
                    }
                }
                if (agendaController != null)
                {
                    agendaController.OnLanguageChange();
                }
                if (selfieController != null)
                {
                    selfieController.OnLanguageChange();
                }
                if(optionsMenuController != null)
                {
                    optionsMenuController.OnLanguageChange();
                }
            }
        }

        /// <summary>
        /// Only the three button types below change this screen; any other type is ignored.
        /// </summary>
        private void OnNewLobbyBtnClickedEvent(NewLobbyBtnClickedEvent theEvent)
        {
            switch(theEvent.btnType)
            {
                // Choosing the personal space hides the login UI and shows the center logo. The
                // cancel cases reverse this and re-enable joining.
                case NewLobbyLandingBtnType.LobbyPersonalSpaceBtn:
                    {
                        VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);
                        VRMeeting2DMenuManager.instance.ShowCenterLogo(true);
                        SetGameObjectActive(this.uiRoot, false);
                        break;
                    }
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                case NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn:
                    {
                        SetGameObjectActive(this.uiRoot, true);
                        SetLoginButtonInteractable(true);
                        SetLoadingIconVisible(false);
                        VRMeeting2DMenuManager.instance.SetMsgTextEmpty(true);
                        VRMeeting2DMenuManager.instance.ShowCenterLogo(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only a successful join hides the login UI; a failure changes nothing here.
        /// </summary>
        private void OnNewLobbyJoinRoomCompleteEvent(NewLobbyJoinRoomCompleteEvent theEvent)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnNewLobbyJoinRoomCompleteEvent] isSuccess:" + theEvent.isSuccess);
            if (theEvent.isSuccess)
            {
                VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);
                VRMeeting2DMenuManager.instance.ShowCenterLogo(true);
                SetGameObjectActive(this.uiRoot, false);
            }
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnViewerModeUiOrientationChangeEvent] orientation:" + theEvent.uiOrientation);
            HandleUiOrientationChange();
        }

        /// <summary>
        /// Stores the chosen agenda meeting's ID and code in the inputs and keeps its token. It
        /// enables joining and resets item display in both office lists, so the next join uses this
        /// meeting.
        /// </summary>
        private void OnAgendaRoomItemClick(string roomId, string roomCode, string roomTitle, string roomToken, string sceneKey)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnAgendaRoomItemClick] roomId:" + roomId);
            roomIdInputField.text = roomId;
            passwordField.text = roomCode;
            this.roomTitle = roomTitle;
            this.roomToken = roomToken;

            SetLoginButtonInteractable(true);
            if(personalOfficeController != null)
            {
                personalOfficeController.ResetItemsDisplayMode();
            }
            if (selfOfficeController != null)
            {
                selfOfficeController.ResetItemsDisplayMode();
            }
        }

        /// <summary>
        /// After an agenda refresh, the join button is re-enabled when a token is selected and the
        /// personal office list contains that room.
        /// </summary>
        private void OnAgendaRefreshCallback()
        {
            if (!string.IsNullOrEmpty(roomToken) && personalOfficeController.IsContainTargetRoom(roomToken))
            {
                Debug.Log("[WaitLoginStateLoginCanvasController::OnAgendaRefreshCallback] Find target room, enable join button");
                SetLoginButtonInteractable(true);
            }
        }

        /// <summary>
        /// A special-room selection carries no token, so a list-side join goes by ID and code.
        /// </summary>
        private void OnSpecialRoomItemClick(string roomId, string roomCode, string roomTitle)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSpecialRoomItemClick] roomId:" + roomId);
            roomIdInputField.text = roomId;
            passwordField.text = roomCode;
            this.roomTitle = roomTitle;
            this.roomToken = "";

            SetLoginButtonInteractable(true);
            agendaController.ResetItemsDisplayMode();
        }

        /// <summary>
        /// A selfie click toggles the options menu's visibility.
        /// </summary>
        private void OnSelfieItemClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSelfieItemClick]");
            bool isVisible = optionsMenuController.IsVisible();
            optionsMenuController.SetVisible(!isVisible);
        }

        /// <summary>
        /// Settings and SendLog are forwarded to the public callbacks when another component has
        /// set them. After any button, including Close, the options menu is hidden.
        /// </summary>
        private void OnOptionsMenuButtonClick(OptionsMenuButtons buttonType)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnOptionsMenuButtonClick] buttonType:" + buttonType);
            switch(buttonType)
            {
                case OptionsMenuButtons.AvatarSelect:
                    {
                        EventBus.TriggerEvent(new ViewerModeAvatarSelectionUiOpenEvent());
                        break;
                    }
                case OptionsMenuButtons.Settings:
                    {
                        if(optionsSettingCallback != null)
                        {
                            optionsSettingCallback();
                        }
                        break;
                    }
                case OptionsMenuButtons.Quit:
                    {
                        OnQuitBtnClick();
                        break;
                    }
                case OptionsMenuButtons.SendLog:
                    {
                        if (optionsSendLogCallback!= null)
                        {
                            optionsSendLogCallback();
                        }
                        break;
                    }
                case OptionsMenuButtons.Close:
                    {
                        break;
                    }
            }
            optionsMenuController.SetVisible(false);
        }
        /// <summary>
        /// Assigned from outside. While left null, the matching options menu button only closes the
        /// menu.
        /// </summary>
        public Action optionsSettingCallback;
        public Action optionsSendLogCallback;

        /// <summary>
        /// The self office needs no ID or code, so both inputs are cleared and the token is set to
        /// FAKE_SELFOFFICE_TOKEN, which OnJoinRoomClick turns into a personal-space event. Item
        /// display in the other two lists is reset.
        /// </summary>
        private void OnSelfOfficeClick()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnSelfOfficeClick] ");
            roomIdInputField.text = "";
            passwordField.text = "";
            this.roomTitle = "";
            this.roomToken = FAKE_SELFOFFICE_TOKEN;

            SetLoginButtonInteractable(true);
            agendaController?.ResetItemsDisplayMode();
            personalOfficeController?.ResetItemsDisplayMode();
        }

        /// <summary>
        /// Stores the office room's ID, code and token, so the next list-side join goes by token.
        /// </summary>
        private void OnPersonalOfficeRoomClick(string roomId, string roomCode, string roomToken)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnPersonalOfficeRoomClick] roomId:" + roomId);
            roomIdInputField.text = roomId;
            passwordField.text = roomCode;
            this.roomTitle = "";
            this.roomToken = roomToken;

            SetLoginButtonInteractable(true);
            agendaController?.ResetItemsDisplayMode();
            selfOfficeController?.ResetItemsDisplayMode();
        }

        /// <summary>
        /// After a personal office refresh, if the list contains the selected token room, the join
        /// button is deactivated.
        /// </summary>
        private void OnPersonalOfficeRefreshCallback()
        {
            if(!string.IsNullOrEmpty(roomToken) && personalOfficeController.IsContainTargetRoom(roomToken))
            {
                Debug.Log("[WaitLoginStateLoginCanvasController::OnPersonalOfficeRefreshCallback] Find target room, reset join button");
                SetLoginButtonInteractable(false);
            }
        }

        // The self office's join asks the backend for the user's offices, whose answer joins the office.
        private void OnViewerModeJoinPersonalSpace(ViewerModeJoinPersonalSpaceEvent theEvent)
        {
            new WebServiceRoomManagementHelper().GetPersonalOfficeList(VRMeetingDataManager.instance.IPData.CountryCode, OnGetSelfPersonalOffice);
        }

        /// <summary>
        /// Success requires nResultCode 1. The result object is cast to a room list, and the first
        /// room's ID, host code and token are sent as a recurrent meeting join; with two offices
        /// returned, the one at index 0 is joined. A null or empty list only logs an error.
        /// </summary>
        private void OnGetSelfPersonalOffice(AccountBaseResult accountBaseResult)
        {
            if(accountBaseResult.nResultCode != 1)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnGetSelfPersonalOffice] Fail. result: " + accountBaseResult.nResultCode);
                return;
            }

            List<MeetingRoomInfo> meetingRoomInfo = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();
            if(meetingRoomInfo != null && meetingRoomInfo.Count > 0)
            {
                EventBus.TriggerEvent(new RecurrentMeetingClickedConfirmEvent(meetingRoomInfo[0].roomId, meetingRoomInfo[0].hostCode, meetingRoomInfo[0].token));
                return;
            }

            Debug.LogError("[WaitLoginStateLoginCanvasController::OnGetSelfPersonalOffice] Fail. List is empty.");
        }

        /// <summary>
        /// Each frame, Enter or keypad Enter joins by ID and code while the join button is active,
        /// and IME is kept on while an input field is focused.
        /// </summary>
        void Update()
        {
            // A join deactivates the button, so repeated Enter presses send no second request
            // until an error or cancel restores it.
            if (loginBtn.activeInHierarchy)
            {
                // Detect Enter key pressed
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    OnJoinRoomClick();
                }
            }

            // Writes the IME mode only when it is not already On, rather than on every frame.
            if(isSelectedInputField && waitLoginStateCanvasView != null && waitLoginStateCanvasView.IsInputFieldFocus())
            {
                if(Input.imeCompositionMode != IMECompositionMode.On)
                {
                    Input.imeCompositionMode = IMECompositionMode.On;
                }
            }
        }

        /// <summary>
        /// Escape behaves like the quit button.
        /// </summary>
        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnEscapeButtonPressDownEvent]");
            OnQuitBtnClick();
        }

        #region Creating Or Joining a File Room
        #region Joining a File Room
        /// <summary>
        /// Validates both fields, stores them as the current meeting room on the official server
        /// and sends a join request. Completion and error arrive in the two callbacks below.
        /// </summary>
        private void JoinFileRoom()
        {
            // Empty input ends the attempt at once, with a localized error and the join button
            // restored.
            if (roomIdInputField.text == string.Empty || passwordField.text == string.Empty)
            {
                string errMsg = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField");
                SetErrorMessage(errMsg);
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
                return;
            }
            // Creates the session's current room data, which the request below and the success
            // coroutine read back.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(roomIdInputField.text, passwordField.text, MultiplayerServer.OfficialServer);
            Debug.Log("[WaitLoginStateLoginCanvasController] Joining file room.");

            EnterContentRoomData contentRoomData = new EnterContentRoomData();
            contentRoomData.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            contentRoomData.password = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            // The request is built from the stored session data rather than from the fields, so it
            // is checked again before sending.
            if (string.IsNullOrEmpty(contentRoomData.roomId) || string.IsNullOrEmpty(contentRoomData.password))
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController] File room ID or password is null.");
                return;
            }

            VrMeetingWebServiceHelper ws = new VrMeetingWebServiceHelper();
            ws.JoinFileRoomRequest(contentRoomData, OnJoinOrCreateFileRoomComplete, OnJoinOrCreateFileRoomError);
        }

        /// <summary>
        /// The callback starts a coroutine because the success path waits frames between steps.
        /// </summary>
        private void OnJoinOrCreateFileRoomComplete(FileRoomData fileRoomData)
        {
            StartCoroutine(OnJoinOrCreateFileRoomCompleteCoroutine(fileRoomData));
        }

        /// <summary>
        /// Applies a file-room join result. On success it stores the room data, picks the server
        /// URL, sets host status, saves personal data and raises LoginSuccessBy2DUIEvent. On
        /// failure it shows a localized error and restores joining.
        /// </summary>
        private IEnumerator OnJoinOrCreateFileRoomCompleteCoroutine(FileRoomData fileRoomData)
        {
            if (fileRoomData == null)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnJoinOrCreateFileRoomCompleteCoroutine] Unexpected case, file room data is null.");
                yield break;
            }
            Debug.Log("[WaitLoginStateLoginCanvasController::OnJoinOrCreateFileRoomCompleteCoroutine] room: " + fileRoomData.roomId + ", user limit: " + fileRoomData.maxNumberCanJoin);
            // Without session data the result cannot be stored, so the join is abandoned and the
            // button restored.
            if (null == VRMeetingDataManager.instance.SessionData)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController::OnJoinOrCreateFileRoomCompleteCoroutine] SessionData is null");
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
                yield break;
            }

            if (fileRoomData != null)
            {
                if (fileRoomData.success)
                {
                    VRMeetingDataManager.instance.SessionData.SetFileRoomData(fileRoomData);

                    // An empty area address falls back to the default server; otherwise later web
                    // requests go to the returned address.
                    if (string.IsNullOrEmpty(fileRoomData.areaAddress))
                    {
                        // Use the default server by official link
                        WebRequestManager.Instance.ResetServerUrl();
                        Debug.LogWarning("[WaitLoginStateLoginCanvasController] Server returned empty URL, use the default \"join room\" URL instead");
                    }
                    else
                    {
                        WebRequestManager.Instance.ServerUrl = fileRoomData.areaAddress;
                    }

                    VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = fileRoomData.isHost;
                    yield return null;// yield because isHost info is used inside the following method
                }
                else
                {
                    string errorMessage;
                    // The server error maps to a localization key. If that key has no text, the
                    // generic incorrect-info message is shown instead.
                    string l10nKey = WebRequestManager.Instance.GetErrorMsgL10nKey(fileRoomData.error);
                    errorMessage = LanguageManager.Instance.GetTextValue(l10nKey);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_IncorrectInfo");
                    }

                    SetErrorMessage(errorMessage);

                    Debug.Log("[WaitLoginStateLoginCanvasController][Leave][OnJoinOrCreateFileRoomComplete] join room success is false, time : " + Time.realtimeSinceStartup);

                    SetLoginButtonInteractable(true);
                    SetLoadingIconVisible(false);
                    yield break;
                }
            }
            else
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController] Joining file room successfully but the file room data does not exist.");
                Debug.Log("[WaitLoginStateLoginCanvasController][Leave][OnJoinOrCreateFileRoomComplete] join room return data is null, time : " + Time.realtimeSinceStartup);

                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
                yield break;
            }

            // Ensures the change of isHost being applied
            yield return null;

            // Personal data is saved to the server next, so the join stops if it is missing.
            if (null == VRMeetingDataManager.instance.PersonalSavedData)
            {
                Debug.LogError("[WaitLoginStateLoginCanvasController][OnJoinOrCreateFileRoomCompleteCoroutine] PersonalSavedData is null, the data from server might be incorrect");
               
                SetLoginButtonInteractable(true);
                SetLoadingIconVisible(false);
                yield break;
            }

            // After the save and a 0.01-second wait, both the join button and the loading icon are
            // hidden and success is announced on the bus.
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            yield return new WaitForSeconds(0.01f);
            SetLoginButtonInteractable(false);
            SetLoadingIconVisible(false);
            EventBus.TriggerEvent(new LoginSuccessBy2DUIEvent());
            VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);

        }

        /// <summary>
        /// Turns a request error into "LoginFailed: detail". "unknown error" and
        /// "invalidmeetingroomid" match case-insensitively and become localized text, three
        /// web-request keys match exactly and are translated, and anything else is shown as given.
        /// Example: "InvalidMeetingRoomId" becomes the localized failed prefix, a colon and the
        /// invalid ID/password text.
        /// </summary>
        private void OnJoinOrCreateFileRoomError(string errorMessage)
        {
            if ("unknown error" == errorMessage.ToLower())
            {
                errorMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_UnknownError");
            }
            else if ("invalidmeetingroomid" == errorMessage.ToLower())
            {
                errorMessage = LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password");
            }
            else if("STRING_Web_Request_Error_MeetingRoom_NotStart" == errorMessage ||
                "STRING_Web_Request_Error_MeetingRoom_Expired" == errorMessage ||
                "STRING_Web_Request_Error_Request_Timeout" == errorMessage)
            {
                errorMessage = LanguageManager.Instance.GetTextValue(errorMessage);
            }

            string errorMessage1 = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
            SetErrorMessage(errorMessage1 + ": " + errorMessage);
            Debug.LogError("[WaitLoginStateLoginCanvasController]Joining file room failed: " + errorMessage);
            SetLoginButtonInteractable(true);
            SetLoadingIconVisible(false);
        }

        #endregion Joining a File Room
        #endregion Creating Or Joining a File Room

        #region UI Setting Method

        /// <summary>
        /// Hides the upselling button.
        /// </summary>
        private void UpdateUpSellStatus()
        {
            SetGameObjectActive(upSellBtn, false);
        }

        /// <summary>
        /// The version warning button shows when the home-version check reports that the version is
        /// not valid.
        /// </summary>
        private void UpdateVersionWarningButtonStatus()
        {
            if(VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild)
            {
                SetGameObjectActive(versionWarningBtn, false);
            }
            else
            {
                SetGameObjectActive(versionWarningBtn, true);
            }
        }

        /// <summary>
        /// Activates or deactivates the join button object and mirrors the state to the agenda
        /// list's join button.
        /// </summary>
        private void SetLoginButtonInteractable(bool value)
        {
            SetGameObjectActive(loginBtn, value);
            if (agendaController != null)
            {
                agendaController.SetJoinButtonInteractable(value);
            }
        }

        /// <summary>
        /// The mobile and code-view loading indicators switch together.
        /// </summary>
        private void SetLoadingIconVisible(bool value)
        {
            SetGameObjectActive(loadingBtn, value);
            SetGameObjectActive(codeViewLoadingIcon, value);
        }

        /// <summary>
        /// Routes errors to the panel in use: the code panel's text in the four code modes, and the
        /// agenda list in Agenda or AgendaAndSpecialRoom. In other modes, such as
        /// Mobile_SelfOffice_Agenda, the message is not displayed.
        /// </summary>
        private void SetErrorMessage(string errMsg)
        {
            if (messages != null)
            {
                if (currentUiMode == ViewerLoginUiMode.Code ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgendaAndSpecial ||
                    currentUiMode == ViewerLoginUiMode.CodeOverlayAgenda_SelfOffice_PersonalOffice)
                {
                    // Only display error message while in code login page.
                    messages.SetText(errMsg);
                }
            }
            if (agendaController != null)
            {
                if (currentUiMode == ViewerLoginUiMode.Agenda ||
                    currentUiMode == ViewerLoginUiMode.AgendaAndSpecialRoom)
                {
                    // Only display error message while in agenda login page.
                    agendaController.DisplayErrorMessage(errMsg);
                }
            }
        }

        /// <summary>
        /// Accepts a null object and does nothing with it; SetActive is called only when activeSelf
        /// differs from the requested value.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                    obj.SetActive(value);
            }
        }

        /// <summary>
        /// Redraws the selfie through its controller; it has no effect when none is assigned.
        /// </summary>
        public void RefreshSelfie()
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::RefreshSelfie]");
            if (selfieController != null)
            {
                selfieController.RefreshSelfie();
            }
        }

        #endregion UI Setting Method

        /// <summary>
        /// Refreshes only the view text on the general language event; unlike the settings handler,
        /// it does not update child controllers or mobile titles.
        /// </summary>
        public void OnLanguageChanged(LanguageChangeEvent nowEvent)
        {
            Debug.Log("[WaitLoginStateLoginCanvasController::OnLanguageChanged]" + nowEvent.langCode);

            if (waitLoginStateCanvasView != null)
            {
                waitLoginStateCanvasView.ChangeLanguage();
            }
        }

        #region Handle UI Orientation
        /// <summary>
        /// Lays out by platform. iPad re-evaluates the mobile title items for the current mode and
        /// lets the office controllers relayout. Phones move the list root's top offset by
        /// orientation and let the selfie and self-office controllers relayout. PC and other
        /// platforms are left unchanged.
        /// </summary>
        private void HandleUiOrientationChange()
        {
            if(waitLoginStateCanvasView == null)
            {
                return;
            }

            if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                bool isAgendaTitleItemsVisible = currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_Agenda ||
                        currentUiMode == ViewerLoginUiMode.Mobile_SelfOffice_PersonalOffice;
                waitLoginStateCanvasView.SetMobileJoinButtonVisible(isAgendaTitleItemsVisible);
                waitLoginStateCanvasView.SetMobileTitleItemsRootVisible(isAgendaTitleItemsVisible);
                waitLoginStateCanvasView.SetMobileSwitchModeButtonVisible(isAgendaTitleItemsVisible && isSupportPersonalOffice);

                if (selfOfficeController != null)
                {
                    selfOfficeController.HandleUiOrientationChange();
                }
                if(personalOfficeController != null)
                {
                    personalOfficeController.HandleUiOrientationChange();
                }
            }
            else if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
                if (mobileListRootRectTrans != null)
                {
                    Vector2 rectMaxPos = mobileListRootRectTrans.offsetMax;
                    // Example: portrait with the defaults sets offsetMax.y to -80, and landscape
                    // uses mobileListRootTopLandscape, which is 0 unless set. Only y changes; x
                    // keeps its value.
                    rectMaxPos.y = isPortrait ? mobileListRootTopPortrait : mobileListRootTopLandscape;
                    mobileListRootRectTrans.offsetMax = rectMaxPos;
                }

                if (selfieController != null)
                {
                    selfieController.HandleUiOrientationChange();
                }
                if (selfOfficeController != null)
                {
                    selfOfficeController.HandleUiOrientationChange();
                }
            }
        }
        #endregion

        #region private classes, structs, enums and interface

        /// <summary>
        /// Layouts of the login screen. Modes prefixed Code show the code panel, with the Overlay
        /// ones keeping lists beneath it; Mobile modes serve phones and iPads; the rest are
        /// list-only layouts. None is the value before any SetMode.
        /// </summary>
        private enum ViewerLoginUiMode
        {
            None,
            Code,
            AgendaAndSpecialRoom,

            // Agenda or special room
            Agenda,
            SpecialRoom,
            CodeOverlayAgenda,
            CodeOverlayAgendaAndSpecial,
            Agenda_SelfOffice_PersonalOffice,
            CodeOverlayAgenda_SelfOffice_PersonalOffice,
            Mobile_SelfOffice_Agenda,
            Mobile_SelfOffice_PersonalOffice,
        }
        #endregion
    }
}
