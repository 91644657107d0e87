/*
 * Runs the log-upload submenu. Each time it is enabled, it subscribes to settings, viewer-mode and
 * upload-status events and announces itself on the event bus. It also registers a close command
 * with the hotkey manager, fills the view with the time, user name and room identity, and raises
 * the render queue of both controllers' materials. Button handlers route uploading and voice-note
 * recording through LogManager and display state through the view. With waitForResult set, sending
 * only shows a sending state, and the outcome arrives later as LogUploadedStatusEvent. OnDisable
 * undoes the subscriptions, stops any recording, deletes the voice clip and restores the stored
 * render queues.
 */
using CommonComponent;
using CommonComponent.LogManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.Log;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Settings;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    public class UploadLogMenuController : SubMenuController
    {
        private const string FaqUrl = "https://help.example/faq";

        [SerializeField]
        private Transform legalDocMenuRoot;

        UploadLogMenuView uploadLogMenuView;

        /// <summary>
        /// Maps each controller renderer to its shared material's render queue as read just before
        /// OnEnable raised it; filled by StoreAndUpdateControllerRenderQueue and read back by
        /// RestoreControllerRenderQueue.
        /// </summary>
        Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();

        /// <summary>
        /// When true, OnSendButtonClicked only shows a sending state and OnLogUploadedStatus shows
        /// the result; when false, the sent screen appears at once and status events are ignored.
        /// Nothing in this class assigns it, so it stays true.
        /// </summary>
        bool waitForResult = true;

        private UploadLogMenuCloseCommand closeCommand;
        private ThirdPartyLegalInfoMenuController thirdPartyLegalInfoMenuController;
        /// <summary>
        /// Queue given to controller materials while the menu is open; 3100 is above Unity's
        /// Transparent queue of 3000, so those materials draw after ordinary transparent geometry.
        /// </summary>
        private static readonly int ForegroundRenderQueue = 3100;
        /// <summary>
        /// Empty override: this menu keeps no model of its own.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            // The cast gives null if a different MenuView subtype is passed, and every later
            // uploadLogMenuView call would then throw.
            uploadLogMenuView = view as UploadLogMenuView;
        }

        void OnEnable()
        {
            // Each subscription here has a matching unsubscription in OnDisable; the two lists
            // must stay in step or handlers leak across reopenings.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
            EventBus.StartListeningEvent<UploadLogMenuOpenedEvent>(OnViewerModeUploadLogMenuOpened);
            EventBus.StartListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);
            EventBus.TriggerEvent<SubMenuOpenEvent>(new SubMenuOpenEvent());
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(this.gameObject.name));
            if (VRSystem.instance.IsNonVRMode)
            {
                LayerUtils.SetLayerRecursively(this.gameObject, LayerMask.NameToLayer("OverlayUI"));
                EventBus.TriggerEvent<OverlayMenuFocusEvent>(new OverlayMenuFocusEvent(this.gameObject.name));
            }

            EventBus.TriggerEvent<UploadLogMenuEnableEvent>(new UploadLogMenuEnableEvent());
            // The listener added above also matches this event type; the false flag means
            // OnViewerModeUploadLogMenuOpened keeps the menu open if it receives it, while a true
            // flag raised elsewhere closes it.
            EventBus.TriggerEvent(new UploadLogMenuOpenedEvent(false));
            // A new command object is made on each enable; OnDisable unregisters this same
            // instance, so the field must not be replaced while the menu is open.
            closeCommand = new UploadLogMenuCloseCommand();
            closeCommand.CurrentTriggerHand = Command.TriggerHand.Either;
            closeCommand.CloseCommandCallback += OnCloseButtonClicked;
            VRMeetingControllerHotKeyManager.instance.RegisterAppMenuButtonCommand(closeCommand, Command.TriggerHand.Either);
            uploadLogMenuView.ChangeLanguage();

            // Header shows the local time as hours, minutes and seconds, e.g. 14:05:09.
            string fixedTextParaData = DateTime.Now.ToString("HH:mm:ss");

            string userNameParaData = "";

            string roomNameParaData = "";

            // Every link of the chain is checked so a missing data manager, user set or profile
            // leaves the name empty instead of throwing; an empty name then becomes "Anonymous".
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                userNameParaData = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }

            if (string.IsNullOrEmpty(userNameParaData))
            {
                userNameParaData = "Anonymous";
            }

            // Room text stays empty unless LogManager reports a non-empty identity; unlike the
            // send paths, no "LOBBY" default is used here.
            if (LogManager.instance != null)
            {
                string roomIdentity = LogManager.instance.GetRoomIdentity();
                roomNameParaData = string.IsNullOrEmpty(roomIdentity) ? roomNameParaData : roomIdentity;
            }

            // Resets the view to its starting state: pre-send header, no error message and the
            // voice-note controls in their not-yet-recorded form.
            uploadLogMenuView.DisplayBeforeSent(fixedTextParaData, userNameParaData, roomNameParaData);
            uploadLogMenuView.HideErrorMsg();
            uploadLogMenuView.DisplayBeforeRecordingVoiceLogUi();

            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if (tracker != null)
            {
                tracker.CheckMinHeight(true, 1f);
            }

            // Runs last so the original queues are captured before any material is changed;
            // RestoreControllerRenderQueue in OnDisable depends on them.
            StoreAndUpdateControllerRenderQueue();
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
            EventBus.StopListeningEvent<UploadLogMenuOpenedEvent>(OnViewerModeUploadLogMenuOpened);
            EventBus.StopListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);
            // A running recording is stopped through StopRecordingVoiceLog so the stop and
            // mic-unmute events still fire; the clip in LogManager is then deleted whether or not
            // it was sent.
            if (IsRecordingVoiceLog())
            {
                StopRecordingVoiceLog();
            }
            LogManager.instance.DeleteVoiceLogAudioClip();

            VRMeetingControllerHotKeyManager.instance.UnregisterAppMenuButtonCommand(closeCommand, Command.TriggerHand.Either);            
            EventBus.TriggerEvent<SubMenuCloseEvent>(new SubMenuCloseEvent());
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(this.gameObject.name));
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent<OverlayMenuLeaveFocusEvent>(new OverlayMenuLeaveFocusEvent(this.gameObject.name));
            }
            EventBus.TriggerEvent<UploadLogMenuDisableEvent>(new UploadLogMenuDisableEvent());
            // Puts controller materials back to their stored queues.
            RestoreControllerRenderQueue();
        }

        /// <summary>
        /// Destroys the whole GameObject; both close handlers call this from the Close callback,
        /// after the close itself.
        /// </summary>
        public override void UnInit()
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }


        /// <summary>
        /// Assigned only through SetHelpSettingsMenuController; OnFeedbackFormBtnClicked calls it
        /// without a null check, so it must be set before that button is used.
        /// </summary>
        PDSHelpSettingsMenuController helpSettingsMenuController;

        public void SetHelpSettingsMenuController(PDSHelpSettingsMenuController helpSettingsMenuController)
        {
            this.helpSettingsMenuController = helpSettingsMenuController;
        }

        /// <summary>
        /// Raises a dashboard event only when the current room's custom scene is the personal
        /// office scene and its creator is the signed-in account. The China SKU gets the
        /// public-space personal office panel event and other builds the dashboard event. Outside
        /// the personal office nothing is raised.
        /// </summary>
        private void CheckToShowDashboardPanel()
        {
            Debug.Log("[UploadLogMenuController][CheckToShowDashboardPanel]");
            bool isShowDashborad = false;
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene
                && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                Debug.Log("[UploadLogMenuController][CheckToShowDashboardPanel] user is in personal office");
                isShowDashborad = true;
            }

            if (isShowDashborad)
            {
                if (Version.IsChinaSku)
                {
                    Debug.Log("[UploadLogMenuController][CheckToShowDashboardPanel] for public space dashboard");
                    EventBus.TriggerEvent<VRMeeting.Altatro.PublicSpaceDashboard.ReboundPersonalOfficePanelEvent>(new VRMeeting.Altatro.PublicSpaceDashboard.ReboundPersonalOfficePanelEvent());
                }
                else
                {
                    Debug.Log("[UploadLogMenuController][CheckToShowDashboardPanel] for non public space dashboard");
                    EventBus.TriggerEvent<VRMeeting.Altatro.Dashboard.ReboundDashboardEvent>(new VRMeeting.Altatro.Dashboard.ReboundDashboardEvent());
                }
            }
            else
            {
                Debug.Log("[UploadLogMenuController][CheckToShowDashboardPanel] user is not in personal office");
            }
        }

        /// <summary>
        /// Reached from the close button, the hotkey close command, a true viewer-mode event and
        /// the privacy and feedback handlers. It stops and deletes the view's clip, announces the
        /// menu hidden, closes any legal submenu, may re-show the dashboard, then closes and
        /// destroys.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            Debug.Log("[UploadLogMenuController][OnCloseButtonClicked] Enter");
            uploadLogMenuView.StopPlayingVoiceLogAudioClip();
            uploadLogMenuView.DeleteVoiceLogAudioClip();
            EventBus.TriggerEvent<UploadLogMenuVisibleEvent>(new UploadLogMenuVisibleEvent(this.gameObject, false));
            CloseLegalDoc();
            CheckToShowDashboardPanel();
            this.Close(() =>
            {
                UnInit();
            });
            Debug.Log("[UploadLogMenuController][OnCloseButtonClicked] Leave");
        }

        /// <summary>
        /// In non-VR mode the privacy page opens in the system browser. The China SKU always gets
        /// its own page. Otherwise a logged-in user whose language is zh-CN or zh-TW gets the
        /// simplified or traditional Chinese page, and everyone else gets English.
        /// </summary>
        public void OnPrivacyPolicyBtnClicked()
        {
            EventBus.TriggerEvent<MenuItemSelectEvent>(new MenuItemSelectEvent());
            Debug.Log("[UploadLogMenuController][OnPrivacyPolicyBtnClicked]");
            if (VRSystem.instance.IsNonVRMode)
            {
                string url = UrlUtils.PrivacyEN;

                if (Version.IsChinaSku)
                {
                    url = UrlUtils.PrivacyCHSVFB;
                }
                else if (SocialManager.instance.HasLoggedUser())
                {
                    if (PDSSettingsUtils.GetLanguage() == "zh-CN")
                    {
                        url = UrlUtils.PrivacyCHS;
                    }
                    else if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                    {
                        url = UrlUtils.PrivacyCHT;
                    }
                }
                Application.OpenURL(url);
            }
            else 
            {
                // In VR a privacy-policy panel is placed at the head position plus the offset from
                // GetPlayerFrontRelativePosition(1.6f), with this menu's rotation and unit scale.
                // This menu and the settings menu are then closed.
                Vector3 frontPos = MenuUtil.GetPlayerFrontRelativePosition(1.6f);
                Vector3 playerPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy,
                                                                    playerPos + frontPos,
                                                                    this.gameObject.transform.rotation,
                                                                    new Vector3(1, 1, 1),
                                                                    null);

                OnCloseButtonClicked();
                EventBus.TriggerEvent<PDSForceCloseSettingsMenuEvent>(new PDSForceCloseSettingsMenuEvent(false));
            }
        }

        /// <summary>
        /// Hands off to the help settings controller's contact-us flow, then closes this menu and
        /// forces the settings menu closed.
        /// </summary>
        public void OnFeedbackFormBtnClicked()
        {
            EventBus.TriggerEvent<MenuItemSelectEvent>(new MenuItemSelectEvent());
            Debug.Log("[UploadLogMenuController][OnFeedbackFormBtnClicked]");

            Vector3 frontPos = MenuUtil.GetPlayerFrontRelativePosition(1.6f);
            Vector3 playerPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            // Static flag, so it stays set for other web views after this menu is gone.
            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = true;

            helpSettingsMenuController.OnContactUsPressed();

            OnCloseButtonClicked();
            EventBus.TriggerEvent<PDSForceCloseSettingsMenuEvent>(new PDSForceCloseSettingsMenuEvent(false));
        }

        /// <summary>
        /// The legal submenu is instantiated under legalDocMenuRoot on first use and reused
        /// afterwards; the second check covers a prefab lacking ThirdPartyLegalInfoMenuController.
        /// </summary>
        private void OpenLegalDoc(string titleText, string pageTextureResourcePath)
        {
            if (null == thirdPartyLegalInfoMenuController)
            {
                GameObject thirdPartyLegalInfoGameObject = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.thirdPartyLegalInfoMenuPrefab, legalDocMenuRoot);
                thirdPartyLegalInfoMenuController = thirdPartyLegalInfoGameObject.GetComponent<ThirdPartyLegalInfoMenuController>();
            }

            if (this.thirdPartyLegalInfoMenuController != null)
            {
                this.thirdPartyLegalInfoMenuController.SetTitleText(titleText);
                this.thirdPartyLegalInfoMenuController.SetPageTexturesByResourcePath(pageTextureResourcePath);
                this.thirdPartyLegalInfoMenuController.Open(null);
            }
        }

        private void CloseLegalDoc()
        {
            // Does nothing if no legal submenu was ever created or it is already inactive.
            if (this.thirdPartyLegalInfoMenuController != null && this.thirdPartyLegalInfoMenuController.isActiveAndEnabled)
            {
                this.thirdPartyLegalInfoMenuController.Close(null);
            }
        }

        /// <summary>
        /// Does nothing if LogManager.instance is null. A return of -1 from UploadCurrentLog shows
        /// TicketError. Otherwise playback stops, and the outcome display depends on waitForResult:
        /// sending state now, or the sent screen plus the two uploaded events at once.
        /// </summary>
        public void OnSendButtonClicked()
        {
            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());

            if (LogManager.instance != null)
            {
                int ticketNumber = LogManager.instance.UploadCurrentLog(waitForResult);
                Debug.Log("[UploadLogMenuController][OnSendButtonClicked] ticketNumber: " + ticketNumber);

                if (ticketNumber != -1)
                {
                    uploadLogMenuView.StopPlayingVoiceLogAudioClip();

                    if (waitForResult)
                    {
                        uploadLogMenuView.DisplaySending();
                    }
                    else
                    {
                        uploadLogMenuView.DeleteVoiceLogAudioClip();
                        uploadLogMenuView.DisplayAfterSent(ticketNumber);

                        // Defaults to "LOBBY" when LogManager reports no identity; an empty
                        // identity sends "LOBBY" with both events.
                        string roomIdentity = "LOBBY";
                        if (LogManager.instance != null)
                        {
                            string identity = LogManager.instance.GetRoomIdentity();
                            roomIdentity = string.IsNullOrEmpty(identity) ? roomIdentity : identity;
                        }
                        EventBus.TriggerEvent<LogUploadedEvent>(new LogUploadedEvent(ticketNumber, roomIdentity));
                        EventBus.TriggerEvent<TelemetryLogUploadedEvent>(new TelemetryLogUploadedEvent(ticketNumber, roomIdentity));
                    }
                }
                else
                {
                    uploadLogMenuView.DisplaySendFailed(LogManager.UploadLogErrorCode.TicketError);
                }
            }
        }

        /// <summary>
        /// True once LogManager holds a recorded clip and until it is deleted.
        /// </summary>
        public bool HasVoiceLog()
        {
            if (LogManager.instance.VoiceLogAudioClip != null)
            {
                return true;
            }
            return false;
        }

        public bool IsRecordingVoiceLog()
        {
            return LogManager.instance.IsRecordingVoiceLog();
        }

        /// <summary>
        /// The local mic is muted with UploadLogMenuUI as source before recording;
        /// StopRecordingVoiceLog unmutes with the same source. OnRecordingVoiceLogCompletely is
        /// given to LogManager as the completion callback.
        /// </summary>
        public void StartRecordingVoiceLog()
        {
            Debug.Log("[UploadLogMenuController][StartRecordingVoiceLog][Enter]");
            uploadLogMenuView.DisplayDuringRecordingVoiceLogUi();
            EventBus.TriggerEvent<LocalMicMuteEvent>(new LocalMicMuteEvent(LocalMicBehavior.MuteEventSource.UploadLogMenuUI));
            EventBus.TriggerEvent<StartRecordingVoiceLogEvent>(new StartRecordingVoiceLogEvent());
            LogManager.instance.StartRecordingVoiceLog(OnRecordingVoiceLogCompletely);
            Debug.Log("[UploadLogMenuController][StartRecordingVoiceLog][Leave]");
        }

        /// <summary>
        /// Also called from OnDisable when the menu closes mid-recording; LogManager is stopped
        /// before the stop and unmute events are raised.
        /// </summary>
        public void StopRecordingVoiceLog()
        {
            Debug.Log("[UploadLogMenuController][StopRecordingVoiceLog]");
            LogManager.instance.StopRecordingVoiceLog();
            EventBus.TriggerEvent<StopRecordingVoiceLogEvent>(new StopRecordingVoiceLogEvent());
            EventBus.TriggerEvent<LocalMicUnmuteEvent>(new LocalMicUnmuteEvent(LocalMicBehavior.MuteEventSource.UploadLogMenuUI));
        }

        public void OnRecordingVoiceLogCompletely()
        {
            // AudioClip.length is in seconds, e.g. 4.5 for a four-and-a-half-second note.
            uploadLogMenuView.DisplayAfterRecordingVoiceLogUi(LogManager.instance.VoiceLogAudioClip.length);
        }

        public void OnStartRecordingButtonClicked()
        {
            Debug.Log("[UploadLogMenuController][OnStartRecordingButtonClicked][Enter]");
            // A new recording needs no recording running and no clip kept; a kept clip must first
            // be discarded with OnCancelVoiceLogButtonClicked.
            if (!IsRecordingVoiceLog() && !HasVoiceLog())
            {
                StartRecordingVoiceLog();
            }
            else
            {
                Debug.LogError("[UploadLogMenuController][OnStartRecordingButtonClicked] cannot StartRecordingVoiceLog. IsRecordingVoiceLog " + IsRecordingVoiceLog() + " HasVoiceLog " + HasVoiceLog());
            }
            Debug.Log("[UploadLogMenuController][OnStartRecordingButtonClicked][Leave]");
        }

        public void OnStopRecordingButtonClicked()
        {
            Debug.Log("[UploadLogMenuController][OnStopRecordingButtonClicked][Enter]");
            if (IsRecordingVoiceLog())
            {
                StopRecordingVoiceLog();
            }
            else
            {
                Debug.LogError("[UploadLogMenuController][OnStopRecordingButtonClicked] Not Recording Voice Log");
            }
            Debug.Log("[UploadLogMenuController][OnStopRecordingButtonClicked][Leave]");
        }

        public void OnCancelVoiceLogButtonClicked()
        {
            // Clears the clip in both the view and LogManager so HasVoiceLog turns false and
            // recording can start again.
            uploadLogMenuView.StopPlayingVoiceLogAudioClip();
            uploadLogMenuView.DeleteVoiceLogAudioClip();
            LogManager.instance.DeleteVoiceLogAudioClip();
            uploadLogMenuView.DisplayBeforeRecordingVoiceLogUi();
        }

        public void OnStartPlayingVoiceLogButtonClicked()
        {
            // Passes the clip LogManager currently holds, which is null before any recording.
            uploadLogMenuView.StartPlayingVoiceLogAudioClip(LogManager.instance.VoiceLogAudioClip);
        }

        public void OnStopPlayingVoiceLogButtonClicked()
        {
            uploadLogMenuView.StopPlayingVoiceLogAudioClip();
        }

        /// <summary>
        /// Cancels the upload in progress and discards the clip, then closes like
        /// OnCloseButtonClicked but without stopping view playback or closing the legal submenu.
        /// </summary>
        public void OnCancelSendButtonClicked()
        {
            LogManager.instance.CancelUploadLog();
            LogManager.instance.DeleteVoiceLogAudioClip();
            EventBus.TriggerEvent<UploadLogMenuVisibleEvent>(new UploadLogMenuVisibleEvent(this.gameObject, false));
            CheckToShowDashboardPanel();
            this.Close(() =>
            {
                UnInit();
            });
        }

        void OnSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Other setting changes are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                uploadLogMenuView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Both sides' queues are stored before either side is raised. Because materials are
        /// shared, a material used by both controllers would otherwise be recorded as 3100 on its
        /// second visit.
        /// </summary>
        private void StoreAndUpdateControllerRenderQueue()
        {
            // Cleared first because StoreOriginalRenderQueue uses Dictionary.Add, which throws on
            // a renderer already present from an earlier opening.
            originControllerRenderQueues.Clear();
            Renderer[] renderers;
            Renderer[] leftRenderers = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                leftRenderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(leftRenderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }

            if (leftRenderers != null)
            {
                UpdateRenderQueue(leftRenderers, ForegroundRenderQueue);
            }
        }

        /// <summary>
        /// Re-reads the controllers' renderers; any not in the dictionary, such as ones added since
        /// opening, are skipped.
        /// </summary>
        private void RestoreControllerRenderQueue()
        {
            Renderer[] renderers;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }
        }

        /// <summary>
        /// Writes to sharedMaterial, so every renderer using that material changes, not just the
        /// controllers'; renderers with no shared material are skipped.
        /// </summary>
        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            int index;
            for (index = 0; index < renderers.Length; index++)
            {
                if (renderers[index].sharedMaterial != null)
                {
                    renderers[index].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        /// <summary>
        /// Uses Add, which throws if a renderer is already a key; the caller clears the dictionary
        /// first.
        /// </summary>
        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            int index;
            for (index = 0; index < renderers.Length; index++)
            {
                if (renderers[index].sharedMaterial != null)
                {
                    renderQueues.Add(renderers[index], renderers[index].sharedMaterial.renderQueue);
                }
            }
        }

        /// <summary>
        /// Only renderers recorded at opening and still having a shared material get their stored
        /// queue back.
        /// </summary>
        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            int index;
            for (index = 0; index < renderers.Length; index++)
            {
                if (renderQueues.ContainsKey(renderers[index]))
                {
                    if (renderers[index].sharedMaterial != null)
                    {
                        renderers[index].sharedMaterial.renderQueue = renderQueues[renderers[index]];
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables the attached CameraRigTracker; does nothing when none is attached.
        /// </summary>
        public void TrackCameraRig(bool isTrack)
        {
            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if (tracker != null)
            {
                tracker.enabled = isTrack;
            }
        }

        /// <summary>
        /// Forwards the position to the attached CameraRigTracker; does nothing when none is
        /// attached.
        /// </summary>
        public void SetTrackCameraRigWorldPosition(Vector3 position)
        {
            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if (tracker != null)
            {
                tracker.SetWorldPosition(position);
            }
        }

        void OnViewerModeUploadLogMenuOpened(UploadLogMenuOpenedEvent theEvent)
        {
            Debug.Log(String.Format("[UploadLogMenuController][OnViewerModeUploadLogMenuOpened] isViewer:{0}", theEvent.isViewerMode));
            // Closes the menu only for a true viewer-mode flag; false, including the event this
            // menu raises in OnEnable, is just logged.
            if (theEvent.isViewerMode)
            {
                OnCloseButtonClicked();
            }
        }

        void OnLogUploadedStatus(LogUploadedStatusEvent theEvent)
        {
            // Ignored when waitForResult is false, since the send handler already showed the
            // result. On Success it shows the sent screen and raises the same two events, with the
            // "LOBBY" default, as the immediate send path. Any other code is shown as an error.
            if (waitForResult)
            {
                if (theEvent.errorCode == LogManager.UploadLogErrorCode.Success)
                {
                    uploadLogMenuView.DisplayAfterSent(theEvent.ticketNumber);

                    string roomIdentity = "LOBBY";
                    if (LogManager.instance != null)
                    {
                        string identity = LogManager.instance.GetRoomIdentity();
                        roomIdentity = string.IsNullOrEmpty(identity) ? roomIdentity : identity;
                    }
                    EventBus.TriggerEvent<LogUploadedEvent>(new LogUploadedEvent(theEvent.ticketNumber, roomIdentity));
                    EventBus.TriggerEvent<TelemetryLogUploadedEvent>(new TelemetryLogUploadedEvent(theEvent.ticketNumber, roomIdentity));
                }
                else
                {
                    uploadLogMenuView.DisplaySendFailed(theEvent.errorCode);
                }
            }
        }
    }
}
