/*
 * Manages the in-room part of the app flow, from entering a room until leaving it. On entry it
 * works out the room type from the session's current room data and starts a coroutine. That
 * coroutine waits for the in-meeting prefabs, then creates a long series of device GameObjects,
 * mostly one per frame. When the last device is made it calls OnCreateDevicesComplete, which
 * raises AllDevicesReadyEvent, handles pending flow flags and records the room as the last one
 * joined. On exit it stops any unfinished creation, fades the screen and tears down avatars. It
 * then destroys each device through a helper that matches its creator. The device fields are the
 * state shared by creation and teardown, and cachedCustomScene must be set in EnterState before
 * IsInSelfPersonalSpaceHome reads it.
 */
using System.Collections;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Avatar.SpawnLocation;
using VRMeeting.SpawnLocation;
using VRMeeting.Teleport;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Menu;
using VRMeeting.Agenda;
using VRMeeting.Telemetry;
using VRMeeting.Voice;
using VRMeeting.HostControl;
using VRMeetingSceneUtility;
using VRMeeting.ObjectThumbnail;
using VRMeeting.PlacedObjectsPanel;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.WebRequest;
using VRMeeting.Clock;
using VRMeeting.SurvivalGuide;
using VRMeeting.DocumentTransferSystem;
using VRMeeting.ScreenCapture;
using VRMeeting.Controller.ControllerStatus;
using VRMeeting.Emoji;
using VRMeeting.FreeUserUsage;
using VRMeetingPhotonClientEvent;
using VRMeeting.Annotation;
using VRMeeting.Errors;
using VRMeeting.GroupTeleport;
using VRMeeting.PDSBigScreen;
using VRMeeting.ParticipantInfo;
using VRMeeting.WebService;
using VRMeeting.Whiteboard;
using VRMeeting.NameCard;
using VRMeeting.VirtualDesktop;
using VRMeeting.VFBUsageRestrictionAPI;
using VRMeeting.GroupTeleportSummon;
using VRMeeting.ViverseHomeUI;
using VRMeeting.ViverseHomeUI.Events;
using VRMeeting.Emergency;
using VRMeeting.SyncMenuDevice;
using VRMeeting.ResourceCapacity;
using VRMeeting.ViverseForBusiness;
using VRMeeting.Dialog;
using Viverse.UserInfo;
using VRMeeting.PositionValidation;
using VRMeeting.PersonalSpaceView;
using VRMeeting.ProjectionScreen;
using VRMeeting.DynamicSessionReminder;
using VRMeeting.Network;
using VRMeeting.Data;
using VRMeeting.Importer;
using VRMeeting.ViversePortalEnterVersion;
using VRMeeting.Modeling.Customization;
using VRMeeting.PoseRecording;
using VRMeeting.SpeakerCam;
using VRMeeting.ViversePublicSpaceDashboard;
using VRMeeting.Altatro;
namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// An app state whose per-frame hook is empty, so all timed work runs in coroutines started on
    /// this object and stopped or left running from ExitState.
    /// </summary>
    public class VRMeetingOnlineRoomState : IState
    {
        /// <summary>
        /// Holds either a Teleporter found already in the scene or a newly instantiated teleporter
        /// prefab; DisableTeleport destroys whichever one it holds.
        /// </summary>
        private GameObject teleporterObject;
        /// <summary>
        /// Each device field below is assigned by CreateDevicesCoroutine and cleared by a matching
        /// destroy step in ExitState. A field stays null if ExitState stops the coroutine before
        /// that device's turn, or if the device's creation condition was not met.
        /// </summary>
        private GameObject syncMenuDevice;
        private GameObject pdsBigScreenDevice;
        private GameObject webAndVirtualDesktopDevice;
        private GameObject noteDevice;
        private GameObject annotationDevice;
        /// <summary>
        /// Created only when the app is not in non-VR mode; ExitState checks the same condition
        /// before destroying it.
        /// </summary>
        private GameObject localSpeechToTextDevice;
        private GameObject localMicDevice;
        private GameObject drawing3DDevice;
        private GameObject laserPenDevice;
        private GameObject screenCaptureNetworkDevice;
        private GameObject roomAppearanceChangeDevice;
        private GameObject tableDevice;
        private GameObject debugInputHandlerObj;
        private GameObject controllerStatusDevice;
        private GameObject hostControlDevice;
        private GameObject placedObjectsPanelDevice;
        private GameObject objectThumbnailDevice;
        private GameObject gameObjectCreateTimeRecordDevice;
        private GameObject emojiDevice;
        /// <summary>
        /// Left null on iPhone, macOS player and macOS editor, where the coroutine skips this
        /// device.
        /// </summary>
        private GameObject meetingMinutesDevice;
        private GameObject pdsStackUiDevice;
        private GameObject groupTeleportScreenFadingDevice;
        private GameObject screenCaptureDevice;
        private GameObject clockDevice;
        /// <summary>
        /// Null when a ModelViewingDevice instance already existed at creation time, because the
        /// creator then returns null.
        /// </summary>
        private GameObject modelViewingDevice;
        /// <summary>
        /// May be null: the creator returns no guide for an own AR personal room on a headset other
        /// than the two listed in CreateTutorialSurvivalGuideDevice.
        /// </summary>
        private GameObject tutorialSurvivalGuideDevice;
        private GameObject viverseAgendaDevice;
        private GameObject spaceSignageDevice;
        private GameObject nameCardDevice;
        /// <summary>
        /// Assigned only when the local user's paid type is Free.
        /// </summary>
        private GameObject freeUserUsageDevice;
        private GameObject participantInfoDevice;
        private GameObject whiteboardDevice;
        private GameObject viverseSuperAppPortalDevice;
        private GameObject safeZoneDevice;
        private GameObject userRoleDevice;
        private GameObject userIn360ModeDevice;
        private GameObject determineOnlineStatusDevice;
        private GameObject positionValidationDevice;
        private GameObject viverseForBusinessDevice;
        private GameObject networkMonitorDevice;
        /// <summary>
        /// Assigned only when the current room's token is recognised as a container org meeting
        /// type.
        /// </summary>
        private GameObject spawnLocationMoverGeneralDevice;
        private GameObject resourceCapacityDevice;
        private GameObject minimapDevice;
        private GameObject userProfileDevice;
        private GameObject dynamicSessionReminderDevice;
        private GameObject viversePortalEnterVersionDevice;
        private GameObject groupTeleportSummonDevice;
        private GameObject trackerObjectDevice;
        /// <summary>
        /// Assigned only in non-VR mode, the opposite condition to the speech-to-text device.
        /// </summary>
        private GameObject speakerCamDevice;
        private GameObject viversePublicSpaceDashboardDevice;
        private GameObject sharedItemDisplayGroupDevice;
        /// <summary>
        /// A copy of the room's customScene, taken in EnterState only when room data exists;
        /// IsInSelfPersonalSpaceHome compares against this copy rather than reading the room data
        /// again.
        /// </summary>
        private string cachedCustomScene;

        /// <summary>
        /// Runs the entry steps in a set order: cache room info, reset UI and error handling, start
        /// device creation, classify the room, then reset flow flags and start telemetry and
        /// captions. Device creation only begins in the coroutine's later frames, so the room type
        /// is already set when devices are built.
        /// </summary>
        public override void EnterState()
        {
            // Both steps here need the current room: the org meeting type is looked up by the room
            // token, and the scene key is cached for the home check below.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                // Get org meeting type to prepare data for enter room BroadCastYourslfEvent.
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveOrgMeetingTypeByCurrentRoomToken();

                // Must be assigned before IsInSelfPersonalSpaceHome is called further down, since
                // that method compares against this field.
                cachedCustomScene = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene;                
            }
            
            // Starts the room with no dialogs left over from the previous state.
            VRMeetingDialogManager.instance.CloseAllDialog();
            // Paired with StopInRoomErrorHandling in ExitState.
            VRMeetingErrorHandlingManager.instance.StartInRoomErrorHandling();
            NameCardController.Visibility = NameCardController.VisibilityMode.Automatic;
            // ExitState sets this back to false, so default controller hints are shown only while
            // in a room.
            VRMeetingControllerHintManager.instance.EnableDefaultHint = true;

            // Create devices after FBW is loaded.
            createDevicesCoroutine = StartCoroutine(CreateDevicesCoroutine(OnCreateDevicesComplete));

            // Determine the room type.
            if (VRMeetingDataManager.instance.SessionData != null)
            {
                // The branches are checked in order and the first match wins. The personal-office
                // scene gives MyHome when the creator is the signed-in account and OthersHome
                // otherwise. An "ARPersonal" scene made by the signed-in account gives MR. Every
                // other case is resolved by looking up the scene name.
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                {
                    // Example: customScene equals PersonalOfficeCustomScene and the creator is the
                    // signed-in account, so this returns true and the type is MyHome; with another
                    // creator the next branch yields OthersHome.
                    if (IsInSelfPersonalSpaceHome())
                    {
                        Debug.Log("[VRMeetingOnlineRoomState::EnterState] My Home");
                        VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MyHome;
                    }
                    else if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                    {
                        Debug.Log("[VRMeetingOnlineRoomState::EnterState] Other's Home");
                        VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.OthersHome;
                        // Only the OthersHome case raises an event here; the other room types are
                        // published solely through CurrentRoomType.
                        EventBus.TriggerEvent(new InOthersHomeEvent());
                    }
                    else if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene.Contains("ARPersonal") 
                        && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)) 
                    {
                        Debug.Log("[VRMeetingOnlineRoomState::EnterState] MR Room");
                        VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MR;
                    }
                    else
                    {
                        // The room's scene key is mapped to an asset-bundle scene name, which the
                        // checks below use to tell custom scenes from meeting rooms.
                        string sceneKey = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene;
                        Debug.Log("[VRMeetingOnlineRoomState::EnterState] sceneKey: " + sceneKey);
                        string sceneName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, sceneKey);
                        Debug.Log("[VRMeetingOnlineRoomState::EnterState] sceneName: " + sceneName);
                        // A positive ugcSceneId makes the room a CustomScene before the scene name
                        // is consulted, and this branch skips the minor-version dialog check that
                        // the next two branches run.
                        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId > 0)
                        {
                            Debug.Log("[VRMeetingOnlineRoomState::EnterState] Custom Tool Scene");
                            VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.CustomScene;
                        }
                        else if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsCustomScene(sceneName))
                        {
                            Debug.Log("[VRMeetingOnlineRoomState::EnterState] Custom Scene");
                            VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.CustomScene;

                            VRMeetingVersionControlManager.instance.CheckToShowMinorDialog();
                        }
                        else if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsMeetingRoomScene(ref sceneName))
                        {
                            Debug.Log("[VRMeetingOnlineRoomState::EnterState] Meeting Room");
                            VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.MeetingRoom;

                            VRMeetingVersionControlManager.instance.CheckToShowMinorDialog();
                        }
                        else
                        {
                            // Reached when the name matches neither bundle category; the type is
                            // set to UnKnow, not left at its previous value.
                            Debug.LogError("[VRMeetingOnlineRoomState::EnterState] UnKnow asset bundle scene");
                            VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.UnKnow;
                        }
                    }
                }
                else
                {
                    // Without room data the type is reset to UnKnow so a stale value from an
                    // earlier room is not kept.
                    Debug.LogError("[VRMeetingOnlineRoomState::EnterState] Current File Room Data is Null");
                    VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.UnKnow;
                }
            }
            else
            {
                Debug.LogError("[VRMeetingOnlineRoomState::EnterState] Session Data is Null");
                VRMeetingJoinRoomManager.CurrentRoomType = JoinRoomType.UnKnow;
            }

            Debug.Log("[VRMeetingOnlineRoomState::EnterState] Reset VFB leaving session flag");
            // Cleared on every entry, so a leave flag set during an earlier session does not carry
            // into this room.
            DialogUtils.ResetLeavingVFB();

            Debug.Log("[VRMeetingOnlineRoomState::EnterState] Reset VFB registered current device flag");
            // Cleared on every room entry, so this session starts with the flag false.
            VRMeetingAppFlowSupportingData.IsRegisterCurrentDevice = false;

            // For telemetry of Fps and Memory usage (Start)
            Debug.Log("[VRMeetingOnlineRoomState::EnterState]: for telemetry Fps and Memory");
            // Started here and stopped by StopTimingFpsAndMemoryUsageTelemetryEvent in ExitState,
            // so the measurement covers the time spent in the room.
            EventBus.TriggerEvent(new StartTimingFpsAndMemoryUsageTelemetryEvent());

            // Paired with LeaveRoomByViverse at the end of ExitState.
            CaptionManager.instance.JoinRoomByViverse();
        }

        /// <summary>
        /// Passed as the callback to CreateDevicesCoroutine and run one frame after the last
        /// creation step, so every device field that will be set is set by now.
        /// </summary>
        private void OnCreateDevicesComplete()
        {
            Debug.Log($"[VRMeetingOnlineRoomState][OnCreateDevicesComplete][Enter]");

            // Listeners can rely on all devices existing when this event arrives.
            EventBus.TriggerEvent(new AllDevicesReadyEvent());

            // A one-shot flag: it is handled once here and then cleared, so a later room entry
            // does not repeat the game-full handling.
            if (AppFlowUtils.isGameFull)
            {
                Debug.Log("[VRMeetingOnlineRoomState][OnCreateDevicesComplete] AppFlowUtils.isGameFull");
                VRMeetingErrorHandlingManager.instance.HandleGameFullAfterLeftRoom();
                AppFlowUtils.isGameFull = false;
            }

            // When returning to the offline home, the sync menu is closed and a web-request error
            // event with false is raised instead of sending the stop-transition intent. The flag
            // is then cleared so it applies to this entry only.
            if (VRMeetingAppFlowSupportingData.IsBackToOfflineHome)
            {
                Debug.Log("[VRMeetingOnlineRoomState][OnCreateDevicesComplete] Back to offline home complete");
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                EventBus.TriggerEvent(new WebRequestEncounterErrorEvent(false));
                VRMeetingAppFlowSupportingData.IsBackToOfflineHome = false;
            }
            else
            {
                Debug.Log("[VRMeetingOnlineRoomState][OnCreateDevicesComplete] Normal case");
                // Only this branch sends the delayed stop-transition intent; the
                // back-to-offline-home branch above never does.
                DelaySendStopTransitionIntent();
            }

            // Records the room just entered so the join-room manager can refer to it after this
            // state has exited.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;

            Debug.Log($"[VRMeetingOnlineRoomState][OnCreateDevicesComplete] Assign last joined FileRoomData : {ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData.roomId}, custom scene : {ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData.customScene}");

            // Reports the room token as a visited public space; success and failure are only
            // logged, and nothing in this state waits on or retries the request.
            AddUserVisitedPublicSpaceInputData inputData = new AddUserVisitedPublicSpaceInputData();
            inputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VrMeetingWebServiceHelperForPublicSpace webService = new VrMeetingWebServiceHelperForPublicSpace();
            webService.AddUserVisitedPublicSpaceRequest(inputData, 
                (string inStr) =>
                {
                    Debug.Log($"[VRMeetingOnlineRoomState][OnCreateDevicesComplete] AddUserVisitedPublicSpaceRequest success");
                },
                (string inErr) =>
                {
                    Debug.LogError($"[VRMeetingOnlineRoomState][OnCreateDevicesComplete] AddUserVisitedPublicSpaceRequest failed: {inErr}");
                }
            );

            // Shown last, after devices exist and the visit report has been sent.
            VRMeetingDialogManager.instance.ShowPerformanceInfoHud();

            Debug.Log($"[VRMeetingOnlineRoomState][OnCreateDevicesComplete][Leave]");
        }

        /// <summary>
        /// Teardown order: stop any unfinished device creation, stop error handling and telemetry,
        /// start the fade, then remove teleport, avatars and every device. Captions are stopped
        /// last.
        /// </summary>
        public override void ExitState()
        {
            Debug.Log("[VRMeetingOnlineRoomState::ExitState] Add screen fader.");
            // Stops creation mid-way if the state exits early; devices not yet created keep a null
            // field, and the destroy helpers below handle those.
            if (createDevicesCoroutine != null)
            {
                StopCoroutine(createDevicesCoroutine);
                createDevicesCoroutine = null;
            }
            // Ends the in-room error handling started in EnterState.
            VRMeetingErrorHandlingManager.instance.StopInRoomErrorHandling();

            // For telemetry of Fps and Memory usage (Stop)
            Debug.Log("[VRMeetingOnlineRoomState::ExitState]: for telemetry Fps and Memory");
            // Stops the FPS and memory timing started in EnterState.
            EventBus.TriggerEvent(new StopTimingFpsAndMemoryUsageTelemetryEvent());

            // The fade runs as a coroutine and is not awaited, so all of the teardown below
            // happens in the same frame while the fade proceeds.
            StartCoroutine(FadeFromScreenToCompositor());
            // Destroys the teleporter even when EnableTeleport found an existing one rather than
            // creating it.
            DisableTeleport();
            VRMeetingSceneManager.instance.LogoManager.Reset();
            VRMeetingAvatarSpawnLocationManager.instance.Reset();

            // Turns off the default hints that EnterState enabled.
            VRMeetingControllerHintManager.instance.EnableDefaultHint = false;
            // Stops the multiple-login check that the creation coroutine starts near its end.
            VRMeetingNetworkCheckingManager.instance.StopCheckMultipleLogin();
                        
            // Avatars are removed before the devices are destroyed.
            StopSyncAvatars();

            DestroySpawnLocationMoverGeneralDevice();

            DestroySyncMenuDevice();
            DestroyGroupTeleportScreenFadingDevice();
            DestroyScreenCaptureDevice();
            DestroyPdsBigScreenDevice();
            DestroyWebAndVirtualDesktopDevice();
            DestroyNoteDevice();
            // These two have no helper: the meeting minutes field is null on iPhone and macOS
            // because that device is never created there.
            Destroy(meetingMinutesDevice);
            Destroy(hostControlDevice);
            DestroyAnnotationDevice();
            DestroyControllerStatusDevice();
            // Mirrors the creation condition; in non-VR mode this device was never created.
            if(!VRSystem.instance.IsNonVRMode)
            {
                DestroyLocalSpeechToTextDevice();

            }
            DestroyLocalMicDevice();
            DestroyDrawing3DDevice();
            DestroyLaserPenDevice();
            DestroyScreenCaptureNetworkDevice();
            DestroyTableDevice();
            DestroyClockDevice();
            DestroyModelViewingDevice();
            DestroyEmojiDevice();
            // Also stops the two controller-polling coroutines, so a controller that becomes ready
            // later cannot turn its collider back on.
            DisbleTouchCollider();
            DisableLaserPointer();
            DestroyPdsStackUiDevice();
            // Reverses the EnableApplicationPauseHandler(true) call made after all devices were
            // created.
            VRMeetingVoiceChatManager.instance.EnableApplicationPauseHandler(false);
            DisableStatVisualizer();
            DestroyTutorialSurvivalGuideDevice();
            DestroyViverseAgendaDevice();
            DestroySpaceSignageDevice();
            DestroyPlacedObjectsPanelDevice();
            DestroyObjectThumbnailDevice();
            DestroyGameObjectCreateTimeRecordDevice();
            DestroyNameCardDevice();
            DestroyFreeUserUsageDevice();
            DestroyParticipantInfoDevice();
            DestroyWhiteboardDevice();
            DestroyViverseSuperAppPortalDevice();
            DestroySafeZoneDevice();
            DestroyUserRoleDevice();
            DestroyUserInVideo360ModeDevice();
            DestroyPositionValidationDevice();
            DestroyDetermineOnlineStatusDevice();
            DetroyViverseForBusinessDevice();
            DestroyNetworkMonitorDevice();
            DestroyMinimapDevice();
            DestroyUserProfileDevice();
            DestroyGroupTeleportSummonDevice();
            DestroyTrackerObjectDevice();
            DestroyResourceCapacityDevice();
            DestroyDynamicSessionReminderDevice();
            DeatroyViversePortalEnterVersionDevice();
            DestroyViversePublicSpaceDashboardDevice();
            DestroySharedItemDisplayGroupDevice();
            DestroySpeakerCamDevice();

            if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom)
            {
                Debug.Log("[VRMeetingOnlineRoomState::ExitState] It's room to room, need to clear existed personal space objects and skybox");
            }
            // Stop caption event
            CaptionManager.instance.LeaveRoomByViverse();
        }

        /// <summary>
        /// Intentionally empty; the state does its timed work in coroutines.
        /// </summary>
        public override void UpdateState()
        {
        }

        /// <summary>
        /// Callback type for CreateDevicesCoroutine, invoked once after the last device is created.
        /// </summary>
        public delegate void CreateDevicesCompleteCb();

        /// <summary>
        /// One shared one-second wait object reused by both controller-polling coroutines, so each
        /// hand is re-checked once per second.
        /// </summary>
        private WaitForSeconds waitForReady = new WaitForSeconds(1f);

        /// <summary>
        /// Handles are stored so that EnableTouchCollider can restart the polling and
        /// DisbleTouchCollider can stop it.
        /// </summary>
        private Coroutine enableLeftTouchColliderWhenReadyCoroutine;
        private Coroutine enableRightTouchColliderWhenReadyCoroutine;
        /// <summary>
        /// Set in EnterState and stopped and cleared in ExitState; it stays set after the coroutine
        /// completes normally.
        /// </summary>
        private Coroutine createDevicesCoroutine;

        /// <summary>
        /// Waits every frame until the in-meeting prefabs report loaded, then creates the devices
        /// with a yield return null between most steps, spreading instantiation over many frames.
        /// The network services, environment sound and the optional callback follow. The order of
        /// the steps is the order in which devices appear.
        /// </summary>
        private IEnumerator CreateDevicesCoroutine(CreateDevicesCompleteCb inCb = null)
        {
            // Wait for the prefabs are loaded.
            Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] Wait for in meeting prefab loaded.");
            // Polls every frame with no timeout; if the prefabs never finish loading, no device is
            // created and the callback never runs unless ExitState stops the coroutine.
            while (!VRMeetingPrefabManager.instance.IsInMeetingPrefabLoaded)
            {
                yield return null;
            }

            Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] Start create devices.");

            yield return null;
            viverseForBusinessDevice = CreateViverseForBusinessDevice();

            yield return null;
            viverseSuperAppPortalDevice = CreateViverseSuperAppPortalDevice();

            // A room with no data counts as not a container, and the log below uses ?. so it
            // prints an empty token instead of throwing.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] The room is a container, create spawn location mover general device. Room token: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                spawnLocationMoverGeneralDevice = CreateSpawnLocationMoverGeneralDevice();
            }
            else
            {
                Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] The room is not a container, Ignore. Room token: " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData?.token);
            }

            yield return null;
            // The minimap and the portal-enter-version device are created in the same frame, with
            // no yield between them.
            minimapDevice = CreateMinimapDevice();

            viversePortalEnterVersionDevice = CreateViversePortalEnterVersionDevice();

            yield return null;
            tableDevice = CreateTableDevice();

            yield return null;
            clockDevice = CreateClockDevice();

            yield return null;
            modelViewingDevice = CreateModelViewingDevice();

            yield return null;
            screenCaptureDevice = CreateScreenCaptureDevice();

            yield return null;
            groupTeleportScreenFadingDevice = CreateGroupTeleportScreenFadingDevice();

            yield return null;
            webAndVirtualDesktopDevice = CreateWebAndVirtualDestopDevice();

            yield return null;
            noteDevice = CreateNoteDevice();

            yield return null;
            annotationDevice = CreateAnnotationDevice();

            yield return null;
            localMicDevice = CreateLocalMicDevice();

            yield return null;
            syncMenuDevice = CreateSyncMenuDevice();

            // Only in VR mode; both the creation and its frame yield are skipped otherwise.
            if(!VRSystem.instance.IsNonVRMode)
            {
                yield return null;
                localSpeechToTextDevice = CreateLocalSpeechToTextDevice();
            }

            yield return null;
            whiteboardDevice = CreateWhiteboardDevice();

            yield return null;
            drawing3DDevice = CreateDrawing3DDevice();

            yield return null;
            laserPenDevice = CreateLaserPenDevice();

            yield return null;
            screenCaptureNetworkDevice = CreateScreenCaptureNetworkDevice();

            yield return null;
            controllerStatusDevice = CreateControllerStatusDevice();

            yield return null;
            emojiDevice = CreateEmojiDevice();

            yield return null;
            pdsStackUiDevice = CreatePdsStackUiDevice();

            yield return null;
            pdsBigScreenDevice = CreatePdsBigScreenDevice();

            yield return null;
            // Teleport is made available partway through, after the PDS devices and before the
            // tutorial, agenda and signage devices.
            EnableTeleport();

            yield return null;
            tutorialSurvivalGuideDevice = CreateTutorialSurvivalGuideDevice();

            yield return null;
            viverseAgendaDevice = CreateviverseAgendaDevice();

            yield return null;
            spaceSignageDevice = CreateSpaceSignageDevice();

            yield return null;
            // Only starts the polling coroutines and returns at once, so creation continues while
            // the controllers may still be unready.
            EnableTouchCollider();

            yield return null;
            // Skipped on iPhone player, macOS player and macOS editor; the field stays null there.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] Don't create meeting minutes device for iOS/MacOS platform.");
            }
            else
            {
                meetingMinutesDevice = CreateMeetingMinutesDevice();
            }

            yield return null;
            hostControlDevice = CreateHostControlDevice();

            yield return null;
            placedObjectsPanelDevice = CreatePlacedObjectsPanelDevice();

            yield return null;
            objectThumbnailDevice = CreateObjectThumbnailDevice();

            yield return null;
            gameObjectCreateTimeRecordDevice = CreateGameObjectCreateTimeRecordDevice();

            yield return null;
            nameCardDevice = CreateNameCardDevice();

            yield return null;
            // Create free user device
            if (VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.Free)
            {
                Debug.Log("[VRMeetingOnlineRoomState::CreateDevicesCoroutine] free user, try to create free user usage device");
                freeUserUsageDevice = CreateFreeUserUsageDevice();
                yield return null;
            }

            participantInfoDevice = CreateParticipantInfoDevice();
            
            yield return null;
            safeZoneDevice = CreateSafeZoneDevice();

            yield return null;
            userRoleDevice = CreateUserRoleDevice();

            yield return null;
            userIn360ModeDevice = CreateUserInVideo360ModeDevice();

            yield return null;
            positionValidationDevice = CreatePositionValidationDevice();

            yield return null;
            determineOnlineStatusDevice = CreateDetermineOnlineStatusDevice();

            yield return null;
            networkMonitorDevice = CreateNetworkMonitorDevice();

            yield return null;
            userProfileDevice = CreateUserProfileDevice();

            yield return null;
            groupTeleportSummonDevice = CreateGroupTeleportSummonDevice();

            yield return null;
            trackerObjectDevice = CreateTrackerObjectDevice();

            yield return null;
            resourceCapacityDevice = CreateResourceCapacityDevice();
            
            yield return null;
            dynamicSessionReminderDevice = CreateDynamicSessionReminderDevice();

            yield return null;
            viversePublicSpaceDashboardDevice = CreateViversePublicSpaceDashboardDevice();

            yield return null;
            sharedItemDisplayGroupDevice = CreateSharedItemDisplayGroupDevice();

            yield return null;
            // Only in non-VR mode, the reverse of the speech-to-text condition.
            if (VRSystem.instance.IsNonVRMode)
            {
                speakerCamDevice = CreateSpeakerCamDevice();
                yield return null;
            }

            // Enable network services after all devices are created.
            VRMeetingVoiceChatManager.instance.EnableApplicationPauseHandler(true);

            yield return null;
            // Started only after every device exists; ExitState calls StopCheckMultipleLogin.
            VRMeetingNetworkCheckingManager.instance.StartCheckMultipleLogin();

            yield return null;
            // Environment sound is unmuted only when the stored setting is not muted; when the
            // setting says muted, nothing is changed here.
            if (false == VRMeetingAudioMixerManager.instance.IsEnvironmentSoundSettingsMute())
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMute(false);
            }

            // The callback runs one frame after the last step and only if one was given;
            // EnterState always passes OnCreateDevicesComplete.
            if (null != inCb)
            {
                yield return null;
                inCb();
            }
        }

        /// <summary>
        /// True only when room data exists, the cached scene equals the personal-office scene, and
        /// the room's creator is the signed-in account; any other case returns false.
        /// </summary>
        private bool IsInSelfPersonalSpaceHome()
        {
            Debug.Log("[VRMeetingOnlineRoomState::IsInSelfPersonalSpaceHome]");
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                Debug.Log($"[VRMeetingOnlineRoomState::IsInSelfPersonalSpaceHome] customScene: {cachedCustomScene}");
                // Reads cachedCustomScene rather than the room data, so EnterState must have
                // cached it first.
                if (cachedCustomScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                {
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        Debug.Log("[VRMeetingOnlineRoomState::IsInSelfPersonalSpaceHome] Return true.");
                        return true;
                    }
                }
            }
            Debug.Log("[VRMeetingOnlineRoomState::IsInSelfPersonalSpaceHome] Return false.");
            return false;
        }
        /// <summary>
        /// When no portal has already started the fader, adds a fader with a 0.5 second hold and a
        /// 5 second fade from the compositor and waits for it. Otherwise it clears the portal flag
        /// and yields one frame, so the next exit without a portal fades normally.
        /// </summary>
        IEnumerator FadeFromScreenToCompositor()
        {
            if (VRMeetingScreenFaderManager.instance.IsPortalCalledFader == false)
            {
                float holdTime = 0.5f;
                float fadeTime = 5.0f;
                bool isFromCompositor = true;
                yield return VRMeetingScreenFaderManager.instance.AddScreenFaderCoroutine(this, holdTime, fadeTime, isFromCompositor);
            }
            else
            {
                // Consuming the flag here keeps a single portal fade from suppressing the fade on
                // a later exit.
                VRMeetingScreenFaderManager.instance.IsPortalCalledFader = false;
                yield return null;
            }
        }

        /// <summary>
        /// Spawn-event listening stops first, so no avatar is spawned for a player joining while
        /// the existing avatars are being destroyed. Other players' avatars are then removed, and
        /// the local avatar last.
        /// </summary>
        private void StopSyncAvatars()
        {
            // Stop spawn avatars
            VRMeetingAvatarSpawnLocationManager.instance.StopListeningPlayerJoinedRoomEvents();

            // Stop sync and destroy other player's avatars
            VRMeetingAvatarManager.instance.StopSyncAndDestroyOtherPlayersAvatars();
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
        }

        #region Touch Collider

        /// <summary>
        /// Only the right controller's laser pointer is switched off here.
        /// </summary>
        private void DisableLaserPointer()
        {
            VRSystem.instance.RightControllerManager.DisableLaserPointer();
        }

        /// <summary>
        /// Any earlier polling coroutine for a hand is stopped before a new one starts, so at most
        /// one per hand is polling.
        /// </summary>
        private void EnableTouchCollider()
        {
            if (enableLeftTouchColliderWhenReadyCoroutine != null)
                StopCoroutine(enableLeftTouchColliderWhenReadyCoroutine);
            enableLeftTouchColliderWhenReadyCoroutine = StartCoroutine(EnableLeftTouchColliderWhenReadyCoroutine());


            if (enableRightTouchColliderWhenReadyCoroutine != null)
                StopCoroutine(enableRightTouchColliderWhenReadyCoroutine);
            enableRightTouchColliderWhenReadyCoroutine = StartCoroutine(EnableRightTouchColliderWhenReadyCoroutine());
        }

        /// <summary>
        /// Re-checks once per second, logging each time, until the left controller manager exists
        /// and reports ready, then enables its touch collider once and ends.
        /// </summary>
        private IEnumerator EnableLeftTouchColliderWhenReadyCoroutine()
        {
            while (VRSystem.instance.LeftControllerManager == null || !VRSystem.instance.LeftControllerManager.IsReady())
            {
                Debug.Log("[VRMeetingOnlineRoomState][EnableLeftTouchColliderWhenReadyCoroutine] LeftController not Ready");
                yield return waitForReady;
            }
            Debug.Log("[VRMeetingOnlineRoomState][EnableLeftTouchColliderWhenReadyCoroutine] EnableTouchCollider");
            VRSystem.instance.LeftControllerManager.EnableTouchCollider();
        }

        /// <summary>
        /// Same polling as the left-hand version, applied to the right controller manager.
        /// </summary>
        private IEnumerator EnableRightTouchColliderWhenReadyCoroutine()
        {
            while (VRSystem.instance.RightControllerManager == null || !VRSystem.instance.RightControllerManager.IsReady())
            {
                Debug.Log("[VRMeetingOnlineRoomState][EnableLeftTouchColliderWhenReadyCoroutine] RightController not Ready");
                yield return waitForReady;
            }
            Debug.Log("[VRMeetingOnlineRoomState][EnableRightTouchColliderWhenReadyCoroutine] EnableTouchCollider");
            VRSystem.instance.RightControllerManager.EnableTouchCollider();
        }

        /// <summary>
        /// Stops both polling coroutines before disabling, so neither can enable a collider after
        /// this call. Then it disables the touch collider on each controller manager that exists.
        /// </summary>
        private void DisbleTouchCollider()
        {
            if (enableLeftTouchColliderWhenReadyCoroutine != null)
                StopCoroutine(enableLeftTouchColliderWhenReadyCoroutine);


            if (enableRightTouchColliderWhenReadyCoroutine != null)
                StopCoroutine(enableRightTouchColliderWhenReadyCoroutine);


            if (VRSystem.instance.LeftControllerManager != null)
                VRSystem.instance.LeftControllerManager.DisableTouchCollider();
            if (VRSystem.instance.RightControllerManager != null)
                VRSystem.instance.RightControllerManager.DisableTouchCollider();
        }
        #endregion

        #region Teleport

        /// <summary>
        /// Reuses a Teleporter already in the scene if FindObjectOfType finds one; otherwise
        /// instantiates the teleporter prefab. Either way the object is stored for DisableTeleport.
        /// </summary>
        private void EnableTeleport()
        {
            Teleporter teleporter = FindObjectOfType<Teleporter>();
            if (null == teleporter)
            {
                teleporterObject = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MovingToolPrefabsCategory.teleporterPrefab);
            }
            else
            {
                teleporterObject = teleporter.gameObject;
            }
        }

        /// <summary>
        /// Destroys the stored teleporter object whether it was created here or found in the scene.
        /// </summary>
        private void DisableTeleport()
        {
            Destroy(teleporterObject);
        }

        #endregion

        #region Devices

        /// <summary>
        /// Devices without a prefab are built as a new GameObject named after the device with that
        /// component added; the others are instantiated from DevicePrefabsCategory.
        /// </summary>
        private GameObject CreateScreenCaptureDevice()
        {
            GameObject g = new GameObject("ScreenCaptureDevice");
            g.AddComponent<ScreenCaptureDevice>();
            return g;
        }

        private GameObject CreateGroupTeleportScreenFadingDevice()
        {
            GameObject g = new GameObject("GroupTeleportScreenFadingDevice");
            g.AddComponent<GroupTeleportScreenFadingDevice>();
            return g;
        }

        private GameObject CreateSyncMenuDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.syncMenuDevicePrefab);
        }

        private GameObject CreateTrackerObjectDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.trackerObjectDevicePrefab);
        }

        private GameObject CreatePdsBigScreenDevice()
        {
            GameObject g = new GameObject("PDSBigScreenDevice");
            g.AddComponent<PDSBigScreenDevice>();
            return g;
        }

        private GameObject CreateSpawnLocationMoverGeneralDevice()
        {
            GameObject spawnLocationMoverGeneralDevice = new GameObject("SpawnLocationMoverGeneralDevice");
            spawnLocationMoverGeneralDevice.AddComponent<SpawnLocationMoverGeneralDevice>();
            return spawnLocationMoverGeneralDevice;
        }

        private GameObject CreateWebAndVirtualDestopDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.webAndVirtualDestopDevicePrefab);
        }

        private GameObject CreateNoteDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.noteDevicePrefab);
        }

        private GameObject CreateAnnotationDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.annotationDevicePrefab);
        }

        private GameObject CreateLocalSpeechToTextDevice()
        {
            Debug.Log("[VRMeetingOnlineRoomState::CreateLocalSpeechToTextDevice]");
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.localSpeechToTextDevicePrefab);
        }

        private GameObject CreateLocalMicDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.localMicDevicePrefab);
        }

        private GameObject CreateDrawing3DDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.draw3DDevicePrefab);
        }

        private GameObject CreateLaserPenDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.laserPenPrefab);
        }

        private GameObject CreateScreenCaptureNetworkDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.screenCaptureNetworkDevice);
        }

        private GameObject CreateSafeZoneDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.safeZoneDevicePrefab);
        }

        private GameObject CreateUserRoleDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.userRoleDevicePrefab);
        }

        private GameObject CreateTableDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.tableDevice);
        }

        private GameObject CreateControllerStatusDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.controllerStatusPrefab);
        }

        private GameObject CreateHostControlDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.hostControlDevicePrefab);
        }

        private GameObject CreatePlacedObjectsPanelDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.placedObjectsPanelDevicePrefab);
        }

        /// <summary>
        /// Uses the GameObject constructor that takes component types, which adds the component
        /// just as AddComponent does in the other code-built creators.
        /// </summary>
        private GameObject CreateObjectThumbnailDevice()
        {
           return new GameObject("ObjectThumbnailDevice",typeof(ObjectThumbnailDevice));
        }

        private GameObject CreateGameObjectCreateTimeRecordDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.gameObjectCreateTimeRecordDevicePrefab);
        }

        private GameObject CreateMeetingMinutesDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.meetingMinutesDevicePrefab);
        }

        private GameObject CreateMinimapDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.minimapDevicePrefab);
        }

        private GameObject CreateEmojiDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.emojiDevicePrefab);
        }

        private GameObject CreateClockDevice()
        {
            GameObject g = new GameObject("ClockDevice");
            g.AddComponent<ClockDevice>();
            return g;
        }

        private GameObject CreatePdsStackUiDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.pdsStackUiDevicePrefab);
        }

        /// <summary>
        /// Creates the device only when no ModelViewingDevice instance exists. Otherwise it returns
        /// null, so the field stays null and DestroyModelViewingDevice leaves the existing instance
        /// untouched.
        /// </summary>
        private GameObject CreateModelViewingDevice()
        {
            if (null == ModelViewingDevice.instance)
            {
                return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.modelViewingDevicePrefab);
            }
            return null;
        }

        /// <summary>
        /// Picks the guide prefab by room and headset. An own "ARPersonal" room on an Eyra or
        /// Sunrise15 headset gets the MR guide, and other headsets there get none. Every other room
        /// gets the VFB guide.
        /// </summary>
        private GameObject CreateTutorialSurvivalGuideDevice()
        {
            GameObject tutorialDeviceSandwatchPrefab = null;

            // SessionData and room data are null-checked here, so missing data selects the VFB
            // guide rather than throwing.
            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene.Contains("ARPersonal") &&
                SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                // Example: an own AR room on an Eyra headset selects the MR prefab; the same room
                // on any other headset leaves the prefab null.
                if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
                    VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15)
                {
                    Debug.Log("[VRMeetingOnlineRoomState::CreateTutorialSurvivalGuideDevice] Create MR tutorial device.");
                    tutorialDeviceSandwatchPrefab = VRMeetingPrefabManager.instance.DevicePrefabsCategory.tutorialDeviceSurvivalGuideForMRPrefab;
                }
            }
            else
            {
                tutorialDeviceSandwatchPrefab = VRMeetingPrefabManager.instance.DevicePrefabsCategory.tutorialDeviceSurvivalGuideVFBPrefab;
            }

            // An AR room on a headset without mixed reality has no guide.
            return tutorialDeviceSandwatchPrefab != null ? Instantiate(tutorialDeviceSandwatchPrefab) : null;
        }

        private GameObject CreateviverseAgendaDevice()
        {
            Debug.Log("[VRMeetingOnlineRoomState::CreateviverseAgendaDevice] Create Agenda device.");
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.viverseCalendarDevicePrefab);
        }

        private GameObject CreateSpaceSignageDevice()
        {
            Debug.Log("[VRMeetingOnlineRoomState::CreateSpaceSignageDevice] Create space signage device.");
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.spaceSignageDevice);
        }

        private GameObject CreateSharedItemDisplayGroupDevice()
        {
            Debug.Log("[VRMeetingOnlineRoomState::CreateSpaceSignageDevice] Create display group device.");
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.displayGroupDevicePrefab);
        }

        private GameObject CreatePositionValidationDevice()
        {
            GameObject positionValidationDeviceGO = new GameObject("PositionValidationDevice");
            positionValidationDeviceGO.AddComponent<PositionValidationDevice>();
            return positionValidationDeviceGO;
        }

        private GameObject CreateNameCardDevice()
        {
            GameObject nameCardDeviceGO = new GameObject("NameCardDevice");
            nameCardDeviceGO.AddComponent<NameCardDevice>();
            return nameCardDeviceGO;
        }

        private GameObject CreateGroupTeleportSummonDevice()
        {
            GameObject groupTeleportSummonDeviceGO = new GameObject("GroupTeleportSummonDevice");
            groupTeleportSummonDeviceGO.AddComponent<GroupTeleportSummonDevice>();
            return groupTeleportSummonDeviceGO;
        }

        private GameObject CreateFreeUserUsageDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.freeUserUsageDevicePrefab);
        }

        private GameObject CreateParticipantInfoDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.participantInfoDevicePrefab);
        }

        private GameObject CreateWhiteboardDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.whiteboardDevicePrefab);
        }

        private GameObject CreateViverseSuperAppPortalDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.viverseSuperAppPortalDevicePrefab);
        }

        private GameObject CreateUserInVideo360ModeDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.userInVideo360ModeDevicePrefab);
        }

        private GameObject CreateDetermineOnlineStatusDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.determineOnlineStatusDevicePrefab);
        }

        private GameObject CreateViverseForBusinessDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.viverseForBusinessDevicePrefab);
        }

        private GameObject CreateNetworkMonitorDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.networkMonitorDevice);
        }

        private GameObject CreateResourceCapacityDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.resourceCapacityDevicePrefab);
        }
        private GameObject CreateUserProfileDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.userProfileDevicePrefab);
        }

        private GameObject CreateDynamicSessionReminderDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.dynamicSessionReminderDevicePrefab);
        }

        private GameObject CreateViversePortalEnterVersionDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.viversePortalEnterVersionDevicePrefab);
        }

        private GameObject CreateSpeakerCamDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.speakerCamDevicePrefab);
        }

        private GameObject CreateViversePublicSpaceDashboardDevice()
        {
            return Instantiate(VRMeetingPrefabManager.instance.DevicePrefabsCategory.viversePublicSpaceDashboardDevicePrefab);
        }

        #region DestroyDevices
        /// <summary>
        /// Most destroy helpers skip a null field. The annotation, PDS stack UI and model-viewing
        /// helpers also null the field, so calling them again does nothing. Destroy in Unity takes
        /// effect at the end of the frame.
        /// </summary>
        private void DestroySpawnLocationMoverGeneralDevice()
        {
            if(spawnLocationMoverGeneralDevice != null)
            {
                Destroy(spawnLocationMoverGeneralDevice);
            }
        }

        private void DestroyTutorialSurvivalGuideDevice()
        {
            if (tutorialSurvivalGuideDevice != null)
            {
                Destroy(tutorialSurvivalGuideDevice);
            }
        }

        private void DestroyViverseAgendaDevice()
        {
            if (viverseAgendaDevice != null)
            {
                Destroy(viverseAgendaDevice);
            }
        }

        private void DestroySpaceSignageDevice()
        {
            if(spaceSignageDevice != null)
            {
                Destroy(spaceSignageDevice);
            }
        }

        /// <summary>
        /// These helpers call Destroy on the field without a null check.
        /// </summary>
        private void DestroySafeZoneDevice()
        {
            Destroy(safeZoneDevice);
        }

        private void DestroyUserRoleDevice()
        {
            Destroy(userRoleDevice);
        }

        private void DestroyClockDevice()
        {
            Destroy(clockDevice);
        }

        private void DestroyScreenCaptureDevice()
        {
            Destroy(screenCaptureDevice);
        }

        private void DestroyGroupTeleportScreenFadingDevice()
        {
            Destroy(groupTeleportScreenFadingDevice);
        }

        private void DestroySyncMenuDevice()
        {
            Destroy(syncMenuDevice);
        }

        private void DestroyTrackerObjectDevice()
        {
            Destroy(trackerObjectDevice);
        }

        private void DestroyPdsBigScreenDevice()
        {
            Destroy(pdsBigScreenDevice);
        }

        private void DestroyWebAndVirtualDesktopDevice()
        {
            Destroy(webAndVirtualDesktopDevice);
        }

        private void DestroyNoteDevice()
        {
            Destroy(noteDevice);
        }

        /// <summary>
        /// Clears the field after destroying, so a repeated call finds null and skips.
        /// </summary>
        private void DestroyAnnotationDevice()
        {
            if(null != annotationDevice)
            {
                Destroy(annotationDevice);
                annotationDevice = null;
            }
        }

        private void DestroyLocalSpeechToTextDevice()
        {
            Destroy(localSpeechToTextDevice);
        }

        private void DestroyLocalMicDevice()
        {
            Destroy(localMicDevice);
        }

        private void DestroyDrawing3DDevice()
        {
            Destroy(drawing3DDevice);
        }

        private void DestroyLaserPenDevice()
        {
            Destroy(laserPenDevice);
        }

        private void DestroyScreenCaptureNetworkDevice()
        {
            Destroy(screenCaptureNetworkDevice);
        }

        private void DestroyTableDevice()
        {
            Destroy(tableDevice);
        }

        private void DestroyControllerStatusDevice()
        {
            if(controllerStatusDevice != null)
            {
                Destroy(controllerStatusDevice);
            }
        }

        private void DestroyEmojiDevice()
        {
            if(emojiDevice != null)
            {
                Destroy(emojiDevice);
            }
        }

        /// <summary>
        /// Clears the field after destroying, so a repeated call finds null and skips.
        /// </summary>
        private void DestroyPdsStackUiDevice()
        {
            if (null != pdsStackUiDevice)
            {
                Destroy(pdsStackUiDevice);
                pdsStackUiDevice = null;
            }
        }

        /// <summary>
        /// Only destroys an instance this state created; a pre-existing ModelViewingDevice was
        /// never stored in the field.
        /// </summary>
        private void DestroyModelViewingDevice()
        {
            if (null != modelViewingDevice)
            {
                Destroy(modelViewingDevice);
                modelViewingDevice = null;
            }
        }

        private void DestroyPlacedObjectsPanelDevice()
        {
            if (placedObjectsPanelDevice != null)
            {
                Destroy(placedObjectsPanelDevice);
            }
        }

        private void DestroyObjectThumbnailDevice()
        {
            if (objectThumbnailDevice != null)
            {
                Destroy(objectThumbnailDevice);
            }
        }

        private void DestroyGameObjectCreateTimeRecordDevice()
        {
            if (gameObjectCreateTimeRecordDevice != null)
            {
                Destroy(gameObjectCreateTimeRecordDevice);
            }
        }

        private void DestroyNameCardDevice()
        {
            if (nameCardDevice != null)
            {
                Destroy(nameCardDevice);
            }
        }

        private void DestroyFreeUserUsageDevice()
        {
            if (null != freeUserUsageDevice)
            {
                Destroy(freeUserUsageDevice);
            }
        }

        private void DestroyParticipantInfoDevice()
        {
            if (participantInfoDevice != null)
            {
                Destroy(participantInfoDevice);
            }
        }

        private void DestroyWhiteboardDevice()
        {
            if (whiteboardDevice != null)
            {
                Destroy(whiteboardDevice);
            }
        }

        private void DestroyViverseSuperAppPortalDevice()
        {
            if (null != viverseSuperAppPortalDevice)
            {
                Destroy(viverseSuperAppPortalDevice);
            }
        }

        private void DestroyPositionValidationDevice()
        {
            if (null != positionValidationDevice)
            {
                Destroy(positionValidationDevice);
            }
        }

        private void DestroyUserInVideo360ModeDevice()
        {
            if (null != userIn360ModeDevice)
            {
                Destroy(userIn360ModeDevice);
            }
        }

        private void DestroyDetermineOnlineStatusDevice()
        {
            if (null != determineOnlineStatusDevice)
            {
                Destroy(determineOnlineStatusDevice);
            }
        }

        private void DetroyViverseForBusinessDevice()
        {
            if (null != viverseForBusinessDevice)
            {
                Destroy(viverseForBusinessDevice);
            }
        }

        private void DestroyNetworkMonitorDevice()
        {
            if(null != networkMonitorDevice)
            {
                Destroy(networkMonitorDevice);
            }
        }

        private void DestroyMinimapDevice()
        {
            if(null != minimapDevice)
            {
                Destroy(minimapDevice);
            }
        }

        private void DestroySharedItemDisplayGroupDevice()
        {
            if (null != sharedItemDisplayGroupDevice)
            {
                Destroy(sharedItemDisplayGroupDevice);
            }
        }

        private void DestroyResourceCapacityDevice()
        {
            if (null != resourceCapacityDevice)
            {
                Destroy(resourceCapacityDevice);
            }
        }

        private void DestroyUserProfileDevice()
        {
            if (null != userProfileDevice)
            {
                Destroy(userProfileDevice);
            }
        }

        private void DestroyGroupTeleportSummonDevice()
        {
            if (null != groupTeleportSummonDevice)
            {
                Destroy(groupTeleportSummonDevice);
            }
        }

        private void DestroyDynamicSessionReminderDevice()
        {
            if (null != dynamicSessionReminderDevice)
            {
                Destroy(dynamicSessionReminderDevice);
            }
        }

        private void DeatroyViversePortalEnterVersionDevice()
        {
            if (null != viversePortalEnterVersionDevice)
            {
                Destroy(viversePortalEnterVersionDevice);
            }
        }

        private void DestroySpeakerCamDevice()
        {   
            if (null != speakerCamDevice)
            {
                Destroy(speakerCamDevice);
            }
        }

        private void DestroyViversePublicSpaceDashboardDevice()
        {
            if (null != viversePublicSpaceDashboardDevice)
            {
                Destroy(viversePublicSpaceDashboardDevice);
            }
        }

        #endregion

        /// <summary>
        /// Turns off the network and voice-chat stat visualizers; each step does nothing when the
        /// statistic manager instance is absent.
        /// </summary>
        private void DisableStatVisualizer()
        {
            if (VRMeetingStatisticManager.instance != null)
            {
                VRMeetingStatisticManager.instance.EnableNetworkStatVisualizer = false;
            }
            if (VRMeetingStatisticManager.instance != null)
            {
                VRMeetingStatisticManager.instance.EnableVoiceChatStatVisualizer = false;
            }
        }

        /// <summary>
        /// Called only in the normal completion path. It sets up the intent image with the value
        /// 30000, then starts a coroutine that sends the stop-transition intent 2 seconds later.
        /// </summary>
        private void DelaySendStopTransitionIntent()
        {
            Debug.Log("[VRMeetingOnlineRoomState::DelaySendStopTransitionIntent][Enter]");
            AndroidIntentUtils.SetupIntentImgThenSend(30000);
            // The coroutine handle is not stored, so ExitState does not stop it; if the state
            // exits within the 2 seconds, the intent is still sent.
            StartCoroutine(DelaySendStopTransitionIntentCoroutine(2));
            Debug.Log("[VRMeetingOnlineRoomState::DelaySendStopTransitionIntent][Leave]");
        }

        /// <summary>
        /// Waits inDelay seconds, 2 when called from DelaySendStopTransitionIntent, then sends the
        /// stop-transition intent once.
        /// </summary>
        private IEnumerator DelaySendStopTransitionIntentCoroutine(float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            AndroidIntentUtils.SendStopTransitionIntent();
        }
        #endregion
    }
}
