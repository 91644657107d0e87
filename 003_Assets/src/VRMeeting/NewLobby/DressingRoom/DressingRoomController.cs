/*
 * Runs a lobby dressing room where the local user previews, selects, creates and calibrates their
 * avatar. The room can be entered in three ways: the entrance button (with a teleport and screen
 * fade), a player-joined event during FTUE, or a player-joined event as the owner of a personal
 * office whose head starts near the entrance spawn point. Entering subscribes to avatar events,
 * blocks the sync menu, shows the room UI and either downloads the avatar list or builds the
 * preview avatars. ExitDressingRoom undoes all of this. The static IsUserInDressingRoom flag and
 * the stored coroutine handles let repeated entries, exits and restarts cancel earlier work.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRAvatar.AvatarData;
using VRMeeting.Commands;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Menu.Tool;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby.Events;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.Tool;
using VRMeeting.ViverseHome.Events;

namespace VRMeeting.NewLobby.DressingRoom
{
    public class DressingRoomController : MonoBehaviour
    {
        private static readonly string TAG = "DressingRoomController";
        /// <summary>
        /// Static, so other code can read it. EnterDressingRoom sets it and ExitDressingRoom clears
        /// it. OnPlayerJoinedRoom reads it to skip re-entering, and OnLeaveRoomCauseEvent reads it
        /// to decide whether an exit is needed.
        /// </summary>
        public static bool IsUserInDressingRoom = false;

        private const bool ShowControllerInMirror = false;
        /// <summary>
        /// Upload cap checked in SetupPreviewAvatar against the count of custom avatars, with FT
        /// entries included. For example, 14 shown avatars plus 1 FT avatar gives 15, which hides
        /// the create-avatar button.
        /// </summary>
        private const int MaxAvatarCount = 15;
        /// <summary>
        /// The fade-out and fade-in durations are passed to AddScreenFader. FadeInDelayTime is both
        /// the wait before the fader is removed and the VO delay used in OnCalibrationBtnClick.
        /// </summary>
        private const float FadeOutDuration = 0f;
        private const float FadeInDuration = 1f;
        private const float FadeInDelayTime = 0.5f;
        private bool isForcedBodyCollisionDetection = true;

        /// <summary>
        /// Teleport target for the entrance button, spawn pose of the self avatar, and reference
        /// point for the spawn-location check in DelayToDetectSpawnLoc.
        /// </summary>
        [SerializeField]
        private Transform enterSpawnTransform;
        [SerializeField]
        private Transform exitSpawnTransform;
        /// <summary>
        /// Parent of the avatar creator web view. Awake also uses its pose to place the login
        /// dialogue and the lobby common menu.
        /// </summary>
        [SerializeField]
        private Transform avatarWebViewSpawnTransform;
        [SerializeField]
        private Transform calibrationMenuSpawnTransform;
        [SerializeField]
        private Transform exitDialogSpawnTransform;
        [SerializeField]
        private GameObject avatarCreatorWebViewPrefab;
        [SerializeField]
        private GameObject ftueExitDialogPrefab;

        /// <summary>
        /// Taken from the same GameObject in Awake. Every UI toggle in this class goes through it.
        /// </summary>
        private DressingRoomView view;
        private PreviewAvatarController previewAvatarController;
        private CalibrationController calibrationController;
        private AvatarCreatorWebController avatarCreatorWebController;
        private ExitDialogController exitDialogController;
        private UploadLogMenuController uploadLogMenuController;
        private VoiceOverController voiceOverController;
        /// <summary>
        /// Selects how ids are read. When true, UpdateAvatar and SetupPreviewAvatar treat an id as
        /// a custom avatar id. When false, they treat it as a default avatar index.
        /// </summary>
        private bool hasCustomAvatar;

        /// <summary>
        /// Set by ViverseHomeFTUEEvent and cleared only in ExitDressingRoom. While set,
        /// player-joined enters the room directly, the setting UI stays hidden, and DelayShowAvatar
        /// opens the FTUE exit dialog.
        /// </summary>
        private bool isInFtue;
        /// <summary>
        /// True from any StartTeleportingEvent until the next EnableTeleportingEvent. DoTeleport
        /// raises one of these start events. The entrance and exit buttons are rejected while it is
        /// true.
        /// </summary>
        private bool isTeleporting;
        /// <summary>
        /// Registered on the app menu button while the user is inside the room. EnableSyncMenu
        /// compares the registered command against this instance by reference before removing it.
        /// </summary>
        private EmptyCommand disableSyncMenuCommand;
        private GestureCommand disableSyncMenuGestureCommand;

        /// <summary>
        /// The coroutine handles are kept so that restarting a coroutine stops its previous run,
        /// and so ExitDressingRoom can stop any that are still pending. Most of the coroutines set
        /// their own handle back to null when they finish.
        /// </summary>
        private Coroutine generatePreviewAvatarCoroutine;
        private Coroutine disableSyncMenuCoroutine;
        private Coroutine showAvatarCoroutine;
        private Coroutine removeScreenFaderCoroutine;
        private Coroutine detectSpawnLocCoroutine;

        /// <summary>
        /// These subscriptions follow the component's enabled state. The create, destroy and
        /// load-failed avatar events are subscribed only between EnterDressingRoom and
        /// ExitDressingRoom.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<ViverseHomeFTUEEvent>(OnViverseHomeFTUE);
            EventBus.StartListeningEvent<EnterFTUECalibrationEvent>(OnEnterFTUECalibration);
            EventBus.StartListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCauseEvent);
            EventBus.StartListeningEvent<LoginSocialCompleteEvent>(OnLoginSocialComplete);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<EnableTeleportingEvent>(OnEnableTeleporting);
            EventBus.StartListeningEvent<DetectInvaildHeightEvent>(OnDetectInvaildHeight);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<ViverseHomeFTUEEvent>(OnViverseHomeFTUE);
            EventBus.StopListeningEvent<EnterFTUECalibrationEvent>(OnEnterFTUECalibration);
            EventBus.StopListeningEvent<LeaveRoomCauseEvent>(OnLeaveRoomCauseEvent);
            EventBus.StopListeningEvent<LoginSocialCompleteEvent>(OnLoginSocialComplete);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<EnableTeleportingEvent>(OnEnableTeleporting);
            EventBus.StopListeningEvent<DetectInvaildHeightEvent>(OnDetectInvaildHeight);
        }

        /// <summary>
        /// Starts with every door, mirror, button and UI root hidden. Later events turn on only the
        /// parts that apply.
        /// </summary>
        private void Awake()
        {
            // --- Register ApplicationPause Callback ---
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.LobbyAvatar, OnPause);

            view = GetComponent<DressingRoomView>();
            view.SetMirrorEnable(false);
            view.SetEntranceDoorEnable(false);
            view.SetExitDoorEnable(false);
            view.SetCreateAvatarBtnEnable(false);
            view.SetSettingUIRootEnable(false);
            view.SetAvatarUIRootEnable(false);
            view.SetCalibrationBtnErrorState(false);
            view.SetExitDoorHighLightObjEnable(false);
            previewAvatarController = GetComponent<PreviewAvatarController>();
            disableSyncMenuCommand = new EmptyCommand();
            disableSyncMenuGestureCommand = new GestureCommand();
            disableSyncMenuGestureCommand.AddOrientCondition(GestureCommand.HandOrientation.Outward, GestureCommand.LimitAngle.Degree180, GestureCommand.Condition.Allow);

            // Derives shared UI poses from the web view spawn. The lobby common menu sits 0.3
            // units behind it along its forward axis. For example, a spawn at (0,1.5,2) facing +Z
            // puts the menu at (0,1.5,1.7) with the same rotation.
            UiGlobal.LoginDialoguePos = avatarWebViewSpawnTransform.position;
            UiGlobal.LoginDialogueEulerAngle = avatarWebViewSpawnTransform.eulerAngles;
            UiGlobal.LobbyCommonMenuPos = UiGlobal.LoginDialoguePos + (avatarWebViewSpawnTransform.forward * -0.3f);
            UiGlobal.LobbyCommonMenuEulerAngle = UiGlobal.LoginDialogueEulerAngle;

            // The debug GUI callback only forwards to previewAvatarController. OnDestroy
            // unregisters it using the same "DressingRoom" key.
            DebugGUIMenuManager.RegisterGUIMenuFunc("DressingRoom", OnGUIUpdate);
        }

        private void OnDestroy()
        {
            DebugGUIMenuManager.UnregisterGUIMenuFunc("DressingRoom");
            // Checks the lifecycle manager instance for null before unregistering the pause
            // callback that Awake registered.
            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                // --- Unregister ApplicationPause Callback ---
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.LobbyAvatar, OnPause);
            }
        }
        
        private void OnGUIUpdate()
        {
            previewAvatarController.OnGUIUpdate();
        }

        private void OnPause(bool pauseState)
        {
            Debug.Log(TAG + "::OnPause: " + pauseState);
        }

        private void OnLoginSocialComplete(LoginSocialCompleteEvent inEvent)
        {
            view.SetMirrorAnimation(true);
        }

        /// <summary>
        /// The user counts as room owner only if the current room is a personal office and the
        /// signed-in account matches its creator. Only the owner gets the entrance door.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent inEvent)
        {
            string roomOwner = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
            bool isRoomOwner = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && SocialManager.instance.IsSignInAccount(roomOwner);
            Debug.Log(string.Format("{0}::OnPlayerJoinedRoom isRoomOwner: {1}", TAG, isRoomOwner));
            view.SetEntranceDoorEnable(isRoomOwner);
            view.SetMirrorAnimation(false);

            // The skip checks run in order: room-to-room transfer, already inside, then FTUE.
            // Outside FTUE, the exit door is shown and entry waits for the spawn check.
            if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom)
            {
                Debug.Log(TAG + "::OnPlayerJoinedRoom Skip it for entering other personal office");
                return;
            }

            if (IsUserInDressingRoom)
            {
                Debug.Log(TAG + "::OnPlayerJoinedRoom Skip it for pause/resume");
                return;
            }
            if (isInFtue)
            {
                Debug.Log(TAG + "::OnPlayerJoinedRoom in FTUE");
                EnterDressingRoom();
            }
            else
            {
                view.SetExitDoorEnable(true);

                // Stops any spawn check still pending from an earlier join, so only the latest
                // join is evaluated.
                if (detectSpawnLocCoroutine != null)
                {
                    StopCoroutine(detectSpawnLocCoroutine);
                }
                detectSpawnLocCoroutine = StartCoroutine(DelayToDetectSpawnLoc(isRoomOwner));
            }
        }

        /// <summary>
        /// Yields one frame, then compares the head position with the entrance spawn. Horizontal
        /// distance is measured after moving the head onto the spawn's height. For example, with
        /// the spawn at (0,0,0) and the head at (2,1.6,2), the horizontal distance is √8 ≈ 2.83 ≤ 3
        /// and the vertical distance is 1.6 ≤ 2.5, so the user counts as inside. The room is
        /// entered only when isRoomOwner is true.
        /// </summary>
        private IEnumerator DelayToDetectSpawnLoc(bool isRoomOwner)
        {
            yield return null;

            var spawnPos = enterSpawnTransform.position;
            var userPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

            Vector3 userVecterFormLobby = new Vector3(userPos.x, spawnPos.y, userPos.z);
            float horzDist = (userVecterFormLobby - spawnPos).magnitude;

            float verDist = Mathf.Abs(userPos.y - spawnPos.y);
            Debug.Log(string.Format("{0}::DelayToDetectSpawnLoc userPos:({1},{2},{3}) horzDist: {4} vertDist: {5}", TAG, userVecterFormLobby.x, userVecterFormLobby.y, userVecterFormLobby.z, horzDist, verDist));

            if (horzDist <= 3f && verDist <= 2.5f)
            {
                Debug.Log(string.Format("{0}::DelayToDetectSpawnPos user spawn at dressing room! isRoomOwner:{1}", TAG, isRoomOwner));
                if (isRoomOwner)
                {
                    EnterDressingRoom();
                }
            }
        }

        /// <summary>
        /// Only records the FTUE state. The actual entry happens on the next PlayerJoinedRoomEvent.
        /// </summary>
        private void OnViverseHomeFTUE(ViverseHomeFTUEEvent inEvent)
        {
            Debug.Log(TAG + "::OnViverseHomeFTUE");
            isInFtue = true;
        }

        private void OnEnterFTUECalibration(EnterFTUECalibrationEvent inEvent)
        {
            Debug.Log(TAG + "::OnEnterFTUECalibration");
            SendTelemetryButtonEvent("Save standing calibration height");
            // ExitFTUECalibrationEvent is raised when the menu ends, whether or not the
            // calibration was saved.
            GenerateCalibrationMenu(delegate (bool isSaveData)
            {
                EventBus.TriggerEvent<ExitFTUECalibrationEvent>(new ExitFTUECalibrationEvent());
            });
        }

        private void OnLeaveRoomCauseEvent(LeaveRoomCauseEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnLeaveRoomCauseEvent cause: {1} IsUserInDressingRoom: {2}", TAG, inEvent.cause, IsUserInDressingRoom));
            if (IsUserInDressingRoom)
            {
                ExitDressingRoom();
            }
        }

        /// <summary>
        /// Remote avatars are ignored. Restarting the 2.5 s coroutine on each local create means
        /// the mirror and the unblock happen only 2.5 s after the most recent create.
        /// </summary>
        private void OnAvatarCreateEvent(CreateAvatarEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnAvatarCreateEvent isLocal: {1}", TAG, inEvent.isLocal));

            if (!inEvent.isLocal)
            {
                return;
            }

            // Delay to show avatar to avoid T-Pose issue.
            if (showAvatarCoroutine != null)
            {
                StopCoroutine(showAvatarCoroutine);
            }
            showAvatarCoroutine = StartCoroutine(DelayShowAvatar(2.5f));
        }

        private void OnAvatarDestroyEvent(DestroyAvatarEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnAvatarDestroyEvent isLocal: {1}", TAG, inEvent.isLocal));

            if (!inEvent.isLocal)
            {
                return;
            }
        }

        /// <summary>
        /// A failed local load removes the blockers so the room UI is not left locked. The mirror
        /// stays off because DelayShowAvatar never runs.
        /// </summary>
        private void OnLoadAvatarFailedEvent(LoadAvatarFailedEvent inEvent)
        {
            Debug.Log(string.Format("{0}::OnLoadAvatarFailedEvent isLocal: {1}", TAG, inEvent.isLocal));

            if (!inEvent.isLocal)
            {
                return;
            }

            DisableBlocker();
        }

        /// <summary>
        /// Receives the id from previewAvatarController and casts it to int. The current avatar
        /// data is updated first, then the activation upload starts, and the self avatar is
        /// regenerated right away without waiting for the upload result.
        /// </summary>
        private void OnSelectAvatar(long avatarId)
        {
            Debug.Log(string.Format("{0}::OnSelectAvatar avatarId: {1}", TAG, avatarId));
            UpdateAvatar((int)avatarId);
            SetActiveAvatar((int)avatarId);

            GenerateAvatar();
        }

        /// <summary>
        /// Cancels a pending delayed preview setup before downloading, so the preview is built only
        /// once, from the fresh list.
        /// </summary>
        private void OnAvatarDataExpired()
        {
            if (generatePreviewAvatarCoroutine != null)
            {
                StopCoroutine(generatePreviewAvatarCoroutine);
                generatePreviewAvatarCoroutine = null;
            }

            DownloadAvatarData();
        }

        /// <summary>
        /// Acts only if the web view still exists, because ExitDressingRoom may already have
        /// destroyed it and cleared the field. On a create, DownloadAvatarData re-enables the
        /// blockers straight after DisableBlocker and reloads the list so the new avatar appears.
        /// </summary>
        private void OnAvatarCreaterWebViewClose(bool isCreateAvatar)
        {
            Debug.Log(string.Format("{0}::OnAvatarCreaterWebViewClose isCreateAvatar: {1}", TAG, isCreateAvatar));

            if (avatarCreatorWebController != null)
            {
                Destroy(avatarCreatorWebController.gameObject);
                avatarCreatorWebController = null;
                DisableBlocker();

                if (isCreateAvatar)
                {
                    DownloadAvatarData();
                }
                else
                {
                    view.SetMirrorEnable(true);
                }
            }
        }

        /// <summary>
        /// Removes the FTUE dialog, highlights the exit door, stops the VO and then uses the
        /// exit-button path. If a teleport is in progress, that path rejects the exit, but the
        /// dialog is already gone.
        /// </summary>
        private void OnFinishFTUEBtnClick()
        {
            Debug.Log(TAG + "::OnFinishFTUEBtnClick");
            if (exitDialogController != null)
            {
                Destroy(exitDialogController.gameObject);
                exitDialogController = null;
            }

            view.SetExitDoorEnable(true);
            view.SetExitDoorHighLightObjEnable(true);
            StopVO();
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_LeaveDressingRoom", ""));
            OnExitBtnClick();
        }

        private void OnStartTeleporting(StartTeleportingEvent theEvent) {
            isTeleporting = true;
        }

        private void OnEnableTeleporting(EnableTeleportingEvent theEvent) {
            isTeleporting = false;
        }

        private void OnDetectInvaildHeight(DetectInvaildHeightEvent theEvent)
        {
            Debug.Log(string.Format("{0}::OnDetectInvaildHeight isInvalid: {1}", TAG, theEvent.isInvalid));
            view.SetCalibrationBtnErrorState(theEvent.isInvalid);
        }

        /// <summary>
        /// Returns true at the first entry with an Id that is neither a default avatar (type None
        /// with index ≥ 0) nor an FT avatar. A null list, or a list holding only skipped entries,
        /// gives false. For example, [None idx 2, FT, custom] returns true at the third entry.
        /// </summary>
        private bool HasSelfCustomAvatarData
        {
            get
            {
                List<VRAvatarData> avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
                if (avatarDataList == null)
                {
                    return false;
                }

                foreach (VRAvatarData avatarData in avatarDataList)
                {
                    if (avatarData == null)
                    {
                        continue;
                    }
                    if (avatarData.Id == null)
                    {
                        continue;
                    }
                    // Default avatar
                    if (avatarData.DataType == VRAvatar.AvatarCreator.AvatarType.None && avatarData.ModelData.AvatarIndex >= 0)
                    {
                        continue;
                    }
                    // Default custom avatar
                    if (avatarData.DataType == VRAvatar.AvatarCreator.AvatarType.FT)
                    {
                        continue;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// When the delay ends, the blockers are removed and the mirror is shown. The handle is
        /// cleared before the FTUE branch, and the null check on exitDialogController means only
        /// one exit dialog is opened per FTUE.
        /// </summary>
        private IEnumerator DelayShowAvatar(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            DisableBlocker();
            view.SetMirrorEnable(true);

            showAvatarCoroutine = null;
            if (isInFtue && exitDialogController == null)
            {
                EventBus.TriggerEvent(new UIPageInEvent("FTUE_LeaveDressingRoom"));
                GameObject exitDialogPrefabObj = Instantiate(ftueExitDialogPrefab, exitDialogSpawnTransform);
                exitDialogController = exitDialogPrefabObj.GetComponent<ExitDialogController>();
                exitDialogController.SetLocalization(
                    "STRING_Viverse_MessageMenu_Title_ExploreHome",
                    "STRING_Viverse_MessageMenu_Message_ExploreHome",
                    "STRING_Viverse_Btn_ExploreHome");
                exitDialogController.OnBtnClickCallback = OnFinishFTUEBtnClick;
                exitDialogController.Open(true);
            }
        }

        /// <summary>
        /// Shows the loading blocker and hides the mirror. A later local CreateAvatarEvent removes
        /// them through DelayShowAvatar, or a LoadAvatarFailedEvent removes them through
        /// OnLoadAvatarFailedEvent.
        /// </summary>
        private void GenerateAvatar()
        {
            EnableBlocker(blockUI: true, blockAvatar: true, true);
            view.SetMirrorEnable(false);

            // Checks only the dominant-hand controller: the right one if it is dominant, otherwise
            // the left. The value is true when that controller reports 3DoF tracking.
            bool isNoC6h = VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof : VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof;
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, enterSpawnTransform.position, enterSpawnTransform.rotation, false, false, isNoC6h);
        }

        /// <summary>
        /// Hides the create button and the mirror until the list result arrives.
        /// OnGetAvatarListSucceeded or OnDownloadAvatarProfileFailed then lifts the blocker.
        /// </summary>
        private void DownloadAvatarData()
        {
            EnableBlocker(blockUI: true, blockAvatar: true, true);
            view.SetCreateAvatarBtnEnable(false);
            view.SetMirrorEnable(false);

            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(OnGetAvatarListSucceeded, OnDownloadAvatarProfileFailed);
        }

        /// <summary>
        /// Rebuilds the previews from scratch. The selection counts as custom when the current data
        /// has an Id and a negative AvatarIndex. For example, Id 42 with index -1 is custom, Id 42
        /// with index 3 is default, and null data becomes default index 0.
        /// </summary>
        private void OnGetAvatarListSucceeded()
        {
            Debug.Log(TAG + "::OnGetAvatarListSucceeded");

            DisableBlocker();
            previewAvatarController.RemoveAllAvatars();

            VRAvatarData currentAvatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
            if (currentAvatarData != null)
            {
                if (currentAvatarData.Id != null && currentAvatarData.ModelData.AvatarIndex < 0)
                {
                    SetSelectCustomAvatar(currentAvatarData);
                }
                else
                {
                    SetSelectDefaultAvatar(currentAvatarData);
                }
            }
            else
            {
                SetSelectDefaultAvatar(currentAvatarData);
            }

            StartCoroutine(CheckAndGenerateAvatar());
        }

        /// <summary>
        /// Yields one frame first. If there is no self avatar but an unloaded one exists, it polls
        /// every frame until SelfAvatar is set and then regenerates. Otherwise it regenerates
        /// immediately.
        /// </summary>
        private IEnumerator CheckAndGenerateAvatar()
        {
            yield return null;

            if (VRMeetingAvatarManager.instance.SelfAvatar == null && VRMeetingAvatarManager.instance.UnloadedSelfAvatar != null)
            {
                // Wait until destroy the old avatar
                while (VRMeetingAvatarManager.instance.SelfAvatar == null)
                {
                    yield return null;
                }

                GenerateAvatar();
            }
            else
            {
                GenerateAvatar();
            }
        }

        /// <summary>
        /// The nullable Id is stored as a string on the local user and cast to int for the event.
        /// hasCustomAvatar must be set before SetupPreviewAvatar, because that method branches on
        /// it.
        /// </summary>
        private void SetSelectCustomAvatar(VRAvatarData currentAvatarData)
        {
            string avatarIdStr = currentAvatarData.Id.ToString();
            int avatarId = (int)currentAvatarData.Id.Value;

            Debug.Log(TAG + "::SetSelectCustomAvatar avatarId:" + avatarId + " avatarIndex: " + currentAvatarData.ModelData.AvatarIndex);

            hasCustomAvatar = true;
            var myUser = VRMeetingDataManager.instance.UsersData.Me;

            myUser.AvatarInfo.AvatarId = avatarIdStr;
            myUser.AvatarInfo.AvatarIndex = currentAvatarData.ModelData.AvatarIndex;

            EventBus.TriggerEvent(new ActivateAvatarChangedEvent(avatarId, isDefaultAvatar: false));

            SetupPreviewAvatar();
        }

        /// <summary>
        /// With no current data, index 0 is registered through the manager. Otherwise the given
        /// data is kept. Only AvatarIndex is written to the local user, and the AvatarId string is
        /// left as it was.
        /// </summary>
        private void SetSelectDefaultAvatar(VRAvatarData currentAvatarData)
        {
            int avatarIndex;
            if (currentAvatarData == null)
            {
                avatarIndex = 0;
                VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(avatarIndex);
            }
            else
            {
                avatarIndex = currentAvatarData.ModelData.AvatarIndex;
                VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarData(currentAvatarData);
            }

            Debug.Log(TAG + "::SetSelectDefaultAvatar avatarIndex: " + avatarIndex);

            hasCustomAvatar = false;
            var myUser = VRMeetingDataManager.instance.UsersData.Me;
            myUser.AvatarInfo.AvatarIndex = avatarIndex;

            EventBus.TriggerEvent(new ActivateAvatarChangedEvent(avatarIndex, isDefaultAvatar: true));

            SetupPreviewAvatar();
        }

        /// <summary>
        /// In custom mode, entries are filtered as follows: Unknown and default (None with index ≥
        /// 0) entries are dropped, FT entries are counted but not shown, and all other entries are
        /// counted and shown. For example, [Unknown, None idx 1, FT, A, B] shows 2 and counts 3,
        /// which is below 15. In default mode the limit flag stays false, so the create button is
        /// always enabled.
        /// </summary>
        private void SetupPreviewAvatar()
        {
            bool hasReachedUploadLimit = false;
            if (hasCustomAvatar)
            {
                List<VRAvatarData> avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
                List<VRAvatarData> filterAvatarDataList = new List<VRAvatarData>();
                int totalAvatarCount = 0;
                foreach (VRAvatarData avatarData in avatarDataList)
                {
                    if (avatarData.DataType == VRAvatar.AvatarCreator.AvatarType.Unknown)
                    {
                        continue;
                    }
                    else if (avatarData.DataType == VRAvatar.AvatarCreator.AvatarType.None && avatarData.ModelData.AvatarIndex >= 0)
                    {
                        continue;
                    }
                    else if (avatarData.DataType == VRAvatar.AvatarCreator.AvatarType.FT)
                    {
                        // NOTE: No need to filter FT 3d model temporality.
                        totalAvatarCount++;
                    }
                    else
                    {
                        totalAvatarCount++;
                        filterAvatarDataList.Add(avatarData);
                    }
                }

                Debug.Log(string.Format("{0}::SetupPreviewAvatar Supported avatar count: {1}, total avatar count: {2}", TAG, filterAvatarDataList.Count, totalAvatarCount));

                int currentId = (int)VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id;
                previewAvatarController.InitializeCustomAvatar(filterAvatarDataList, currentId);

                hasReachedUploadLimit = totalAvatarCount >= MaxAvatarCount;
            }
            else
            {
                int defaultIndex = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex;
                previewAvatarController.InitializeDefaultAvatar(defaultIndex);
            }

            view.SetCreateAvatarBtnEnable(!hasReachedUploadLimit);
        }

        /// <summary>
        /// Only the blockers are removed. The create button and mirror stay hidden from
        /// DownloadAvatarData, and the refresh button can start a new download.
        /// </summary>
        private void OnDownloadAvatarProfileFailed(string errorString)
        {
            Debug.LogError(TAG + "::OnDownloadAvatarProfileFailed Download avatar profile failed. Error: " + errorString);
            DisableBlocker();
        }

        /// <summary>
        /// In custom mode the id selects existing data by avatar id. In default mode it is an
        /// index: new data is built from the current data with that index, or registered by index
        /// when no current data exists.
        /// </summary>
        private void UpdateAvatar(int avatarId)
        {
            if (hasCustomAvatar)
            {
                VRMeetingAvatarCreatorManager.instance.SetAsCurrentAvatarData(avatarId);
            }
            else
            {
                VRAvatarData currentAvatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
                if (currentAvatarData == null)
                {
                    VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(avatarId);
                }
                else
                {
                    VRAvatarData newCurrentAvatarData = new VRAvatarData(currentAvatarData);
                    newCurrentAvatarData.ModelData.AvatarIndex = avatarId;
                    VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarData(newCurrentAvatarData);
                }
            }
        }

        /// <summary>
        /// Runs asynchronously. On success it raises the change event, with isDefaultAvatar taken
        /// from hasCustomAvatar at the moment the callback runs, and broadcasts the id to other
        /// players. Failure is only logged.
        /// </summary>
        private void SetActiveAvatar(int avatarId)
        {
            VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(delegate
            {
                Debug.Log(TAG + "::SetActiveAvatar success");

                EventBus.TriggerEvent(new ActivateAvatarChangedEvent(avatarId, !hasCustomAvatar));
                VRMeetingMultiplayerManager.instance.SendActivateAvatarChangedMessage(avatarId);
            }, delegate (string message)
            {
                Debug.LogError(TAG + "::SetActiveAvatar failed! ErrorMsg:" + message);
            });
        }

        /// <summary>
        /// Offline mode shows an error dialog and a teleport in progress is rejected. Otherwise the
        /// user is teleported to the entrance and EnterDressingRoom runs at once, without waiting
        /// for the teleport to finish.
        /// </summary>
        public void OnEntranceBtnClick()
        {
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode)
            {
                VRMeetingDialogManager.instance.OpenDialog(inDialogId: "InternetNotReachableDialog",
                    inPriority: VRMeetingDialogManager.DialogPriority.Error,
                    inType: VRMeetingDialogManager.DialogType.ViverseConfirm,
                    inTitle: "",
                    inTitleLanKey: "STRING_DownloadAssets_ConnectError",
                    inMessageLanKey: "STRING_MessageMenu_Btn_GotIt",
                    inLowerLeftButtonLanKey: "",
                    inLowerLeftCallback: null,
                    inLowerRightCallback: null,
                    isAnchoredRoomDialog: true,
                    isDisplayInViverse: false, null,
                    inIconType: VRMeetingDialogManager.DialogIconType.Error);
                return;
            }

            if (isTeleporting)
            {
                Debug.LogWarning(TAG + "::OnEntranceBtnClick Reject entering dressing room when teleporting");
                return;
            }

            Debug.Log(TAG + "::OnEntranceBtnClick");
            EventBus.TriggerEvent(new TelemetryEnterDressingRoomEvent());

            DoTeleport(enterSpawnTransform);

            EnterDressingRoom();
        }

        /// <summary>
        /// Exiting runs ExitDressingRoom without teleporting.
        /// </summary>
        public void OnExitBtnClick()
        {
            if (isTeleporting)
            {
                Debug.LogWarning(TAG + "::OnExitBtnClick Reject exiting dressing room when teleporting");
                return;
            }

            Debug.Log(TAG + "::OnExitBtnClick");

            ExitDressingRoom();
        }

        public void OnSettingBtnClick()
        {
            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened, method: LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
        }

        public void OnSignOutBtnClick()
        {
            SendTelemetryButtonEvent("Sign out");
            EventBus.TriggerEvent(new LeaveRequestFromDressingRoomEvent());
        }

        /// <summary>
        /// Only one creator web view can exist at a time, so repeated clicks do nothing while it is
        /// open. It blocks the avatar but not the UI, shows no loading indicator, and is closed
        /// through OnAvatarCreaterWebViewClose.
        /// </summary>
        public void OnCreateAvatarBtnClick()
        {
            if (avatarCreatorWebController == null)
            {
                SendTelemetryButtonEvent("Create avatar");

                GameObject avatarCreatorPrefabObj = Instantiate(avatarCreatorWebViewPrefab, avatarWebViewSpawnTransform, false);
                avatarCreatorWebController = avatarCreatorPrefabObj.GetComponent<AvatarCreatorWebController>();
                avatarCreatorWebController.CloseCompleteCallback = OnAvatarCreaterWebViewClose;

                EnableBlocker(blockUI: false, blockAvatar: true, isLoading: false);
                view.SetMirrorEnable(false);
            }
        }

        /// <summary>
        /// If saved and a self avatar exists, the avatar is destroyed and rebuilt with the new
        /// heights, and the heights are sent to other players. Otherwise the blocker set here is
        /// lifted and the mirror returns. The VO stops in both cases.
        /// </summary>
        public void OnCalibrationBtnClick()
        {
            EnableBlocker(blockUI: false, blockAvatar: true, isLoading: false);
            view.SetMirrorEnable(false);

            SendTelemetryButtonEvent("Calibrate");

            PlayVO("FTU_CalibtrteHeight", FadeInDelayTime);

            GenerateCalibrationMenu(delegate (bool isSaveData)
            {
                if (isSaveData && VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    SendTelemetryButtonEvent("Save standing calibration height");
                    float standHeight = VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight;
                    float sitHeight = VRMeetingDataManager.instance.UsersData.Me.SitPoseHmdHeight;
                    Debug.Log(string.Format("{0}::GenerateCalibrationMenu ReCalibration to height {1}", TAG, standHeight));

                    VRMeetingAvatarManager.instance.DestroySelfAvatar();
                    GenerateAvatar();
                    VRMeetingMultiplayerManager.instance.SendStandingHeightUpdateMessage(standHeight, sitHeight);
                }
                else
                {
                    DisableBlocker();
                    view.SetMirrorEnable(true);
                }

                StopVO();
            });
        }

        public void OnRefreshBtnClick()
        {
            DownloadAvatarData();
        }

        /// <summary>
        /// Three clicks within 3 seconds of the first click open the log upload menu.
        /// </summary>
        private int MaxClickCount = 3;
        private float firstClickTime = -1;
        private int clickCount = 0;

        /// <summary>
        /// Example: clicks at t=10, 11 and 12.5 reach a count of 3 at 2.5 s and open the menu. A
        /// click at t=14 is more than 3 s after t=10, so it starts a new window with a count of 1.
        /// The count is not reset after opening, so further clicks inside the window only
        /// reposition the menu.
        /// </summary>
        public void OnSendLogBtnClick()
        {
            Debug.LogError(TAG + "::OnSendLogBtnClick clickCount:" + clickCount + " firstClickTime:" + firstClickTime);

            if (firstClickTime < 0 || Time.time - firstClickTime > 3)
            {
                firstClickTime = Time.time;
                clickCount = 0;
            }
            clickCount++;

            if (clickCount < MaxClickCount)
            {
                return;
            }

            // The menu is instantiated once and reused. Each trigger rescales it to 0.55, moves it
            // 0.9 units in front of the player and turns it to face the HMD.
            if (uploadLogMenuController == null)
            {
                GameObject obj = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.uploadLogMenuPrefab);
                if (obj != null)
                {
                    uploadLogMenuController = obj.GetComponent<UploadLogMenuController>();
                }
            }
            
            if (uploadLogMenuController != null)
            {
                uploadLogMenuController.gameObject.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
                MenuUtil.MoveInFrontOfPlayer(uploadLogMenuController.gameObject.transform, 0.9f);
                MenuUtil.FaceHmd(uploadLogMenuController.transform, Vector3.up);
                uploadLogMenuController.SetTrackCameraRigWorldPosition(uploadLogMenuController.gameObject.transform.position);
            }
        }

        /// <summary>
        /// Steps in order: raise the enter event, subscribe to avatar events, show the calibration
        /// error state, start blocking the sync menu, set the flag, show the mirror if an avatar is
        /// already loaded, then show the UI roots. FTUE hides the setting UI and raises
        /// FinishFTUECalibrationEvent.
        /// </summary>
        private void EnterDressingRoom()
        {
            Debug.Log(TAG + "::EnterDressingRoom");

            EventBus.TriggerEvent(new EnterDressingRoomEvent());

            // Create Avatar
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<DestroyAvatarEvent>(OnAvatarDestroyEvent);
            EventBus.StartListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
            previewAvatarController.AddListener(OnSelectAvatar, OnAvatarDataExpired);

            bool isHeightValid = VRMeetingAvatarManager.VRMeetingRecalibrateHandler.IsHeightValid;
            view.SetCalibrationBtnErrorState(!isHeightValid);

            if (disableSyncMenuCoroutine != null)
            {
                StopCoroutine(disableSyncMenuCoroutine);
            }
            disableSyncMenuCoroutine = StartCoroutine(DisableSyncMenu());

            IsUserInDressingRoom = true;

            if (VRMeetingAvatarManager.instance.SelfAvatar != null && VRMeetingAvatarManager.instance.SelfAvatar.IsAvatarLoaded)
            {
                view.SetMirrorEnable(true);
            }

            if (isInFtue)
            {
                view.SetAvatarUIRootEnable(true);
                EventBus.TriggerEvent(new FinishFTUECalibrationEvent());
            }
            else
            {
                view.SetSettingUIRootEnable(true);
                view.SetAvatarUIRootEnable(true);
            }

            // Decides custom or default mode before the preview is built. Expired data is
            // downloaded again, and the list callback rebuilds everything. Otherwise the preview
            // setup waits for the self avatar.
            hasCustomAvatar = HasSelfCustomAvatarData;
            if (generatePreviewAvatarCoroutine != null)
            {
                StopCoroutine(generatePreviewAvatarCoroutine);
                generatePreviewAvatarCoroutine = null;
            }
            
            if (VRMeetingAvatarCreatorManager.instance.IsDataExpired)
            {
                DownloadAvatarData();
            }
            else
            {
                // NOTE: previewAvatarController.InitializeAvatar has lag issue.
                //       To resolve this issue, delay waitting for the preview avatar to spawn.
                generatePreviewAvatarCoroutine = StartCoroutine(DelayGeneratePreviewAvatar());
            }
        }

        /// <summary>
        /// Reverses EnterDressingRoom. It unsubscribes, removes the previews, destroys the
        /// calibration menu and web view, stops the VO, releases the sync menu, clears the flags
        /// and UI, and stops every pending coroutine. ExitDressingRoomEvent is raised last, after
        /// all local state has been cleared.
        /// </summary>
        private void ExitDressingRoom()
        {
            Debug.Log(TAG + "::ExitDressingRoom");
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<DestroyAvatarEvent>(OnAvatarDestroyEvent);
            EventBus.StopListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);

            // Destroy Avatar
            previewAvatarController.RemoveListener();
            previewAvatarController.RemoveAllAvatars();

            if (calibrationController != null)
            {
                Destroy(calibrationController.gameObject);
                calibrationController = null;
            }

            if (avatarCreatorWebController != null)
            {
                Destroy(avatarCreatorWebController.gameObject);
                avatarCreatorWebController = null;
            }

            StopVO();

            EnableSyncMenu();

            IsUserInDressingRoom = false;

            if (isInFtue)
            {
                isInFtue = false;
                view.SetAvatarUIRootEnable(false);
                view.SetExitDoorHighLightObjEnable(false);
            }
            else
            {
                view.SetSettingUIRootEnable(false);
                view.SetAvatarUIRootEnable(false);
            }

            view.SetMirrorEnable(false);
            DisableBlocker();

            if (generatePreviewAvatarCoroutine != null)
            {
                StopCoroutine(generatePreviewAvatarCoroutine);
                generatePreviewAvatarCoroutine = null;
            }

            if (disableSyncMenuCoroutine != null)
            {
                StopCoroutine(disableSyncMenuCoroutine);
                disableSyncMenuCoroutine = null;
            }

            if (showAvatarCoroutine != null)
            {
                StopCoroutine(showAvatarCoroutine);
                showAvatarCoroutine = null;
            }

            if (detectSpawnLocCoroutine != null)
            {
                StopCoroutine(detectSpawnLocCoroutine);
                detectSpawnLocCoroutine = null;
            }

            EventBus.TriggerEvent(new ExitDressingRoomEvent());
        }

        /// <summary>
        /// Instantiates the menu under its spawn transform and wraps the caller's callback. The
        /// menu is destroyed and the field cleared before the caller's continuation runs, so the
        /// continuation sees no open menu.
        /// </summary>
        private void GenerateCalibrationMenu(Action<bool> OnCalibrationEnd)
        {
            Debug.Log(TAG + "::GenerateCalibrationMenu");
            GameObject prefabObj = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.calibrationMenuPrefab, calibrationMenuSpawnTransform);
            calibrationController = prefabObj.GetComponent<CalibrationController>();
            calibrationController.OnCalibrationEndCallback = delegate (bool isSaveData)
            {
                Debug.Log(TAG + "::GenerateCalibrationMenu OnCalibrationEndCallback");
                if (calibrationController != null)
                {
                    Destroy(calibrationController.gameObject);
                    calibrationController = null;
                }

                OnCalibrationEnd(isSaveData);
            };
        }

        private void SetControllerModelLayer(string layerName)
        {
            if (VRMeetingControllerModelManager.instance != null)
            {
                ControllerModel rightControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(isRight: true);
                if (rightControllerModel != null)
                {
                    LayerUtils.SetLayerRecursively(rightControllerModel.modelRoot, layerName);
                }
                ControllerModel leftControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(isRight: false);
                if (leftControllerModel != null)
                {
                    LayerUtils.SetLayerRecursively(leftControllerModel.modelRoot, layerName);
                }
            }
        }

        /// <summary>
        /// Polls every 0.5 s for the self avatar and builds the preview even after 30 s with none.
        /// For example, if the avatar appears at 1.2 s, the loop ends at the check at about 1.5 s.
        /// </summary>
        private IEnumerator DelayGeneratePreviewAvatar()
        {
            float startTime = Time.time;
            Debug.Log(string.Format("{0}::DelayGeneratePreviewAvatar startTime:{1}", TAG, startTime));

            while (VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                yield return new WaitForSeconds(0.5f);

                if (Time.time - startTime >= 30f)
                {
                    // Timeout
                    break;
                }
            }

            Debug.Log(TAG + "::DelayGeneratePreviewAvatar ready to setup preview avatar");

            SetupPreviewAvatar();
            generatePreviewAvatarCoroutine = null;
        }

        /// <summary>
        /// Starts the fade before the teleport event is raised. ExpandSpawnLocationArea returns the
        /// final position through newPos, and the facing comes from the target's forward vector.
        /// </summary>
        private void DoTeleport(Transform targetTransform)
        {
            StartScreenFading();

            Vector3 pos = targetTransform.position;
            Vector3 newPos = pos;
            Vector3 toward = targetTransform.forward;
            VRMeetingAvatarSpawnLocationManager.instance.ExpandSpawnLocationArea(pos, out newPos);

            EventBus.TriggerEvent(new StartTeleportingEvent(newPos, toward));
        }

        /// <summary>
        /// A new fader is added only when no removal is pending. If one is pending, its timer is
        /// restarted and the existing fader is kept. For example, two teleports 0.3 s apart use one
        /// fader, which is removed 0.5 s after the second.
        /// </summary>
        private void StartScreenFading()
        {
            Debug.Log(TAG + "::StartScreenFading");
            if (removeScreenFaderCoroutine != null)
            {
                StopCoroutine(removeScreenFaderCoroutine);
            }
            else
            {
                VRMeetingScreenFaderManager.instance.AddScreenFader(this, FadeOutDuration, FadeInDuration);
            }
            removeScreenFaderCoroutine = StartCoroutine(RemoveScreenFaderCoroutine(FadeInDelayTime));
        }

        /// <summary>
        /// After the delay, hands the fader back to the manager to fade from the texture to the
        /// screen, then clears the handle so the next StartScreenFading adds a new fader.
        /// </summary>
        private IEnumerator RemoveScreenFaderCoroutine(float delayTime)
        {
            Debug.Log(string.Format("{0}::RemoveScreenFaderCoroutine delayTime:{1}", TAG, delayTime));

            yield return new WaitForSeconds(delayTime);
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);

            removeScreenFaderCoroutine = null;
        }

        /// <summary>
        /// blockUI and isLoading control the room UI blocker, and blockAvatar controls the separate
        /// blocker over the avatar.
        /// </summary>
        private void EnableBlocker(bool blockUI, bool blockAvatar, bool isLoading)
        {
            view.SetBlockerEnable(blockUI, isLoading);
            view.SetAvatarBlockerEnable(blockAvatar);
        }

        private void DisableBlocker()
        {
            view.SetBlockerEnable(false, false);
            view.SetAvatarBlockerEnable(false);
        }

        /// <summary>
        /// Polls every frame until the sync menu device is ready. It then registers
        /// disableSyncMenuCommand on the app menu button for either hand, sets the static disable
        /// flag, closes the sync menu and runs CloseTool.
        /// </summary>
        private IEnumerator DisableSyncMenu()
        {
            Debug.Log(TAG + "::DisableSyncMenu start");

            while (!PDSSyncMenuPocDevice.IsReady)
            {
                yield return null;
            }
            VRMeetingControllerHotKeyManager.instance.RegisterAppMenuButtonCommand(disableSyncMenuCommand, Command.TriggerHand.Either);

            PDSSyncMenuPocDevice.disableSyncMenu = true;
            Debug.Log(TAG + "::DisableSyncMenu end");

            EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
            CloseTool();
            disableSyncMenuCoroutine = null;
        }

        /// <summary>
        /// Undoes DisableSyncMenu only when the right hand's app menu command is this instance's
        /// command. If another command has replaced it, the method returns and leaves the disable
        /// flag set.
        /// </summary>
        private void EnableSyncMenu()
        {
            Debug.Log(TAG + "::EnableSyncMenu start");
            Command command = VRMeetingControllerHotKeyManager.instance.GetAppMenuButtonCommand(Hand.RIGHT);
            if (command == null || command != disableSyncMenuCommand)
            {
                return;
            }
            VRMeetingControllerHotKeyManager.instance.UnregisterAppMenuButtonCommand(disableSyncMenuCommand, Command.TriggerHand.Either);

            PDSSyncMenuPocDevice.disableSyncMenu = false;
            Debug.Log(TAG + "::EnableSyncMenu end");
        }

        /// <summary>
        /// For each hand, calls SelectOnTool with a default InputInfo on the selected tool
        /// controller, but only when that controller exists and is not prohibited.
        /// </summary>
        private void CloseTool()
        {
            if (PDSIToolButtonMenuController.leftSelectedToolMenuController != null && !PDSIToolButtonMenuController.leftSelectedToolMenuController.IsProhibited)
            {
                PDSIToolButtonMenuController.leftSelectedToolMenuController.SelectOnTool(Hand.LEFT, default(InputInfo));
            }

            if (PDSIToolButtonMenuController.rightSelectedToolMenuController != null && !PDSIToolButtonMenuController.rightSelectedToolMenuController.IsProhibited)
            {
                PDSIToolButtonMenuController.rightSelectedToolMenuController.SelectOnTool(Hand.RIGHT, default(InputInfo));
            }
        }

        /// <summary>
        /// Only one VO can play at a time, and calls made while one exists are ignored. The VO
        /// object is a child of this transform, so it is destroyed along with the controller.
        /// </summary>
        private void PlayVO(string voiceName, float delayTime)
        {
            if (voiceOverController != null)
            {
                return;
            }

            Debug.Log(string.Format("{0}::PlayVO voiceName: {1}, delayTime: {2}", TAG, voiceName, delayTime));

            GameObject voObj = new GameObject("VO");
            voObj.transform.parent = transform;
            voiceOverController = voObj.AddComponent<VoiceOverController>();

            voiceOverController.PlayVoice(voiceName, delayTime);
        }

        /// <summary>
        /// Does nothing when no VO exists, so exit and finish paths call it unconditionally.
        /// Clearing the field lets the next PlayVO create a new VO.
        /// </summary>
        private void StopVO()
        {
            if (voiceOverController != null)
            {
                Debug.Log(TAG + "::StopVO: voiceOverController");
                voiceOverController.StopVoice();
                Destroy(voiceOverController.gameObject);
                voiceOverController = null;
            }
        }

        /// <summary>
        /// Every dressing-room button telemetry event goes through here with a label string.
        /// </summary>
        private void SendTelemetryButtonEvent(string value)
        {
            EventBus.TriggerEvent(new TelemetryClickDressingRoomButtonEvent(value));
        }
    }
}
