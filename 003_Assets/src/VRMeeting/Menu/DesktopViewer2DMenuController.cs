/*
 * Runs the 2D viewer menu around a DesktopViewer2DMenuView, keeping its status message, language,
 * dialog layout and a set of common UI panels in step with the app. Awake subscribes to login,
 * orientation, language and settings events through EventBus and spawns the scene-asset-download
 * panel, and OnDestroy undoes both. OnEnable fits the canvas and message dialog to the platform
 * and orientation, then starts a coroutine that repeatedly reads the current state id from
 * VRMeetingStateManager and picks the message text for VR or non-VR mode. The agenda, settings,
 * send-log and avatar-select panels come from platform-specific prefabs, switch among each other
 * through callbacks that hide the others and show one, and are destroyed when the app leaves state
 * 39.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;


namespace VRMeeting.Menu
{
    /// <summary>
    /// Most members use desktopViewer2DMenuView without a null check, so SetMenuView must have
    /// stored a valid view before OnEnable or any event handler runs.
    /// </summary>
    public class DesktopViewer2DMenuController : MenuController
    {
        /// <summary>
        /// Created once and kept across disable and enable, because Unity resumes a stored
        /// IEnumerator from its last yield, so re-enabling continues the same loop instead of
        /// building a new one.
        /// </summary>
        private System.Collections.IEnumerator updateMsgTextIEnumerator = null;
        /// <summary>
        /// Handle to the running message loop, used to stop it in OnDisable and before any restart.
        /// </summary>
        private Coroutine updateMsgTextCoroutine = null;

        /// <summary>
        /// Login flags read by state 4 in the message loop. The open event sets the first and
        /// clears the second, the complete event does the reverse, and state ids 0, 1, 3 and 42
        /// clear both.
        /// </summary>
        private bool isLoginSocialMsgMenuOpened = false;
        private bool isLoginSocialComplete = false;
        /// <summary>
        /// Set only by SetMenuView, and left null when the view passed in is not a
        /// DesktopViewer2DMenuView.
        /// </summary>
        private DesktopViewer2DMenuView desktopViewer2DMenuView = null;

        [SerializeField]
        private CommonMessageDlgCanvasController commonMsgDlgController = null;

        [SerializeField]
        private CommonMessageDlgCanvasController mobilePortraitCommonMsgDlgController = null;

        /// <summary>
        /// Chooses which dialog controller gets Escape handling. The portrait controller is
        /// returned only when the regular one is inactive and the portrait one is active. Every
        /// other combination, including both inactive, returns the regular controller.
        /// </summary>
        public CommonMessageDlgCanvasController CurrentCommonMsgDlgController
        {
            get
            {
                //判斷MobilePortrait要顯示哪種MessageDlg
                if (commonMsgDlgController.gameObject.activeSelf == false &&
                    mobilePortraitCommonMsgDlgController.gameObject.activeSelf == true)
                {
                    return mobilePortraitCommonMsgDlgController;
                }

                return commonMsgDlgController;
            }
        }
        /// <summary>
        /// Spawned panel controller. It is null until CreateViewerCommonAgenda succeeds and null
        /// again after destroy, and the visibility methods treat null as "no panel".
        /// </summary>
        private ViewerCommonAgendaController commonViewerAgendaController = null;

        [SerializeField]
        private ViewerCommonUserProfileController commonUserProfileController = null;

        [SerializeField]
        private ViewerCommonLoginAccountController commonLoginAccountController = null;

        [SerializeField]
        private ViewerCommonCanvasWebGameController commonCanvasWebGameController = null;

        /// <summary>
        /// Same lifecycle as the agenda controller: set by the matching Create method and cleared
        /// by the matching Destroy method.
        /// </summary>
        private ViewerCommonSendLogController commonViewerSendLogController = null;
        private ViewerCommonSettingsController commonViewerSettingsController = null;
        private ViewerCommonAvatarSelectController commonViewerAvatarSelectController = null;
        private ViewerCommonSceneAssetDownloadController commonViewerSceneAssetDownloadController = null;

        /// <summary>
        /// Each panel has a prefab set: the Ipad prefab when UiPlatform is Ipad, the Mobile prefab
        /// for MobilePhone, and this plain prefab for any other platform, spawned under the
        /// matching root. An unassigned prefab or root means that panel is never created.
        /// </summary>
        [SerializeField]
        private GameObject commonViewerAgendaPrefab;

        [SerializeField]
        private GameObject commonViewerAgendaMobilePrefab;

        [SerializeField]
        private GameObject commonViewerAgendaIpadPrefab;

        [SerializeField]
        private GameObject commonViewerAgendaSpawnRoot;

        [SerializeField]
        private GameObject commonViewerSendLogPrefab;

        [SerializeField]
        private GameObject commonViewerSendLogMobilePrefab;

        [SerializeField]
        private GameObject commonViewerSendLogIpadPrefab;

        [SerializeField]
        private GameObject commonViewerSendLogSpawnRoot;

        [SerializeField]
        private GameObject commonViewerSettingsPrefab;

        [SerializeField]
        private GameObject commonViewerSettingsMobilePrefab;

        [SerializeField]
        private GameObject commonViewerSettingsIpadPrefab;

        [SerializeField]
        private GameObject commonViewerSettingsSpawnRoot;

        [SerializeField]
        private GameObject commonViewerAvatarSelectPrefab;

        [SerializeField]
        private GameObject commonViewerAvatarSelectMobilePrefab;

        [SerializeField]
        private GameObject commonViewerAvatarSelectIpadPrefab;

        [SerializeField]
        private GameObject commonViewerAvatarSelectSpawnRoot;

        /// <summary>
        /// Only one prefab, used on every platform.
        /// </summary>
        [SerializeField]
        private GameObject commonViewerSceneAssetDownloadPrefab;

        [SerializeField]
        private GameObject commonViewerSceneAssetDownloadSpawnRoot;

        [SerializeField]
        private ViewerCommonNotificationController commonNotificationController = null;

        /// <summary>
        /// Render camera handed to every spawned panel canvas and to the notification canvas.
        /// Panels take the value it has at the moment they are created, so the scene-asset-download
        /// panel gets the camera as it is at Awake.
        /// </summary>
        [SerializeField]
        public Camera UICamera = null;

        /// <summary>
        /// When true, the SetMsgTextByKey wrapper clears the text instead of showing the key. Calls
        /// that go straight to the view ignore this flag.
        /// </summary>
        private bool isMsgSetEmpty = false;

        /// <summary>
        /// Win32 imports used only by the minimize button, so they resolve only where user32.dll
        /// exists.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern System.IntPtr GetActiveWindow();

        /// <summary>
        /// Casts the generic view to the desktop view. A null view logs an error and leaves the
        /// field unchanged. A view of another type logs an error and leaves the field null. On
        /// success the centre logo is shown.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            if (null == view)
            {
                Debug.LogError("[DesktopViewer2DMenuController][SetMenuView] view is null");
                return;
            }

            desktopViewer2DMenuView = view as DesktopViewer2DMenuView;
            if (null == desktopViewer2DMenuView)
            {
                Debug.LogError("[DesktopViewer2DMenuController][SetMenuView] desktopViewer2DMenuView is null");
                return;
            }

            desktopViewer2DMenuView.ShowCenterLogo(true);
        }

        /// <summary>
        /// On phones and iPads, ChangeCommonUiCanvasMatch receives the landscape flag. For example,
        /// a phone in Portrait gives isPortrait true, so the match call gets false and the portrait
        /// dialog becomes the active one. Other platforms keep their layout.
        /// </summary>
        private void OnEnable()
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait ? true : false;

                desktopViewer2DMenuView.ChangeCommonUiCanvasMatch(!isPortrait);
                UpdateCommonMsgObjectActive(isPortrait);
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait ? true : false;

                desktopViewer2DMenuView.ChangeCommonUiCanvasMatch(!isPortrait);
                // On iPad the regular dialog is used in both orientations.
                UpdateCommonMsgObjectActive(false);
            }

            if (commonNotificationController != null)
            {
                commonNotificationController.SetCanvasRenderCamera(UICamera);
                commonNotificationController.SetUiVisible(true);
            }

            desktopViewer2DMenuView.ChangeLanguage();

            // The iterator is built only on the first enable and resumed on later ones.
            if (updateMsgTextIEnumerator == null)
            {
                updateMsgTextIEnumerator = UpdateMsgText();
            }

            // Stops any previous run first, so that two coroutines never advance the same
            // enumerator.
            if (updateMsgTextCoroutine != null)
            {
                StopCoroutine(updateMsgTextCoroutine);
                updateMsgTextCoroutine = null;
            }
            updateMsgTextCoroutine = StartCoroutine(updateMsgTextIEnumerator);
        }

        /// <summary>
        /// Only stops the loop. The enumerator is kept, so the next OnEnable resumes it.
        /// </summary>
        private void OnDisable()
        {
            if (updateMsgTextCoroutine != null)
            {
                StopCoroutine(updateMsgTextCoroutine);
                updateMsgTextCoroutine = null;
            }
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Quits the player. Unity ignores Application.Quit in the editor.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            Debug.Log("OnCloseButtonClicked");
            Application.Quit();
        }

        /// <summary>
        /// Sends show-command 0x02, the Win32 minimize value, to the window that is active when the
        /// button is clicked.
        /// </summary>
        public void OnMinimizeButtonClicked()
        {
            Debug.Log("OnMinimizeButtonClicked");
            ShowWindow(GetActiveWindow(), 0x02);
        }

        public void ShowCenterLogo(bool show)
        {
            desktopViewer2DMenuView.ShowCenterLogo(show);
        }

        /// <summary>
        /// Reports false when no view has been set.
        /// </summary>
        public bool IsCenterLogoVisible()
        {
            if (desktopViewer2DMenuView != null)
                return desktopViewer2DMenuView.IsCenterLogoVisible();
            else
                return false;
        }

        public void SetMirrorMsgActive(bool active)
        {
            desktopViewer2DMenuView.SetMirrorMsgActive(active);
        }

        /// <summary>
        /// The flag is read on each pass of the message loop, so a change shows up on the next pass
        /// rather than immediately.
        /// </summary>
        public void SetMsgTextEmpty(bool isEmpty)
        {
            isMsgSetEmpty = isEmpty;
        }

        /// <summary>
        /// base.Awake runs before the subscriptions. The scene-asset-download panel is created
        /// here, so it lives for the whole life of this component, unlike the other spawned panels.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            EventBus.StartListeningEvent<LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            EventBus.StartListeningEvent<LoginSocialCompleteEvent>(OnLoginSocialComplete);

            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);

            EventBus.StartListeningEvent<LanguageChangeEvent>(OnLanguageChangeEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            CreateViewerCommonSceneAssetDownload();
        }

        /// <summary>
        /// Removes the same five listeners added in Awake, so no events reach a destroyed object,
        /// and schedules the scene-asset-download panel for destruction.
        /// </summary>
        private void OnDestroy()
        {
            EventBus.StopListeningEvent<LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            EventBus.StopListeningEvent<LoginSocialCompleteEvent>(OnLoginSocialComplete);

            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);

            EventBus.StopListeningEvent<LanguageChangeEvent>(OnLanguageChangeEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            DestroyViewerCommonSceneAssetDownload();
        }
        #region functions of create and destroy CommonUI

        /// <summary>
        /// Picks the prefab for the current platform and returns with the field unchanged if the
        /// prefab or root is missing. Otherwise it spawns the panel, assigns the camera and wires
        /// the agenda's settings, send-log and avatar-select options to the navigation handlers
        /// below.
        /// </summary>
        private void CreateViewerCommonAgenda()
        {
            GameObject prefabToSpawn;
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                prefabToSpawn = commonViewerAgendaIpadPrefab;
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                prefabToSpawn = commonViewerAgendaMobilePrefab;
            }
            else
            {
                prefabToSpawn = commonViewerAgendaPrefab;
            }

            if (prefabToSpawn == null || commonViewerAgendaSpawnRoot == null)
                return;

            GameObject go = GameObject.Instantiate(prefabToSpawn, commonViewerAgendaSpawnRoot.transform);
            commonViewerAgendaController = go.GetComponent<ViewerCommonAgendaController>();

            commonViewerAgendaController.SetCanvasRenderCamera(UICamera);

            commonViewerAgendaController.optionsSettingCallback = OnViewerAgendaOptionsSettingButtonClick;
            commonViewerAgendaController.optionsSendLogCallback = OnViewerAgendaSendLogCallback;
            commonViewerAgendaController.optionsAvatarSelectCallback = OnViewerAgendaOptionsAvatarSelectButtonClick;
        }

        /// <summary>
        /// The object is destroyed after a 0.05 s delay, but the field is cleared at once, so the
        /// visibility methods become no-ops immediately.
        /// </summary>
        private void DestroyViewerCommonAgenda()
        {
            if (commonViewerAgendaController != null)
            {
                GameObject.Destroy(commonViewerAgendaController.gameObject, 0.05f);
                commonViewerAgendaController = null;
            }
        }


        /// <summary>
        /// Same platform selection as the agenda. Its back and send-log callbacks lead to the
        /// agenda and the send-log panel.
        /// </summary>
        private void CreateViewerCommonSettings()
        {
            GameObject prefabToSpawn;
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                prefabToSpawn = commonViewerSettingsIpadPrefab;
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                prefabToSpawn = commonViewerSettingsMobilePrefab;
            }
            else
            {
                prefabToSpawn = commonViewerSettingsPrefab;
            }

            if (prefabToSpawn == null || commonViewerSettingsSpawnRoot == null)
                return;

            GameObject go = GameObject.Instantiate(prefabToSpawn, commonViewerSettingsSpawnRoot.transform);
            commonViewerSettingsController = go.GetComponent<ViewerCommonSettingsController>();

            commonViewerSettingsController.SetCanvasRenderCamera(UICamera);

            commonViewerSettingsController.backCallback = OnViewerSettingsBackCallback;
            commonViewerSettingsController.sendLogCallback = OnViewerSettingSendLogCallback;
        }

        private void DestroyViewerCommonSettings()
        {
            if (commonViewerSettingsController != null)
            {
                GameObject.Destroy(commonViewerSettingsController.gameObject, 0.05f);
                commonViewerSettingsController = null;
            }
        }

        /// <summary>
        /// Same platform selection. The back callback's target depends on VR mode, see
        /// OnViewerSendLogBackCallback.
        /// </summary>
        private void CreateViewerCommonSendLog()
        {
            GameObject prefabToSpawn;
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                prefabToSpawn = commonViewerSendLogIpadPrefab;
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                prefabToSpawn = commonViewerSendLogMobilePrefab;
            }
            else
            {
                prefabToSpawn = commonViewerSendLogPrefab;
            }

            if (prefabToSpawn == null || commonViewerSendLogSpawnRoot == null)
                return;

            GameObject go = GameObject.Instantiate(prefabToSpawn, commonViewerSendLogSpawnRoot.transform);
            commonViewerSendLogController = go.GetComponent<ViewerCommonSendLogController>();

            commonViewerSendLogController.SetCanvasRenderCamera(UICamera);

            commonViewerSendLogController.backCallback = OnViewerSendLogBackCallback;
        }

        private void DestroyViewerCommonSendLog()
        {
            if (commonViewerSendLogController != null)
            {
                GameObject.Destroy(commonViewerSendLogController.gameObject, 0.05f);
                commonViewerSendLogController = null;
            }
        }

        /// <summary>
        /// Same platform selection. Confirming an avatar returns to the agenda and leaves the
        /// dressing room.
        /// </summary>
        private void CreateViewerCommonAvatarSelect()
        {
            GameObject prefabToSpawn;
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                prefabToSpawn = commonViewerAvatarSelectIpadPrefab;
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                prefabToSpawn = commonViewerAvatarSelectMobilePrefab;
            }
            else
            {
                prefabToSpawn = commonViewerAvatarSelectPrefab;
            }

            if (prefabToSpawn == null || commonViewerAvatarSelectSpawnRoot == null)
                return;

            GameObject go = GameObject.Instantiate(prefabToSpawn, commonViewerAvatarSelectSpawnRoot.transform);
            commonViewerAvatarSelectController = go.GetComponent<ViewerCommonAvatarSelectController>();

            commonViewerAvatarSelectController.SetCanvasRenderCamera(UICamera);

            commonViewerAvatarSelectController.selectAvatarCallback = OnViewerAvatarSelectConfirmCallback;

        }

        private void DestroyViewerCommonAvatarSelect()
        {
            if (commonViewerAvatarSelectController != null)
            {
                GameObject.Destroy(commonViewerAvatarSelectController.gameObject, 0.05f);
                commonViewerAvatarSelectController = null;
            }
        }

        /// <summary>
        /// Destroy uses the same delayed pattern as the other panels.
        /// </summary>
        private void CreateViewerCommonSceneAssetDownload()
        {
            GameObject prefabToSpawn = commonViewerSceneAssetDownloadPrefab;

            if (prefabToSpawn == null || commonViewerSceneAssetDownloadSpawnRoot == null)
                return;

            GameObject go = GameObject.Instantiate(prefabToSpawn, commonViewerSceneAssetDownloadSpawnRoot.transform);
            commonViewerSceneAssetDownloadController = go.GetComponent<ViewerCommonSceneAssetDownloadController>();

            commonViewerSceneAssetDownloadController.SetCanvasRenderCamera(UICamera);
        }

        private void DestroyViewerCommonSceneAssetDownload()
        {
            if (commonViewerSceneAssetDownloadController != null)
            {
                GameObject.Destroy(commonViewerSceneAssetDownloadController.gameObject, 0.05f);
                commonViewerSceneAssetDownloadController = null;
            }
        }
        #endregion
        #region event handle
        /// <summary>
        /// Clearing the complete flag makes state 4 show an empty message while the social login
        /// menu is open.
        /// </summary>
        private void OnLoginSocialMsgMenuOpen(LoginSocialMsgMenuOpenEvent theEvent)
        {
            Debug.Log("[DesktopViewer2DMenuController::OnLoginSocialMsgMenuOpen]");
            isLoginSocialMsgMenuOpened = true;
            isLoginSocialComplete = false;
        }

        /// <summary>
        /// With the complete flag set, state 4 shows the welcome text. The language refresh
        /// re-applies localized strings after login.
        /// </summary>
        private void OnLoginSocialComplete(LoginSocialCompleteEvent theEvent)
        {
            Debug.Log("[DesktopViewer2DMenuController::LoginSocialMsgMenuCloseEvent]");
            isLoginSocialMsgMenuOpened = false;
            isLoginSocialComplete = true;
            desktopViewer2DMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Uses the same mapping as OnEnable, but reads the event's orientation instead of the
        /// manager's. Any orientation other than Portrait counts as landscape. On iPad the regular
        /// dialog always stays active.
        /// </summary>
        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerModeUiOrientationChangeEvent] orientation:" + theEvent.uiOrientation);
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                bool isLandScape = (theEvent.uiOrientation != ViewerModeUiOrientation.Portrait);
                UpdateCommonMsgObjectActive(false);
                desktopViewer2DMenuView.ChangeCommonUiCanvasMatch(isLandScape);
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                bool isLandScape = (theEvent.uiOrientation != ViewerModeUiOrientation.Portrait);
                // On phones the portrait dialog is active only for Portrait. For example, a
                // Landscape event makes isLandScape true and re-activates the regular dialog.
                UpdateCommonMsgObjectActive(theEvent.uiOrientation == ViewerModeUiOrientation.Portrait);
                desktopViewer2DMenuView.ChangeCommonUiCanvasMatch(isLandScape);
            }
        }

        /// <summary>
        /// This is one of three paths that refresh the view language. The others are the PDS
        /// settings change below and social login completion.
        /// </summary>
        public void OnLanguageChangeEvent(LanguageChangeEvent nowEvent)
        {
            Debug.Log("[DesktopViewer2DMenuController::OnLanguageChangeEvent]" + nowEvent.langCode);

            if (desktopViewer2DMenuView != null)
            {
                desktopViewer2DMenuView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Reacts only to changes of the Language setting. All other setting items are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            Debug.Log("[DesktopViewer2DMenuController::OnPDSSettingsChangedEvent]");

            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (desktopViewer2DMenuView != null)
                {
                    desktopViewer2DMenuView.ChangeLanguage();
                }
            }
        }

        #endregion

        /// <summary>
        /// Each pass checks IsNonVRMode again, runs the matching sub-coroutine to completion, then
        /// waits a frame. A mode switch is therefore picked up on the next pass, and a pass that
        /// waits (state 4 welcome) holds the loop for that time.
        /// </summary>
        private IEnumerator UpdateMsgText()
        {
            while (true)
            {
                if (VRSystem.instance.IsNonVRMode == false)
                    yield return StartCoroutine(UpdateMsgTextByVR());
                else
                    yield return StartCoroutine(UpdateMsgTextByNonVR());

                yield return null;
            }
        }

        /// <summary>
        /// Maps the current state id to the mirror message visibility and the message text. The ids
        /// are compared as plain integers.
        /// </summary>
        private IEnumerator UpdateMsgTextByVR()
        {
            int curStateIndex = VRMeetingStateManager.instance.GetCurStateId();

            switch (curStateIndex)
            {
                // States 0, 1 and 3 hide the mirror message, clear the text directly (ignoring
                // isMsgSetEmpty) and reset both login flags.
                case 0:
                case 1:
                case 3:
                    {
                        desktopViewer2DMenuView.SetMirrorMsgActive(false);
                        desktopViewer2DMenuView.SetMsgText("");
                        isLoginSocialMsgMenuOpened = false;
                        isLoginSocialComplete = false;
                    }
                    break;

                // State 42 resets the login flags and picks the text from the headset. The meeting
                // text needs the device to be ready and the headset worn; otherwise the put-on
                // text is shown.
                case 42:
                    {
                        desktopViewer2DMenuView.SetMirrorMsgActive(false);
                        isLoginSocialMsgMenuOpened = false;
                        isLoginSocialComplete = false;
                        if (VRSystem.instance.IsDeviceReady() && VRSystem.instance.HmdManager.IsWearingHeadset() == true)
                        {
                            SetMsgTextByKey("STRING_DesktopViewer_Meeting");
                        }
                        else
                        {
                            SetMsgTextByKey("STRING_DesktopViewer_PutOn");
                        }
                    }
                    break;

                // The open flag wins over the complete flag. The welcome text goes straight to the
                // view, so isMsgSetEmpty cannot blank it. The flags are not cleared here, so
                // welcome is shown again on every pass, one second apart, until the state leaves
                // 4.
                case 4:
                    {
                        desktopViewer2DMenuView.SetMirrorMsgActive(false);
                        if (isLoginSocialMsgMenuOpened == true)
                        {
                            desktopViewer2DMenuView.SetMsgText("");
                        }
                        else if (isLoginSocialComplete == true)
                        {
                            desktopViewer2DMenuView.SetMsgTextByKey("STRING_DesktopViewer_Welcome");
                            //Login success and wait for Welcome to finish
                            yield return new WaitForSeconds(1.0f);
                        }
                        else
                        {
                            desktopViewer2DMenuView.SetMsgText("");
                        }
                    }
                    break;
                // States 43 and 53 only hide the mirror message and leave the current text as it
                // is.
                case 43:
                case 53:
                    {
                        desktopViewer2DMenuView.SetMirrorMsgActive(false);
                    }
                    break;

                // Any other id shows the mirror message and uses the wrapper, so isMsgSetEmpty can
                // blank it. For example, a device that is ready but a headset that is not worn
                // gives the put-on text.
                default:
                    {
                        desktopViewer2DMenuView.SetMirrorMsgActive(true);
                        if (VRSystem.instance.IsDeviceReady() && VRSystem.instance.HmdManager.IsWearingHeadset() == true)
                        {
                            SetMsgTextByKey("STRING_DesktopViewer_Meeting");
                        }
                        else
                        {
                            SetMsgTextByKey("STRING_DesktopViewer_PutOn");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Non-VR mode always hides the mirror message first. Most messages use position index 2,
        /// while states 0 and 1 and unknown ids clear the text with the view's default position.
        /// </summary>
        private IEnumerator UpdateMsgTextByNonVR()
        {
            desktopViewer2DMenuView.SetMirrorMsgActive(false);

            int curStateIndex = VRMeetingStateManager.instance.GetCurStateId();

            switch (curStateIndex)
            {
                case 0:
                case 1:
                    desktopViewer2DMenuView.SetMsgText("");
                    break;

                // Unlike VR mode, state 42 shows loading here, and together with state 3 it resets
                // the login flags.
                case 3:
                case 42:
                    {
                        desktopViewer2DMenuView.SetMsgTextByKey("STRING_Viewer_Loading", 2);
                        isLoginSocialMsgMenuOpened = false;
                        isLoginSocialComplete = false;
                    }
                    break;

                // Same flag priority and one-second welcome hold as in VR mode, but every branch
                // uses position 2 and the fallback shows loading instead of empty text.
                case 4:
                    {
                        if (isLoginSocialMsgMenuOpened == true)
                        {
                            desktopViewer2DMenuView.SetMsgText("", 2);
                        }
                        else if (isLoginSocialComplete == true)
                        {
                            desktopViewer2DMenuView.SetMsgTextByKey("STRING_DesktopViewer_Welcome", 2);
                            //Login success and wait for Welcome to finish
                            yield return new WaitForSeconds(1.0f);
                        }
                        else
                        {
                            desktopViewer2DMenuView.SetMsgTextByKey("STRING_Viewer_Loading", 2);
                        }
                    }
                    break;

                // Only these ids go through the wrapper, so isMsgSetEmpty can blank their loading
                // text. The loading texts of states 3, 42 and 4 cannot be blanked.
                case 5:
                case 7:
                case 8:
                case 9:
                case 10:
                case 18:
                case 31:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 40:
                    {
                        SetMsgTextByKey("STRING_Viewer_Loading", 2);
                    }
                    break;

                // Any state id not listed clears the message.
                default:
                    {
                        desktopViewer2DMenuView.SetMsgText("");
                    }
                    break;
            }

        }

        /// <summary>
        /// Default position index is 0. While isMsgSetEmpty is set, the text is cleared instead of
        /// localized.
        /// </summary>
        private void SetMsgTextByKey(string key, int posIdx = 0)
        {
            if (isMsgSetEmpty == false)
            {
                desktopViewer2DMenuView.SetMsgTextByKey(key, posIdx);
            }
            else
            {
                desktopViewer2DMenuView.SetMsgText("");
            }
        }

        /// <summary>
        /// Escape goes first to whichever message dialog CurrentCommonMsgDlgController selects, if
        /// it is showing. Otherwise it is broadcast as EscapeButtonPressDownEvent.
        /// </summary>
        private void HandleBackButtonClick()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (CurrentCommonMsgDlgController.IsDialogDisplaying)
                {
                    CurrentCommonMsgDlgController.HandleBackButtonClick();
                }
                else
                {
                    EventBus.TriggerEvent(new EscapeButtonPressDownEvent());
                }
            }
        }

        /// <summary>
        /// Keeps exactly one of the two dialog objects active, which is the state
        /// CurrentCommonMsgDlgController reads to choose between them.
        /// </summary>
        private void UpdateCommonMsgObjectActive(bool isPortrait)
        {
            commonMsgDlgController.gameObject.SetActive(!isPortrait);
            mobilePortraitCommonMsgDlgController.gameObject.SetActive(isPortrait);
        }

        #region functions to control CommonUI

        /// <summary>
        /// Setters do nothing while the panel is not spawned, and the matching getters report
        /// false.
        /// </summary>
        public void SetViewerCommonAgendaVisible(bool value)
        {
            if (commonViewerAgendaController == null)
                return;

            commonViewerAgendaController.SetAgendaVisible(value);
        }

        public bool IsViewerCommonAgendaVisible()
        {
            if (commonViewerAgendaController != null)
                return commonViewerAgendaController.IsAgendaVisible();
            else
                return false;
        }

        /// <summary>
        /// Forwards the simple-mode toggle only when the agenda panel exists.
        /// </summary>
        private void SetViewerCommonAgendaSimpleMode(bool value)
        {
            if (commonViewerAgendaController == null)
                return;

            commonViewerAgendaController.SetSimpleMode(value);
        }

        public void SetViewerCommonUserProfileVisible(bool value)
        {
            if (commonUserProfileController == null)
                return;

            commonUserProfileController.SetProfileVisible(value);
        }

        public bool IsViewerCommonProfileVisible()
        {
            if (commonUserProfileController != null)
                return commonUserProfileController.IsProfileVisible();
            else
                return false;
        }

        /// <summary>
        /// The camera is re-assigned only when showing and only if UICamera is set. Hiding leaves
        /// the canvas camera as it was.
        /// </summary>
        public void SetViewerCommonLoginAccountVisible(bool value)
        {
            Debug.Log(string.Format("[DesktopViewer2DMenuController::SetViewerCommonLoginAccountVisible] value:{0}", value));
            if (commonLoginAccountController == null)
                return;

            if (UICamera != null)
            {
                if (value == true)
                {
                    commonLoginAccountController.SetCanvasRenderCamera(UICamera);
                }
            }

            commonLoginAccountController.SetUiVisible(value);
        }

        public bool IsViewerCommonLoginAccountVisible()
        {
            if (commonLoginAccountController != null)
                return commonLoginAccountController.IsUiVisible();
            else
                return false;
        }

        /// <summary>
        /// Uses the same camera rule as the login account panel: assigned only on show.
        /// </summary>
        public void SetViewerCommonCanvasWebGameVisible(bool value)
        {
            Debug.Log(string.Format("[DesktopViewer2DMenuController::SetViewerCommonCanvasWebGameVisible] value:{0}", value));
            if (commonCanvasWebGameController == null)
                return;

            if (UICamera != null)
            {
                if (value == true)
                {
                    commonCanvasWebGameController.SetCanvasRenderCamera(UICamera);
                }
            }

            commonCanvasWebGameController.SetUiVisible(value);
        }

        public bool IsViewerCommonCanvasWebGameVisible()
        {
            if (commonCanvasWebGameController != null)
                return commonCanvasWebGameController.IsUiVisible();
            else
                return false;
        }

        public void SetViewerCommonSettingsVisible(bool value)
        {
            if (commonViewerSettingsController == null)
                return;

            commonViewerSettingsController.SetUiVisible(value);
        }

        public bool IsViewerCommonSettingsVisible()
        {
            if (commonViewerSettingsController != null)
                return commonViewerSettingsController.IsUiVisible();
            else
                return false;
        }

        public void SetViewerCommonSendLogVisible(bool value)
        {
            if (commonViewerSendLogController == null)
                return;

            commonViewerSendLogController.SetUiVisible(value);
        }

        public bool IsViewerCommonSendLogVisible()
        {
            if (commonViewerSendLogController != null)
                return commonViewerSendLogController.IsUiVisible();
            else
                return false;
        }

        public void SetViewerCommonAvatarSelectVisible(bool value)
        {
            if (commonViewerAvatarSelectController == null)
                return;

            commonViewerAvatarSelectController.SetUiVisible(value);
        }

        public bool IsViewerCommonAvatarSelectVisible()
        {
            if (commonViewerAvatarSelectController != null)
                return commonViewerAvatarSelectController.IsUiVisible();
            else
                return false;
        }
        #endregion

        #region handle states event
        /// <summary>
        /// Does nothing for any state id.
        /// </summary>
        public void HandleEnterAppStateEvent(int stateIndex)
        {

        }

        /// <summary>
        /// Only leaving state 39 tears down the four spawned navigation panels. The
        /// scene-asset-download panel and the serialized panels are not touched.
        /// </summary>
        public void HandleExitAppStateEvent(int stateIndex)
        {
            if (stateIndex == 39)
            {
                DestroyViewerCommonAgenda();
                DestroyViewerCommonSettings();
                DestroyViewerCommonSendLog();
                DestroyViewerCommonAvatarSelect();
            }
        }

        #endregion

        /// <summary>
        /// Returns null when no login account controller is assigned.
        /// </summary>
        public RectTransform GetViewerCommonLoginAccountRootRectTrans()
        {
            if (commonLoginAccountController != null)
                return commonLoginAccountController.GetRootRectTrans();

            return null;
        }

        /// <summary>
        /// Hides the other three panels before showing avatar select, then enters the dressing
        /// room.
        /// </summary>
        private void OnViewerAgendaOptionsAvatarSelectButtonClick()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerAgendaOptionsAvatarSelectButtonClick]");
            SetViewerCommonAgendaVisible(false);
            SetViewerCommonSettingsVisible(false);
            SetViewerCommonSendLogVisible(false);
            SetViewerCommonAvatarSelectVisible(true);
            EnterDressingRoom();
        }

        /// <summary>
        /// Only the settings panel stays visible. The rest are hidden first.
        /// </summary>
        private void OnViewerAgendaOptionsSettingButtonClick()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerAgendaOptionsSettingButtonClick]");
            SetViewerCommonAgendaVisible(false);
            SetViewerCommonSendLogVisible(false);
            SetViewerCommonAvatarSelectVisible(false);
            SetViewerCommonSettingsVisible(true);
        }

        /// <summary>
        /// Shows only the send-log panel. Identical to the settings panel's send-log path.
        /// </summary>
        private void OnViewerAgendaSendLogCallback()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerAgendaSendLogCallback]");
            SetViewerCommonAgendaVisible(false);
            SetViewerCommonSettingsVisible(false);
            SetViewerCommonAvatarSelectVisible(false);
            SetViewerCommonSendLogVisible(true);
        }

        /// <summary>
        /// Returns to the agenda with every other panel hidden.
        /// </summary>
        private void OnViewerSettingsBackCallback()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerSettingsBackCallback]");
            SetViewerCommonSettingsVisible(false);
            SetViewerCommonSendLogVisible(false);
            SetViewerCommonAvatarSelectVisible(false);
            SetViewerCommonAgendaVisible(true);
        }

        private void OnViewerSettingSendLogCallback()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerSettingSendLogCallback]");
            SetViewerCommonAgendaVisible(false);
            SetViewerCommonSettingsVisible(false);
            SetViewerCommonAvatarSelectVisible(false);
            SetViewerCommonSendLogVisible(true);
        }

        /// <summary>
        /// The back destination depends on mode. Non-VR returns to settings, and VR returns to the
        /// agenda.
        /// </summary>
        private void OnViewerSendLogBackCallback()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerSendLogBackCallback]");
            if (VRSystem.instance.IsNonVRMode == true)
            {
                SetViewerCommonAgendaVisible(false);
                SetViewerCommonSendLogVisible(false);
                SetViewerCommonAvatarSelectVisible(false);
                SetViewerCommonSettingsVisible(true);
            }
            else
            {
                SetViewerCommonSettingsVisible(false);
                SetViewerCommonSendLogVisible(false);
                SetViewerCommonAvatarSelectVisible(false);
                SetViewerCommonAgendaVisible(true);
            }
        }

        /// <summary>
        /// The agenda is shown before leaving the dressing room.
        /// </summary>
        private void OnViewerAvatarSelectConfirmCallback()
        {
            Debug.Log("[DesktopViewer2DMenuController::OnViewerAvatarSelectConfirmCallback]");
            SetViewerCommonSettingsVisible(false);
            SetViewerCommonSendLogVisible(false);
            SetViewerCommonAvatarSelectVisible(false);
            SetViewerCommonAgendaVisible(true);
            ExitDressingRoom();
        }

        /// <summary>
        /// Reads the static flag on DressingRoomController, so no scene instance is needed for the
        /// check.
        /// </summary>
        private bool IsInDressingRoom()
        {
            return DressingRoomController.IsUserInDressingRoom;
        }

        /// <summary>
        /// Does nothing if the user is already inside. Otherwise it triggers the entrance on the
        /// first DressingRoomController found in the scene, and logs an error if none exists.
        /// </summary>
        private void EnterDressingRoom()
        {
            if (IsInDressingRoom())
            {
                return;
            }

            var controller = FindObjectOfType<DressingRoomController>();
            if (controller != null)
            {
                controller.OnEntranceBtnClick();
                return;
            }

            Debug.LogError($"[DesktopViewer2DMenuController::EnterDressingRoom] Unexpected case.");
            return;
        }

        /// <summary>
        /// Mirrors EnterDressingRoom. It returns early when the user is not inside, and otherwise
        /// calls the exit on the first controller found, logging an error if there is none.
        /// </summary>
        private void ExitDressingRoom()
        {
            if (!DressingRoomController.IsUserInDressingRoom)
            {
                return;
            }

            var controller = FindObjectOfType<DressingRoomController>();
            if (controller != null)
            {
                controller.OnExitBtnClick();
                return;
            }

            Debug.LogError($"[DesktopViewer2DMenuController::ExitDressingRoom] Unexpected case.");
            return;
        }
        void Update()
        {
        }
    }
}
