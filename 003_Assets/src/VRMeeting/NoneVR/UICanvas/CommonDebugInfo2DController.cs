/*
 * Provides a hidden debug panel for the non-VR 2D interface. Holding the left mouse button in the
 * bottom-left 100×100 pixel corner for over two seconds opens it, and from then on Update
 * refreshes the FPS and screen-resolution readouts each frame. Tab handlers switch between the
 * general, audio and streaming page controllers through SetDebugInfoPageVisible, and the close
 * handler hides everything so Update goes back to watching for the press. The other public
 * handlers are bound to panel buttons: they change quality, frame rate, Agora encoding, cameras,
 * media volume, facial tracking and rotation sensitivity, or raise EventBus events. Memory lists
 * and log-upload results come back through EventBus listeners that are added in OnEnable and
 * removed in OnDisable.
 */
namespace VRMeeting.NoneVR.UICanvas {

    using CommonComponent.LogManager;
    using CommonDebugViewer;
    using BRARIBEX.UnityPlugin.Utility;
    using JalveVik;
    using Menu;
    using NewLobby.Events.UI;
    using RecordMemory;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using VRMeeting.Events.Bulletin;
    using VRMeeting.Events.ViewerMode;
    using VRMeeting.FacialTracking;
    using VRMeeting.NewLobby.UICanvas;

    public class CommonDebugInfo2DController : MenuController {

        /// <summary>
        /// Seconds the mouse must be held in the corner before the panel opens; the comparison is
        /// strict, so exactly 2.0 is not enough.
        /// </summary>
        private readonly float CHECK_MOUSE_PERIOD = 2.0f;
        private readonly float CHECK_FINGER_PERIOD = 2.0f;

        /// <summary>
        /// FPS is recomputed this many times per second, so each averaging window is 1 / 4 = 0.25
        /// seconds.
        /// </summary>
        private readonly float updateRatePerSecond = 4.0f;

        /// <summary>
        /// Assigned in SetMenuView and used by almost every method to push text into the panel;
        /// several handlers check it for null first.
        /// </summary>
        private CommonDebugInfo2DView commonDebugInfo2DView;
        [SerializeField] private GameObject tabButtonsRoot;
        [SerializeField] private CommonDebugViewerGeneralPageController generalPageController;
        [SerializeField] private CommonDebugViewerAudioPageController audioPageController;
        [SerializeField] private CommonDebugViewerStreamingPageController streamingPageController;

        /// <summary>
        /// Gates Update: while false, only the corner-press check runs; while true, the FPS and
        /// resolution readouts are refreshed.
        /// </summary>
        private bool isEnableDebug = false;
        private float mousePressTimer = 0.0f;
        private float fingerTouchTimer = 0.0f;

        //For Calculate FPS
        private int frameCount = 0;
        /// <summary>
        /// Seconds accumulated in the current FPS window, not Unity's per-frame Time.deltaTime; any
        /// overshoot past the window carries into the next one.
        /// </summary>
        private float deltaTime = 0.0f;
        private float fps;
        private UInt64 fpsUpdaingCount;

        //For Calculate Temperature
        private float checkTemperatureTimer = 1.0f;
        private int temperature = 0;

        /// <summary>
        /// Countdown in seconds; the target-frame-rate text is refreshed when it reaches zero, so
        /// the first refresh comes about one second after the panel opens.
        /// </summary>
        private float checkTargetFrameRateTimer = 1.0f;

        /// <summary>
        /// Countdown for the screen-resolution readout; it works the same way as the frame-rate
        /// countdown.
        /// </summary>
        private float checkScreenResolutionTimer = 1.0f;

        /// <summary>
        /// Latest lists received from the memory-usage events. They are kept between openings, so
        /// each rebuild combines the newest copy of each list.
        /// </summary>
        List<TextureMemoryRecord> textureMemoryRecordList;
        List<ModelMemoryUsageEstimator> modelMemoryUsageEstimatorList;

        /// <summary>
        /// Created on first use by OnOpenVRDebugPanelButtonClick and reused afterwards, so repeated
        /// clicks move one instance instead of spawning new ones.
        /// </summary>
        private GameObject vrDebugMenu = null;

        protected override void CreateMenuModel() { }

        protected override void SetMenuView(MenuView view) {
            // The 'as' cast leaves the field null if a different view type is passed, which is why
            // several handlers guard on it.
            this.commonDebugInfo2DView = view as CommonDebugInfo2DView;
        }

        void OnEnable() {
            // Outside non-VR mode the object switches itself off. The listener registrations below
            // still run afterwards in the same call.
            if (CommonComponent.VRSystem.instance.IsNonVRMode == false) {
                this.gameObject.SetActive(false);
            }
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Log.LogUploadedStatusEvent>(OnLogUploadedStatus);
            CommonComponent.EventBus.StartListeningEvent<ReceiveContentWindowTextureMemoryUsageListEvent>(OnReceiveContentWindowTextureMemoryUsageListEvent);
            CommonComponent.EventBus.StartListeningEvent<ReceiveModelMemoryUsageListEvent>(OnReceiveModelMemoryUsageListEvent);
        }

        void OnDisable() {
            // Removes the same three handlers OnEnable added, so a disabled panel gets no memory
            // or log-upload callbacks through these registrations.
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Log.LogUploadedStatusEvent>(OnLogUploadedStatus);
            CommonComponent.EventBus.StopListeningEvent<ReceiveContentWindowTextureMemoryUsageListEvent>(OnReceiveContentWindowTextureMemoryUsageListEvent);
            CommonComponent.EventBus.StopListeningEvent<ReceiveModelMemoryUsageListEvent>(OnReceiveModelMemoryUsageListEvent);
        }

        void Update() {
            // While the panel is hidden, the only per-frame work is the corner-press check; the
            // readout updates are skipped.
            if (this.isEnableDebug == false) {
                CheckMouseClick();
                return;
            }
            UpdateFps();
            UpdateScreenResolutionInfo();
        }

        /// <summary>
        /// Accumulates hold time while the pointer is inside the corner. Once the total passes
        /// CHECK_MOUSE_PERIOD, it shows the roots and the General page and fills in the
        /// sensitivity, facial-tracking, Agora and send-log labels.
        /// </summary>
        private void CheckMouseClick() {
            Vector3 mousePositon = Input.mousePosition;
            // Input.mousePosition is in screen pixels with the origin at the bottom-left, so this
            // box is the lower-left 100×100 pixels, edges included.
            if (mousePositon.x >= 0 && mousePositon.x <= 100 && mousePositon.y >= 0 && mousePositon.y <= 100) {
                // Releasing the button inside the corner does not clear the timer. Time held
                // across separate presses adds up until the pointer leaves the box.
                if (Input.GetMouseButton(0) == true) {
                    mousePressTimer += Time.deltaTime;
                    if (mousePressTimer > CHECK_MOUSE_PERIOD) {
                        Debug.Log("[CommonDebugInfo2DController] Enable debug info by mouse");
                        commonDebugInfo2DView.SetRootsVisible(true);
                        SetDebugInfoPageVisible(true);
                        // After this, Update stops calling this method, so mousePressTimer stays
                        // above the threshold. It is cleared only on a later hidden-state frame
                        // that finds the pointer outside the corner.
                        isEnableDebug = true;
                        UpdateRotateSensitivityInfo();
                        UpdateDeepFacialTrackingButtonText();
                        commonDebugInfo2DView.UpdateAgoraInfo();
                        commonDebugInfo2DView.UpdateSendLogButtonText("SendLog");
                    }
                }
            } else {
                this.mousePressTimer = 0.0f;
            }
        }

        private void CheckFingerTouch() {
            if (Input.touchCount == 2) {
                int touchCount = 0;
                for (int i = 0; i < Input.touchCount; i++) {
                    Vector2 position = Input.GetTouch(i).position;
                    if (position.x >= 0 && position.x <= 400 && position.y >= 0 && position.y <= 400) {
                        touchCount++;
                    }
                }
                if (touchCount == 2) {
                    fingerTouchTimer += Time.deltaTime;
                    if (fingerTouchTimer > CHECK_FINGER_PERIOD) {
                        Debug.Log("[CommonDebugInfo2DController] Enable debug info by finger");
                        commonDebugInfo2DView.SetRootsVisible(true);
                        SetDebugInfoPageVisible(true);
                        isEnableDebug = true;
                        UpdateRotateSensitivityInfo();
                        commonDebugInfo2DView.UpdateSendLogButtonText("SendLog");
                    }
                } else {
                    fingerTouchTimer = 0;
                }
            } else {
                fingerTouchTimer = 0;
            }
        }

        /// <summary>
        /// Shows or hides the tab bar and keeps at most one page active. For example, (true, Audio)
        /// turns on only the audio page, and (false, any page) maps to None, which turns all three
        /// pages off.
        /// </summary>
        private void SetDebugInfoPageVisible(bool value, CommonDebugPage expectPage = CommonDebugPage.General) {
            SetGameObjectActive(tabButtonsRoot, value);

            // Hiding maps to None, which matches none of the three comparisons below, so every
            // page is turned off whatever expectPage is.
            CommonDebugPage setPage = value ? expectPage : CommonDebugPage.None;
            SetPageActive(generalPageController, setPage == CommonDebugPage.General);
            SetPageActive(audioPageController, setPage == CommonDebugPage.Audio);
            SetPageActive(streamingPageController, setPage == CommonDebugPage.Streaming);
        }

        /// <summary>
        /// Clearing isEnableDebug first makes the next Update return to the corner-press check, and
        /// the pages are hidden before the roots.
        /// </summary>
        public void OnTabCloseButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnTabCloseButtonClick]");
            isEnableDebug = false;
            SetDebugInfoPageVisible(false);
            commonDebugInfo2DView.SetRootsVisible(false);
        }

        /// <summary>
        /// Each tab handler re-shows the tab bar and switches the active page. Pages not chosen are
        /// deactivated through SetPageActive.
        /// </summary>
        public void OnTabGeneralButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnTabCloseButtonClick]");
            SetDebugInfoPageVisible(true, CommonDebugPage.General);
        }

        public void OnTabAudioButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnTabCloseButtonClick]");
            SetDebugInfoPageVisible(true, CommonDebugPage.Audio);
        }

        public void OnTabStreamingButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnTabCloseButtonClick]");
            SetDebugInfoPageVisible(true, CommonDebugPage.Streaming);
        }

        /// <summary>
        /// Averages over fixed windows. At 60 fps, the 16th frame brings deltaTime to about 0.2667,
        /// which is over 0.25, so fps = 16 / 0.2667 = 60 and deltaTime drops to about 0.0167 for
        /// the next window.
        /// </summary>
        private void UpdateFps() {
            frameCount++;
            deltaTime += Time.deltaTime;
            if (deltaTime > 1.0f / updateRatePerSecond) {
                fps = frameCount / deltaTime;
                frameCount = 0;
                // Subtracting the window length, instead of zeroing, keeps the overshoot so later
                // windows stay aligned with real time.
                deltaTime -= 1.0f / updateRatePerSecond;
                fpsUpdaingCount++;
            }
            // Adding 0.5 before the int cast rounds to the nearest value, so 59.6 shows as 60.
            // Until the first window closes, fps is still 0.
            commonDebugInfo2DView.SetFpsInfo((int)(fps + 0.5f));

            // The countdown resets to a fixed 1.0 rather than carrying the remainder, so refreshes
            // come just over a second apart.
            if (checkTargetFrameRateTimer <= 0) {
                commonDebugInfo2DView.UpdateTargetFrameRateText();
                checkTargetFrameRateTimer = 1.0f;
            } else {
                checkTargetFrameRateTimer -= Time.deltaTime;
            }
        }

        private void UpdateTemperature() {
            if (checkTemperatureTimer <= 0) {
                commonDebugInfo2DView.UpdateTemperatureText(temperature.ToString());
                checkTemperatureTimer = 1.0f;
            } else {
                checkTemperatureTimer -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Runs every frame while the panel is open, but the view's resolution text is rebuilt only
        /// when the one-second countdown expires.
        /// </summary>
        private void UpdateScreenResolutionInfo() {
            if (checkScreenResolutionTimer <= 0) {
                commonDebugInfo2DView.UpdateScreenResolutionText();
                checkScreenResolutionTimer = 1.0f;
            } else {
                checkScreenResolutionTimer -= Time.deltaTime;
            }
        }

        public void OnDebugQualityHighClick() {
            ChangeQualityLevel(VisualQuality.High);
        }

        public void OnDebugQualityMidClick() {
            ChangeQualityLevel(VisualQuality.Mid);
        }

        public void OnDebugQualityLowClick() {
            ChangeQualityLevel(VisualQuality.Low);
        }

        /// <summary>
        /// Applies the quality preset first, then the matching viewer-mode frame rate, and only
        /// then refreshes the anti-alias and frame-rate texts so they read the new values.
        /// </summary>
        private void ChangeQualityLevel(VisualQuality quality) {
            Debug.Log("[CommonDebugInfo2DController::ChangeQualityLevel] quality:" + quality);
            QualityUtils.SetVisualQuality(quality);
            NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(quality);

            commonDebugInfo2DView.UpdateAntiAliasText();
            commonDebugInfo2DView.UpdateTargetFrameRateText();

            // The online-room canvas is looked up under the 2D menu manager each time; if it is
            // absent, only the texture-parameter update is skipped.
            OnlineRoomStateCanvasController onlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
            if (onlineRoomStateCanvasController != null) {
                onlineRoomStateCanvasController.UpdateTextureParamByQuality(quality);
            }
        }

        /// <summary>
        /// Deletes a marker file in persistentDataPath, resets the current saved data and clears
        /// four tutorial and consent flags, then saves to the server. The app quits only when that
        /// save reports success.
        /// </summary>
        public void OnResetPersonalInfoButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnResetPersonalInfoButtonClick]");
            string filePath_ = string.Format("{0}/{1}", Application.persistentDataPath, "ReleaseVersion.t");
            if (File.Exists(filePath_)) {
                File.Delete(filePath_);
            }

            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.Reset();
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.ClosedUploadFileHint = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(OnSaveDataComplete);
        }

        /// <summary>
        /// Callback from SaveDataToServer. If the save fails, the app keeps running with the local
        /// data already reset.
        /// </summary>
        private void OnSaveDataComplete(bool successful) {
            Debug.Log("[CommonDebugInfo2DController::OnSaveDataComplete] Successful: " + successful);
            if (successful) {
                Application.Quit();
            }
        }

        /// <summary>
        /// Opens the in-world debug menu and then closes this 2D panel, so only one debug interface
        /// is visible afterwards.
        /// </summary>
        public void OnOpenVRDebugPanelButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnOpenVRDebugPanelButtonClick]");

            // For VRDebugMenu
            if (vrDebugMenu == null) {
                GameObject debugMenuPrefab_ = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.debugMenuPrefab;
                vrDebugMenu = GameObject.Instantiate(debugMenuPrefab_);
            }
            // Re-positions the cached menu on every click, about one unit in front of the player.
            MenuUtil.MoveInFrontOfPlayer(vrDebugMenu.transform, defaultDistanceFromCamera: 1f);

            // Close DebugInfo2DController
            OnTabCloseButtonClick();
        }

        /// <summary>
        /// Logs each camera found with its enabled state and hierarchy activity, then shows
        /// "total-enabled". For example, "3-2" means three cameras were found and two have the
        /// component enabled.
        /// </summary>
        public void FindCamerasButtonClick() {
            Camera[] cameras = FindObjectsOfType<Camera>();
            if (cameras != null) {
                Debug.Log("[CommonDebugInfo2DController::FindCamerasButtonClick] Count: " + cameras.Length);
                int enabledCount = 0;
                for (int i = 0; i < cameras.Length; i++) {
                    if (cameras[i] != null) {
                        GameObject cameraObj = cameras[i].gameObject;
                        if (cameras[i].enabled) {
                            enabledCount++;
                        }
                        Debug.LogFormat("i:{0}, name:{1}, enabled:{2}, activeHierarchy:{3}",
                            i, cameraObj.name, cameras[i].enabled, cameraObj.activeInHierarchy);
                    }
                }
                commonDebugInfo2DView.UpdateCameraCountText(cameras.Length.ToString() + "-" + enabledCount.ToString());
            }
        }

        public void ToggleCameraRigCameraButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::ToggleCameraRigCameraButtonClick]");
            // Each link in the HMD chain is checked, so a missing VR system, HMD manager or head
            // object makes the click do nothing.
            if (CommonComponent.VRSystem.instance == null ||
                CommonComponent.VRSystem.instance.HmdManager == null ||
                CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj == null) {
                return;
            }

            // Toggles only the first Camera found under the head object; other cameras are left
            // unchanged.
            Camera camera = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.GetComponentInChildren<Camera>();
            if (camera != null) {
                camera.enabled = !camera.enabled;
            }
        }

        public void ToggleViewerModeUguiCameraButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::TempCameraDisableButtonClick]");
            // Finds the canvas scene-wide here, unlike ChangeQualityLevel, which searches under
            // the 2D menu manager.
            OnlineRoomStateCanvasController onlineRoomStateCanvasController = UnityEngine.Object.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (onlineRoomStateCanvasController == null || onlineRoomStateCanvasController.ViewCamera == null) {
                return;
            }

            onlineRoomStateCanvasController.ViewCamera.enabled = !onlineRoomStateCanvasController.ViewCamera.enabled;
        }

        /// <summary>
        /// Reads the view's input field and applies one volume to every media player found. An
        /// empty field falls back to 1.0; otherwise the text goes through float.Parse.
        /// </summary>
        public void OnMediaPlayerVolumeControl() {
            if (commonDebugInfo2DView != null) {
                string value = commonDebugInfo2DView.GetVideoInputFieldValue();
                float finalValue = 1.0f;
                if (!string.IsNullOrEmpty(value)) {
                    finalValue = float.Parse(value);
                }
                Debug.Log(string.Format("[CommonDebugInfo2DController::OnMediaPlayerVolumeControl] value:{0}, final avlue:{1}", value, finalValue));
                IMediaPlayer[] mediaPlayer = UnityEngine.Object.FindObjectsOfType<IMediaPlayer>();
                foreach (var player in mediaPlayer) {
                    if (player != null) {
                        player.SetVolume(finalValue);
                    }
                }
            }
        }

        public void OnChangeSceneButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnChangeSceneButtonClick]");
            Debug.Log("[CommonDebugInfo2DController::OnChangeSceneButtonClick]: VENDOR_RELEASE, return");
        }

        public void OnBackToPreScene() {
            Debug.Log("[CommonDebugInfo2DController::OnBackToPreScene]");
            Debug.Log("[CommonDebugInfo2DController::OnBackToPreScene]: VENDOR_RELEASE, return");
        }

        // - RecordModel
        public void OnCheckContentWindowTextureMemory() {
            Debug.Log("[CommonDebugInfo2DController::OnCheckContentWindowTextureMemory]");
            if (commonDebugInfo2DView != null) {
                if (commonDebugInfo2DView.IsContentWindowTextureMemoryScrollViewVisible() == true) {
                    commonDebugInfo2DView.SetContentWindowTextureMemoryScrollViewVisible(false);
                } else {
                    commonDebugInfo2DView.UpdateContentWindowTextureMemoryText("");
                    commonDebugInfo2DView.SetContentWindowTextureMemoryScrollViewVisible(true);

                    // Replies arrive through the two Receive handlers. Each rebuilds the text from
                    // both cached lists, so the first reply may be shown alongside the other
                    // list's older copy until the second reply arrives.
                    CommonComponent.EventBus.TriggerEvent<GetContentWindowTextureMemoryUsageListEvent>(new GetContentWindowTextureMemoryUsageListEvent());
                    CommonComponent.EventBus.TriggerEvent<GetModelMemoryUsageListEvent>(new GetModelMemoryUsageListEvent());
                }
            }
        }

        /// <summary>
        /// Caches the texture list and redraws. A null list is kept as is and simply skipped by the
        /// redraw.
        /// </summary>
        private void OnReceiveContentWindowTextureMemoryUsageListEvent(ReceiveContentWindowTextureMemoryUsageListEvent evt) {
            Debug.Log("[CommonDebugInfo2DController::OnReceiveContentWindowTextureMemoryUsageListEvent]");
            this.textureMemoryRecordList = evt.textureMemoryRecordList;
            UpdateTextureMemory();
        }

        private void OnReceiveModelMemoryUsageListEvent(ReceiveModelMemoryUsageListEvent evt) {
            Debug.Log("[CommonDebugInfo2DController::OnReceiveModelMemoryUsageListEvent]");
            this.modelMemoryUsageEstimatorList = evt.modelMemoryUsageEstimatorList;
            UpdateTextureMemory();
        }

        /// <summary>
        /// Concatenates the texture records, then the model records, each as "title, newline,
        /// Memory: N MB" plus a blank line. If both lists are null or empty, the view gets an empty
        /// string.
        /// </summary>
        private void UpdateTextureMemory() {
            string allText = "";
            if (textureMemoryRecordList != null) {
                foreach (var record in textureMemoryRecordList) {
                    allText += record.GetTitle() + ", \nMemory: " + record.GetMemoryUsageMB() + " MB \n \n";
                }
            }
            if (modelMemoryUsageEstimatorList != null) {
                foreach (var record in modelMemoryUsageEstimatorList) {
                    allText += record.GetTitle() + ", \nMemory: " + record.GetMemoryUsageMB() + " MB \n \n";
                }
            }
            commonDebugInfo2DView.UpdateContentWindowTextureMemoryText(allText);
        }

        /// <summary>
        /// Writes each media player's DebugString to the log with Time.time, so dumps taken at
        /// different moments can be told apart.
        /// </summary>
        public void OnMediaPlayerInfoDumpClick() {
            Debug.Log("[CommonDebugInfo2DController::OnMediaPlayerInfoDumpClick]");
            IMediaPlayer[] mediaPlayer = UnityEngine.Object.FindObjectsOfType<IMediaPlayer>();
            foreach (var player in mediaPlayer) {
                if (player != null) {
                    Debug.Log(string.Format("[CommonDebugInfo2DController::OnMediaPlayerInfoDumpClick] Time:{0}, info:{1}", Time.time, player.DebugString()));
                }
            }
        }

        // VersionWarningButtoms
        public void OnServerVersionWarningButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnServerVersionWarningButtonClick]");
            CommonComponent.EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(
                new NewLobbyVersionCheckEvent(
                    VersionCheckOverlayDisplayType.ServerVersion,
                    VersionCheckOverlayDisplayMethod.Open,
                    VersionCheckOverlayTarget.All
                )
            );
        }

        public void OnClientVersionWarningButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnClientVersionWarningButtonClick]");
            CommonComponent.EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(
                new NewLobbyVersionCheckEvent(
                    VersionCheckOverlayDisplayType.ClientVersion,
                    VersionCheckOverlayDisplayMethod.Open,
                    VersionCheckOverlayTarget.All
                )
            );
        }

        public void OnIconVersionWarningButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnIconVersionWarningButtonClick]");
            CommonComponent.EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(
                new NewLobbyVersionCheckEvent(
                    VersionCheckOverlayDisplayType.IconHint,
                    VersionCheckOverlayDisplayMethod.Open,
                    VersionCheckOverlayTarget.All
                )
            );
        }

        /// <summary>
        /// Raises a successful bulletin-board event with a fixed title and content, so the bulletin
        /// display can be shown without server data.
        /// </summary>
        public void OnBulletinBoardSuccessButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnBulletinBoardSuccessButtonClick]");
            CommonComponent.EventBus.TriggerEvent<ReceiveBulletinBoardInfoEvent>(new ReceiveBulletinBoardInfoEvent(true, title: "abc", content: "Hello world"));
        }

        /// <summary>
        /// Builds the release-notes page address from ReleaseNoteVersion and asks the viewer-mode
        /// web view to open it.
        /// </summary>
        public void OnReleaseNoteButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnReleaseNoteButtonClick]");
            string versionNumber = VRMeetingVersionControlManager.instance.ReleaseNoteVersion;
            string url = "https://business.example/release-notes/meeting-app/meeting-app-" + versionNumber + "/";
            CommonComponent.EventBus.TriggerEvent<ViewerModeCommonWebActiveEvent>(new ViewerModeCommonWebActiveEvent(true, url, null));
        }

        /// <summary>
        /// Logs every point of every LineRenderer under the draw device to six decimal places,
        /// tagged with the renderer's instance ID. If no device is found, nothing is logged.
        /// </summary>
        public void OnDumpDrawLineDataButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnDumpDrawLineDataButtonClick]");
            Draw3D.PDSDraw3DDevice draw3DDevice = GameObject.FindObjectOfType<Draw3D.PDSDraw3DDevice>();
            if (draw3DDevice != null) {
                LineRenderer[] lineRenderers = draw3DDevice.GetComponentsInChildren<LineRenderer>();
                foreach (LineRenderer line in lineRenderers) {
                    int count = line.positionCount;
                    Vector3[] lineVectorList = new Vector3[count];
                    line.GetPositions(lineVectorList);
                    int lineId = line.GetInstanceID();
                    for (int i = 0; i < count; i++) {
                        Debug.Log("LineID:" + lineId +", i:" + i + ", " + lineVectorList[i].ToString("F6"));
                    }
                }
            }
        }

        /// <summary>
        /// The button reads "Sending" until OnLogUploadedStatus replaces the text with the result.
        /// </summary>
        public void OnSendLogButtonClick() {
            Debug.Log("[CommonDebugInfo2DController::OnSendLogButtonClick]");
            LogManager.instance.UploadCurrentLog(true);

            commonDebugInfo2DView.UpdateSendLogButtonText("Sending");
        }

        /// <summary>
        /// On success, the button shows the event's ticketNumber; otherwise it shows the name of
        /// the error code.
        /// </summary>
        private void OnLogUploadedStatus(VRMeeting.Events.Log.LogUploadedStatusEvent theEvent) {
            Debug.Log("[CommonDebugInfo2DController::OnLogUploadedStatus] result:" + theEvent.errorCode);
            if (theEvent.errorCode == LogManager.UploadLogErrorCode.Success) {
                commonDebugInfo2DView.UpdateSendLogButtonText(theEvent.ticketNumber.ToString());
            } else {
                commonDebugInfo2DView.UpdateSendLogButtonText(theEvent.errorCode.ToString());
            }
        }

        public void OnSelfieCameraButtonClick() {
            // Flips a static flag, so the change applies to SpeakerCamDevice as a whole rather
            // than to one instance.
            SpeakerCamDevice.IsFuncEnable = !SpeakerCamDevice.IsFuncEnable;
            Debug.Log("[CommonDebugInfo2DController::OnSelfieCameraButtonClick] IsFuncEnable:" + SpeakerCamDevice.IsFuncEnable);
        }

        /// <summary>
        /// Reads the current state, calls the opposite enable or disable method, then refreshes the
        /// label. Without a manager instance, nothing happens.
        /// </summary>
        public void OnDeepFacialTrackingButtonClick() {
            VRMeetingFacialTrackingManager facialManager_ = VRMeetingFacialTrackingManager.instance;
            if (facialManager_ == null) {
                return;
            }

            bool currentEnable_ = facialManager_.IsEnabled;
            Debug.Log(string.Format("[CommonDebugInfo2DController::OnDeepFacialTrackingButtonClick] current:{0}", currentEnable_));
            if (currentEnable_ == true) {
                facialManager_.DisableFacialTracking();
            } else {
                facialManager_.EnableFacialTracking();
            }
            UpdateDeepFacialTrackingButtonText();
        }

        /// <summary>
        /// Flips the manager's debug overlay. The button label is not changed here because it does
        /// not reflect this state.
        /// </summary>
        public void OnDeepFacialTrackingDebugInfoButtonClick() {
            VRMeetingFacialTrackingManager facialManager_ = VRMeetingFacialTrackingManager.instance;
            if (facialManager_ == null) {
                return;
            }

            bool currentShow = facialManager_.IsShowingDebugInformation;
            Debug.Log(string.Format("[CommonDebugInfo2DController::OnDeepFacialTrackingDebugInfoButtonClick] current debug info showing: {0}", currentShow));
            if (currentShow == true) {
                facialManager_.HideDebugInformation();
            } else {
                facialManager_.ShowDebugInformation();
            }
        }

        private void UpdateDeepFacialTrackingButtonText() {
            VRMeetingFacialTrackingManager facialManager_ = VRMeetingFacialTrackingManager.instance;
            if (facialManager_ == null) {
                return;
            }

            bool currentEnable_ = facialManager_.IsEnabled;
            // The label names the action the next press will take. When tracking is off it reads
            // "FacialTrack" then "on", and when tracking is on it reads "off".
            string buttonText = "FacialTrack\n" + ((currentEnable_ == false) ? "on" : "off");
            commonDebugInfo2DView.UpdateDeepFacialTrackingButtonText(buttonText);
        }

        public void OnCanvasWebGameButtonClick() {
            if (VRMeeting2DMenuManager.instance != null) {
                bool value = VRMeeting2DMenuManager.instance.IsViewerCommonCanvasWebGameVisible();
                Debug.Log(string.Format("[CommonDebugInfo2DController::OnCanvasWebGameButtonClick] value:{0}", value));
                VRMeeting2DMenuManager.instance.SetViewerCommonCanvasWebGameVisible(!value);
            }
        }

        // Rotation controller
        public void OnRotateHorizontalSensitivityButtonClick(bool isIncrease) {
            NoneVRAvatarMoveController noneVRAvatarMoverController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (noneVRAvatarMoverController != null) {
                noneVRAvatarMoverController.RotateSensitivityX += isIncrease ? 0.2f : -0.2f;
                commonDebugInfo2DView.UpdateRotateSensitivityXValue(noneVRAvatarMoverController.RotateSensitivityX);
            }
        }

        public void OnRotateVerticalSensitivityButtonClick(bool isIncrease) {
            NoneVRAvatarMoveController noneVRAvatarMoverController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (noneVRAvatarMoverController != null) {
                noneVRAvatarMoverController.RotateSensitivityY += isIncrease ? 0.2f : -0.2f;
                commonDebugInfo2DView.UpdateRotateSensitivityYValue(noneVRAvatarMoverController.RotateSensitivityY);
            }
        }

        /// <summary>
        /// Called when the panel opens so the sensitivity labels match the move controller's
        /// current values.
        /// </summary>
        private void UpdateRotateSensitivityInfo() {
            NoneVRAvatarMoveController noneVRAvatarMoverController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (noneVRAvatarMoverController != null) {
                commonDebugInfo2DView.UpdateRotateSensitivityXValue(noneVRAvatarMoverController.RotateSensitivityX);
                commonDebugInfo2DView.UpdateRotateSensitivityYValue(noneVRAvatarMoverController.RotateSensitivityY);
            }
        }

        // Target Frame
        public void SetTargetFrame(int value) {
            Debug.Log("[CommonDebugInfo2DController::SetTargetFrame] value:" + value);
            Application.targetFrameRate = value;
            commonDebugInfo2DView.UpdateTargetFrameRateText();
        }

        // Agora param
        public void SetAgoraResolution720p() {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraResolution720p]");
                AgoraSetResolution(1280, 720);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetAgoraResolution1080p() {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraResolution1080p]");
                AgoraSetResolution(1920, 1080);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        /// <summary>
        /// Shared by the 720p and 1080p presets, which pass 1280×720 and 1920×1080.
        /// </summary>
        private void AgoraSetResolution(int width, int height) {
            Debug.Log("[CommonDebugInfo2DController::AgoraSetResolution] -- width: " + width + ", height:" + height);
            SyncImage.AgoraEngineInstance.SetVideoEncodeResolution(width, height);
        }

        public void SetAgoraBitrate(int value) {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraBitrate] value: " + value);
                SyncImage.AgoraEngineInstance.SetEncodeBitrate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetAgoraMinBitrate(int value) {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraMinBitrate] value: " + value);
                SyncImage.AgoraEngineInstance.SetEncodeMinBitrate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        /// <summary>
        /// The int is cast to FRAME_RATE without a range check, because a C# enum cast accepts any
        /// value.
        /// </summary>
        public void SetEncodeFramerate(int value) {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetEncodeFramerate] value: " + value);
                SyncImage.AgoraEngineInstance.SetEncodeFramerate((Agora.Rtc.FRAME_RATE)value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetEncodeMinFramerate(int value) {
            if (commonDebugInfo2DView != null) {
                Debug.Log("[CommonDebugInfo2DController::SetEncodeMinFramerate] value: " + value);
                SyncImage.AgoraEngineInstance.SetEncodeMinFramerate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        #region ToggleUI
        /// <summary>
        /// Calls SetActive only when the state changes, and tolerates a null controller or
        /// GameObject, so unassigned page references are skipped.
        /// </summary>
        private void SetPageActive(ICommonDebugViewerPageController targetUi, bool value) {
            if (targetUi != null && targetUi.gameObject != null && targetUi.gameObject.activeSelf != value) {
                targetUi.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Same guard for a plain GameObject, used for the tab-button root.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value) {
            if (obj != null && obj.activeSelf != value) {
                obj.SetActive(value);
            }
        }
        #endregion
    }
}
