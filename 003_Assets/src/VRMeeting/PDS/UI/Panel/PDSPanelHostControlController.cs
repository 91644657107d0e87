/*
 * Drives the host-control panel. It reads the local user's role and room type to decide what the
 * panel may change, builds one row per online user, and mirrors room-wide and per-user lock states
 * in hostControlView. Clicks on room or per-user lock buttons flip private flags, update the view
 * and raise HostControlUiTrigger events on the EventBus. Replies arrive as other events that
 * overwrite those flags and rows. A list of pending commands keeps a loading blocker up until
 * every outstanding request has been answered, and several listeners close the panel by routing
 * through OnCloseBtnPressUp.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu.MeetingMinutes;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.HostControl;
using VRMeeting.Users;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.SystemNotification;
using VRMeeting.Database;
using VRMeeting.Events;
using VRMeeting.Events.UserName;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelHostControlController : PDSPanelBaseController
    {
        /// <summary>
        /// View that owns the user rows, lock buttons, blocker and name and capacity texts; every
        /// state change in this controller ends up here.
        /// </summary>
        [SerializeField] private PDSPanelHostControlView hostControlView;
        /// <summary>
        /// Child controllers that get role flags in InitialHostControlPanel and are enabled or
        /// disabled together with the panel in SetHostControlPanelEnable.
        /// </summary>
        [SerializeField] private PDSPanelRoomSettingController roomSettingController;
        [SerializeField] private MeetingMinutesMenuController meetingMinutesMenuController;
        [SerializeField] private PDSPanelHostCodeDialogController hostCodeDialogController;
        [SerializeField] private PDSPanelRemoveParticipantDialogController removeParticipantDialogController;

        private static readonly string TAG = "PDSPanelHostControlController";

        /// <summary>
        /// Mirror of the "lock everything" button. Outside OnLockRoomAllButtonClick it is always
        /// recomputed as the AND of the nine flags below, through IsAllRoomFunctionLock.
        /// </summary>
        private bool isLockAll = false;
        private bool isLockSnapshot = false;
        private bool isLockTeamNote = false;
        private bool isLockLaser = false;
        private bool isLock3dDrawing = false;
        private bool isLockEmoji = false;
        private bool isMuteAll = false;
        /// <summary>
        /// The teleport and to-seat flags are coupled by the click handlers. Clearing
        /// isLockTeleportAll also clears isLockToSeatAll, and setting isLockToSeatAll also sets
        /// isLockTeleportAll. A status event from the room assigns both directly, without that
        /// coupling.
        /// </summary>
        private bool isLockTeleportAll = false;
        private bool isLockShareAll = false;
        private bool isLockToSeatAll = false;
        /// <summary>
        /// True between OnEnable and OnDisable; the close handlers check it so they only close a
        /// panel that is actually shown.
        /// </summary>
        private bool isOpened = false;
        private bool meIsHost = false;
        private bool isPersonalOffice = false;
        /// <summary>
        /// True when the local user is the enterprise host or is inside a personal office they
        /// created; it gates the lock buttons in SetHostControlPanelEnable.
        /// </summary>
        private bool hasControlRight = false;
        /// <summary>
        /// Stays 0 unless the user has control right, in which case it holds the room's
        /// maxNumberCanJoin for the capacity text.
        /// </summary>
        private int roomCapacityNum = 0;
        private bool isSettingLock = false;//設定鎖會議室的網路請求中,等待lock掉按鈕來避免重複送出後端

        /// <summary>
        /// Sent as the user id in room-wide lock events, meaning the lock applies to every user
        /// rather than to one.
        /// </summary>
        private const string LockAll = "all";

        /// <summary>
        /// Commands still waiting for a server reply. Each command is stored at most once, and the
        /// blocker may only be hidden when the list is empty.
        /// </summary>
        private List<HostControlCommand> waitRequestList = new List<HostControlCommand>();

        /// <summary>
        /// Every listener added here has a matching StopListeningEvent in OnDisable. Any new
        /// subscription needs a removal there too, or a disabled panel would keep receiving events.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[" + TAG + "::OnEnable]");

            EventBus.StartListeningEvent<HostControlRequestUiShowLoadingEvent>(OnHostControlRequestUiShowLoadingEvent);
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
            EventBus.StartListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateIndUserUiEvent);
            EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(OnTeleportEnterSeat);
            EventBus.StartListeningEvent<RequestTeleportExitSeatEvent>(OnTeleportExitSeat);
            EventBus.StartListeningEvent<HostControlRequestCloseHostControlMenuEvent>(OnHostControlRequestCloseHostControlMenuEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUserIsHostChangeEvent>(OnVRMeetingMultiplayerUserIsHostChangeEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StartListeningEvent<PDSHostControlOpenPopupDialogEvent>(OnHostControlOpenPopupDialogEvent);
            EventBus.StartListeningEvent<PDSHostControlClosePopupDialogEvent>(OnHostControlClosePopupDialogEvent);
            EventBus.StartListeningEvent<PDSHostControlCheckHostCodeResultEvent>(OnCheckHostCodeResultEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StartListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);

            // The lifecycle manager may not exist yet, so registration is skipped when its
            // instance is null; resume handling then does not happen for this enable.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HostControlMenuController,
                                                                                        OnApplicationPauseCallback);
            }

            isOpened = true;

            // Every enable emits an open telemetry event, paired with the close event in
            // OnDisable.
            EventBus.TriggerEvent(new HostControlTelemetryOpenUiEvent());
        }

        private void OnDisable()
        {
            Debug.Log("[" + TAG + "::OnDisable]");

            EventBus.StopListeningEvent<HostControlRequestUiShowLoadingEvent>(OnHostControlRequestUiShowLoadingEvent);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
            EventBus.StopListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateIndUserUiEvent);
            EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnTeleportEnterSeat);
            EventBus.StopListeningEvent<RequestTeleportExitSeatEvent>(OnTeleportExitSeat);
            EventBus.StopListeningEvent<HostControlRequestCloseHostControlMenuEvent>(OnHostControlRequestCloseHostControlMenuEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUserIsHostChangeEvent>(OnVRMeetingMultiplayerUserIsHostChangeEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnBeUnAssignedCoHostEvent);
            EventBus.StopListeningEvent<PDSHostControlOpenPopupDialogEvent>(OnHostControlOpenPopupDialogEvent);
            EventBus.StopListeningEvent<PDSHostControlClosePopupDialogEvent>(OnHostControlClosePopupDialogEvent);
            EventBus.StopListeningEvent<PDSHostControlCheckHostCodeResultEvent>(OnCheckHostCodeResultEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserName);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnOtherUserUpdateUserName);

            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HostControlMenuController,
                                                                                            OnApplicationPauseCallback);
            }

            isOpened = false;

            EventBus.TriggerEvent(new HostControlTelemetryCloseUiEvent());
        }

        /// <summary>
        /// Start runs once per component, after the first OnEnable, so the panel is built only
        /// once. After that, re-enabling only re-subscribes listeners.
        /// </summary>
        private void Start()
        {
            InitialHostControlPanel();
            // The blocker goes up right after the status requests are raised, and
            // OnHostControlUpdateUiRoomScaleBtnStatusEvent lowers it once the room status arrives.
            ShowLoadingBlock(true);
        }

        /// <summary>
        /// Works out the local user's rights, configures the view and child controllers from them,
        /// creates rows for users already online, and then asks other components for room status
        /// and newly joined user data through events.
        /// </summary>
        private void InitialHostControlPanel()
        {
            User me = VRMeetingDataManager.instance.UsersData.Me;
            meIsHost = HostControlHelper.IsEnterpriseHost(me);
            bool isEnterpriseUser = HostControlHelper.IsEnterpriseUser(me);
            isPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;
            string roomCreatorId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
            // A personal office counts as "my home" only when the signed-in account is the room's
            // creator, so a guest in someone else's office gets no control right.
            bool isInMyHome = isPersonalOffice && SocialManager.instance.IsSignInAccount(roomCreatorId);
            Debug.Log($"[{TAG}::InitialHostControlPanel] meIsHost: {meIsHost} " +
                        $"isPersonalOffice: {isPersonalOffice} " +
                        $"isInMyHome: {isInMyHome}");

            hasControlRight = meIsHost || isInMyHome;
            hostControlView.Initialize(me, hasControlRight, isPersonalOffice, OnLockBtnClick);

            // The host-code button shows only for an enterprise user who is not the host and is
            // not in a personal office. The kick-all button shows for whoever has control right.
            hostControlView.SetHostCodeBtnActive(!meIsHost && isEnterpriseUser && !isPersonalOffice); // 一般企業會議室成員才有
            hostControlView.SetKickAllBtnActive(meIsHost || isInMyHome);    //room host & 個人會議室

            hostControlView.UpdateSelfNameText();

            // Capacity text is only filled in for users with control right; for others
            // roomCapacityNum stays 0.
            if (meIsHost || isInMyHome)
            {
                roomCapacityNum = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                Debug.Log($"[{TAG}::InitialHostControlPanel] maxNumberCanJoin: {roomCapacityNum}");
                hostControlView.UpdateRoomCapacityInfo(roomCapacityNum);
            }

            // Rows are built from the online-user list first; the status requests below are raised
            // afterwards.
            UpdateAllUserItem();

            EventBus.TriggerEvent(new HostControlUiRequestStatusDataEvent());
            EventBus.TriggerEvent(new HostControlUiRequestNewJoinRoomUserDataEvent());

            // The four per-user-capable room buttons take their initial state from the flags,
            // which are all false until the room status reply overwrites them.
            UpdatePartialLockBtnStatus();
            roomSettingController.Initialize(meIsHost || isInMyHome, isPersonalOffice);
            // Meeting minutes are offered only to the enterprise host outside a personal office, a
            // narrower condition than the room settings controller gets on the line above.
            meetingMinutesMenuController.Initialize(meIsHost && !isPersonalOffice);
            hostCodeDialogController.Initialize();
            removeParticipantDialogController.Initialize();
        }

        /// <summary>
        /// Asks, through an event, for per-user lock data; the answer comes back through
        /// OnHostControlUpdateIndUserUiEvent.
        /// </summary>
        private void RetrieveIndUserDataFromDevice()
        {
            Debug.Log("[" + TAG + "::RetrieveIndUserDataFromDevice]");
            EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
        }

        /// <summary>
        /// True only when all nine room-level flags are set; isLockAll is excluded. Example: eight
        /// flags true and isLockEmoji false gives false, so the lock-all button shows unlocked.
        /// </summary>
        private bool IsAllRoomFunctionLock()
        {
            return isLockSnapshot && isLockTeamNote && isLockLaser && isLock3dDrawing && isLockEmoji &&
                    isMuteAll && isLockTeleportAll && isLockToSeatAll && isLockShareAll;
        }

        /// <summary>
        /// Adds a row for each online user that has no row yet, skips and logs null entries, and
        /// then asks the view to refresh all rows. Calling it repeatedly creates no duplicates
        /// because of the HasUser check.
        /// </summary>
        private void UpdateAllUserItem()
        {
            // This local value is meIsHost and not a personal office, computed here from the
            // fields. It is handed to each newly created row and is independent of the isInMyHome
            // local in InitialHostControlPanel.
            bool isInMyHome = meIsHost && !isPersonalOffice;
            int onlineUserNum = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length;
            Debug.Log($"[{TAG}::UpdateAllUserItem] Number of Online users : {onlineUserNum}");
            for (int i = 0; i < onlineUserNum; i++)
            {
                User user = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i];
                if (null != user)
                {
                    string userId = user.Profile.Id;
                    Debug.Log($"[" + TAG + "::UpdateAllUserItem] Try to create user id : " + userId);
                    if (!hostControlView.HasUser(userId))
                    {
                        hostControlView.CreateUserItem(user, OnUserLockBtnClick, isInMyHome);
                    }
                    else
                    {
                        Debug.Log($"[" + TAG + "::UpdateAllUserItem] user id : " + userId + " already existed in UI, no need to create it again");
                    }
                }
                else
                {
                    Debug.LogError($"[{TAG}::UpdateAllUserItem] the user data is null, i : {i}");
                }
            }

            hostControlView.UpdateAllUserItem();
        }

        /// <summary>
        /// Reapplies only the room-wide mic, teleport, share and to-seat flags to their buttons.
        /// These four can also be set per user, so the view is resynced after any per-user change
        /// or row change.
        /// </summary>
        private void UpdatePartialLockBtnStatus()
        {
            hostControlView.UpdateLockBtnStatus(HostControlCommand.LockUseMic, isMuteAll);
            hostControlView.UpdateLockBtnStatus(HostControlCommand.LockTeleport, isLockTeleportAll);
            hostControlView.UpdateLockBtnStatus(HostControlCommand.LockShare, isLockShareAll);
            hostControlView.UpdateLockBtnStatus(HostControlCommand.LockToSeat, isLockToSeatAll);
        }

        /// <summary>
        /// A single switch for the whole panel. The lock buttons also need hasControlRight, so a
        /// user without rights never gets them enabled even when isEnable is true.
        /// </summary>
        private void SetHostControlPanelEnable(bool isEnable)
        {
            roomSettingController.SetBtnEnable(isEnable);
            meetingMinutesMenuController.SetBtnEnable(isEnable);
            hostControlView.SetScrollEnable(isEnable);
            hostControlView.SetLockButtonEnable(isEnable && hasControlRight);
            hostControlView.SetHostCodeBtnEnable(isEnable);
        }

        //userId == LockAll means all user
        private void OnUserLockBtnClick(string userId, HostControlCommand command, bool setLock)
        {
            Debug.Log($"[{TAG}::OnUserLockBtnClick][Enter] " +
                        $"id: {userId} " +
                        $"command: {command} " +
                        $"setLock: {setLock}");

            switch(command)
            {
                // A false teleport value for one user also forces that user's to-seat value to
                // false in the view; the LockToSeat case does the mirror image with true.
                case HostControlCommand.LockTeleport:
                {
                    if (false == setLock) //禁止傳送, 強制站起來
                    {
                        hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockToSeat, setLock);
                    }
                }
                break;
                case HostControlCommand.LockToSeat:
                {
                    if (true == setLock) //允許坐下, 禁止傳送也要一併允許
                    {
                        hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockTeleport, setLock);
                    }
                }
                break;
            }
            UpdatePartialLockBtnStatus();

            // Example: a LockToSeat click with setLock true for user "u1" first forces u1's
            // LockTeleport to true in the view. It then sends LockTeleport(u1, true) and after
            // that LockToSeat(u1, true), so teleport is always sent before to-seat.
            switch (command)
            {
                // AssignCoHost has no view coupling in the first switch; it only raises the assign
                // or unassign event and drops the row.
                case HostControlCommand.AssignCoHost:
                {
                    AssignCoHost(userId, setLock);
                }
                break;
                case HostControlCommand.LockUseMic:
                {
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, userId, setLock));
                }
                break;
                case HostControlCommand.LockTeleport:
                {
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, userId, setLock));
                    if (false == setLock) //禁止傳送, 強制站起來
                    {
                        // The to-seat event follows the teleport event with a hard-coded false,
                        // matching the view change made in the first switch.
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, userId, false));
                    }
                }
                break;
                case HostControlCommand.LockShare:
                {
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, userId, setLock));
                }
                break;
                case HostControlCommand.LockToSeat:
                {
                    if( true == setLock ) //允許坐下, 禁止傳送也要一併允許
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, userId, true));
                    }
                    EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, userId, setLock));
                }
                break;
            }

            Debug.Log($"[{TAG}::OnUserLockBtnClick][Leave]");
        }

        /// <summary>
        /// Raises the assign or unassign request for one user and then removes that user's row. The
        /// row comes back later through UpdateAllUserItem, for example when
        /// OnVRMeetingMultiplayerUserIsHostChangeEvent runs.
        /// </summary>
        private void AssignCoHost(string userId, bool setHost)
        {
            if (setHost)
            {
                EventBus.TriggerEvent(new HostControlUiTriggerAssignCoHostSingleUserEvent(userId));
            }
            else
            {
                EventBus.TriggerEvent(new HostControlUiTriggerUnAssignCoHostSingleUserEvent(userId));
            }
            hostControlView.RemoveUserItem(userId);
        }

        /// <summary>
        /// Each room button first flips its own flag and then calls its handler, which reads the
        /// new value. Example: a LockLaser click with isLockLaser false sets it to true, then
        /// OnLockRoomLaserButtonClick recomputes isLockAll, updates the view, sends the lock event
        /// and records telemetry. Commands outside these ten cases are ignored.
        /// </summary>
        private void OnLockBtnClick(HostControlCommand command)
        {
            switch (command)
            {
                case HostControlCommand.LockAll:
                    {
                        isLockAll = !isLockAll;
                        OnLockRoomAllButtonClick();
                    }
                    break;
                case HostControlCommand.LockLaser:
                    {
                        isLockLaser = !isLockLaser;
                        OnLockRoomLaserButtonClick();
                    }
                    break;
                case HostControlCommand.LockTeamNote:
                    {
                        isLockTeamNote = !isLockTeamNote;
                        OnLockRoomTeamNoteButtonClick();
                    }
                    break;
                case HostControlCommand.LockDrawing:
                    {
                        isLock3dDrawing = !isLock3dDrawing;
                        OnLockRoom3dDrawingButtonClick();
                    }
                    break;
                case HostControlCommand.LockCamera:
                    {
                        isLockSnapshot = !isLockSnapshot;
                        OnLockRoomSnapshotButtonClick();
                    }
                    break;
                case HostControlCommand.LockEmoji:
                    {
                        isLockEmoji = !isLockEmoji;
                        OnLockRoomEmojiButtonClick();
                    }
                    break;
                case HostControlCommand.LockUseMic:
                    {
                        isMuteAll = !isMuteAll;
                        OnMuteAllUsersButtonClick();
                    }
                    break;
                case HostControlCommand.LockTeleport:
                    {
                        isLockTeleportAll = !isLockTeleportAll;
                        OnLockAllUsersTeleportButtonClick();
                    }
                    break;
                case HostControlCommand.LockShare:
                    {
                        isLockShareAll = !isLockShareAll;
                        OnLockAllUsersShareButtonClick();
                    }
                    break;
                case HostControlCommand.LockToSeat:
                    {
                        isLockToSeatAll = !isLockToSeatAll;
                        OnLockAllUsersToSeatButtonClick();
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies isLockAll into all nine flags, redraws every room button and sends one LockAll
        /// event for all users, not nine separate ones. Example: toggling from false to true sets
        /// all nine flags true and sends LockAll("all", true) plus "Lock all" telemetry.
        /// </summary>
        private void OnLockRoomAllButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomAllButtonClick] " +
                        $"isLockAll : {isLockAll}");

            isLock3dDrawing = isLockAll;
            isLockLaser = isLockAll;
            isLockTeamNote = isLockAll;
            isLockSnapshot = isLockAll;
            isLockEmoji = isLockAll;
            isMuteAll = isLockAll;
            isLockTeleportAll = isLockAll;
            isLockToSeatAll = isLockAll;
            isLockShareAll = isLockAll;
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, isLock3dDrawing);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, isLockLaser);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, isLockTeamNote);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, isLockSnapshot);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, isLockEmoji);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, isMuteAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLockTeleportAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLockToSeatAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockShare, isLockShareAll);

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockAll, LockAll, isLockAll));

            if (isLockAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockAll);
            }

            Debug.Log($"[{TAG}::OnLockRoomAllButtonClick][Leave]");
        }
        /// <summary>
        /// The single-flag room handlers below share one pattern: recompute isLockAll from the nine
        /// flags, redraw lock-all and their own button, and send one room-wide event. Telemetry is
        /// sent only when a lock is switched on, never when it is released.
        /// </summary>
        private void OnLockRoomLaserButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomLaserButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, isLockLaser);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockLaser, LockAll, isLockLaser));

            if (isLockLaser)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockLaser);
            }

            Debug.Log($"[{TAG}::OnLockRoomLaserButtonClick][Leave]");
        }

        private void OnLockRoomTeamNoteButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomTeamNoteButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, isLockTeamNote);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeamNote, LockAll, isLockTeamNote));

            if (isLockTeamNote)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockTeamNote);
            }

            Debug.Log($"[{TAG}::OnLockRoomTeamNoteButtonClick][Leave]");
        }

        private void OnLockRoom3dDrawingButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoom3dDrawingButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, isLock3dDrawing);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockDrawing, LockAll, isLock3dDrawing));

            if (isLock3dDrawing)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockDrawing);
            }

            Debug.Log($"[{TAG}::OnLockRoom3dDrawingButtonClick][Leave]");
        }

        private void OnLockRoomSnapshotButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomSnapshotButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, isLockSnapshot);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockCamera, LockAll, isLockSnapshot));

            if (isLockSnapshot)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockCamera);
            }

            Debug.Log($"[{TAG}::OnLockRoomSnapshotButtonClick][Leave]");
        }

        private void OnLockRoomEmojiButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockRoomEmojiButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, isLockEmoji);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockEmoji, LockAll, isLockEmoji));

            if (isLockEmoji)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockEmoji);
            }

            Debug.Log($"[{TAG}::OnLockRoomEmojiButtonClick][Leave]");
        }

        private void OnMuteAllUsersButtonClick()
        {
            Debug.Log($"[{TAG}::OnMuteAllUsersButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, isMuteAll);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, LockAll, isMuteAll));

            if (isMuteAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockUseMic);
            }

            Debug.Log($"[{TAG}::OnMuteAllUsersButtonClick][Leave]");
        }

        /// <summary>
        /// Releasing teleport also releases to-seat in both the flag and the view before isLockAll
        /// is recomputed, so lock-all reflects both changes. The teleport event is sent first, and
        /// the follow-up to-seat event only in the release case.
        /// </summary>
        private void OnLockAllUsersTeleportButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersTeleportButtonClick][Enter]");

            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLockTeleportAll);
            if (!isLockTeleportAll)
            {
                isLockToSeatAll = false;
                hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLockToSeatAll);
            }
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, LockAll, isLockTeleportAll));

            if( !isLockTeleportAll ) //禁止傳送時, 全部禁止坐下
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, LockAll, isLockToSeatAll));
            }

            if (isLockTeleportAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockTeleport);
            }

            Debug.Log($"[{TAG}::OnLockAllUsersTeleportButtonClick][Leave]");
        }

        private void OnLockAllUsersShareButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersShareButtonClick][Enter]");
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockShare, isLockShareAll);
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, LockAll, isLockShareAll));

            if (isLockShareAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockShare);
            }

            Debug.Log($"[{TAG}::OnLockAllUsersShareButtonClick][Leave]");
        }

        /// <summary>
        /// Switching to-seat on also switches teleport on before isLockAll is recomputed, and the
        /// teleport event goes out before the to-seat event. Switching to-seat off leaves teleport
        /// as it was.
        /// </summary>
        private void OnLockAllUsersToSeatButtonClick()
        {
            Debug.Log($"[{TAG}::OnLockAllUsersToSeatButtonClick][Enter]");
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLockToSeatAll);
            //其他的忽略

            if (isLockToSeatAll)
            {
                isLockTeleportAll = true;
                hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLockTeleportAll);
            }
            isLockAll = IsAllRoomFunctionLock();
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);

            if (isLockToSeatAll) //允許坐下, 禁止傳送也要一併允許
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, LockAll, isLockTeleportAll));
            }

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, LockAll, isLockToSeatAll));

            if (isLockToSeatAll)
            {
                SendHostControlLockTelemetryEvent(HostControlCommand.LockToSeat);
            }

            Debug.Log($"[{TAG}::OnLockAllUsersToSeatButtonClick][Leave]");
        }

        /// <summary>
        /// All close paths in this class end here. It raises the host-control open event with the
        /// right hand and this gameObject, and then the panel close event, in that order.
        /// </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[" + TAG + "::OnCloseBtnPressUp]");

            EventBus.TriggerEvent<PDSOpenHostControlPanelEvent>(new PDSOpenHostControlPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent<PDSClosePanelEvent>(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.HostControlPanel));
        }

        public void OnRemoveAllParticipantsBtnClick()
        {
        }

        /// <summary>
        /// Showing always succeeds. Hiding is refused, and the pending commands are logged, while
        /// waitRequestList still holds any command, so an early reply cannot unblock the panel
        /// while other requests are outstanding. The panel controls are enabled exactly when the
        /// blocker is hidden.
        /// </summary>
        private void ShowLoadingBlock(bool isShow)
        {
            if(waitRequestList.Count > 0 && false == isShow )
            {
                string commands = string.Empty;
                foreach (HostControlCommand command in waitRequestList)
                {
                    // Builds a comma-separated list for the log, for example
                    // "LockUseMic,LockShare,".
                    commands = commands + command.ToString() + ",";
                }
                Debug.LogError("[" + TAG + "::ShowLoadingBlock] Waiting for response from server: " + commands);
                return;
            }

            hostControlView.SetBlockerActive(isShow, true);
            SetHostControlPanelEnable(!isShow);
        }

        /// <summary>
        /// Tracks requests one command at a time. Example: show LockUseMic, show LockShare, hide
        /// LockUseMic leaves [LockShare], so the blocker stays; hide LockShare empties the list and
        /// calls ShowLoadingBlock(false). A command shown twice is stored once, so one hide clears
        /// it.
        /// </summary>
        private void OnHostControlRequestUiShowLoadingEvent(HostControlRequestUiShowLoadingEvent inEvent)
        {
            // A command of None is neither tracked nor allowed to move the blocker.
            if( HostControlCommand.None == inEvent.command  )
            {
                return;
            }

            if (inEvent.show)
            {
                if(false == waitRequestList.Contains(inEvent.command))
                {
                    waitRequestList.Add(inEvent.command);
                }
                ShowLoadingBlock(true);
            }
            else
            {
                if(waitRequestList.Contains(inEvent.command))
                {
                    waitRequestList.Remove(inEvent.command);
                }

                if( waitRequestList.Count <= 0 )
                {
                    ShowLoadingBlock(false);
                }
            }
        }

        /// <summary>
        /// Only remote avatars matter here; the local user's own avatar creation is skipped.
        /// </summary>
        private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
        {
            if( inEvent.isLocal )
            {
                return;
            }

            string userId = inEvent.avatarController.UserId;
            Debug.Log("[" + TAG + "::OnCreateAvatarEvent][Enter] User joined room, id : " + userId);
            // Adds the row for the newcomer, asks for per-user data, forces any active room-wide
            // locks onto the new row, and then resyncs the partial room buttons.
            UpdateAllUserItem();

            RetrieveIndUserDataFromDevice();

            UpdateIndividUserStatus(userId);

            UpdatePartialLockBtnStatus();

            Debug.Log($"[{TAG}::OnCreateAvatarEvent][Leave]");
        }

        /// <summary>
        /// Runs the same row refresh as a join, without the per-user status step.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnOtherPlayerLeftRoom][Enter] User lefted room, id : " + inEvent.user.Profile.Id);

            UpdateAllUserItem();

            UpdatePartialLockBtnStatus();

            Debug.Log("[" + TAG + "::OnOtherPlayerLeftRoom][Leave]");
        }

        /// <summary>
        /// Overwrites all nine flags from the room status, recomputes isLockAll, redraws every room
        /// button and then asks for per-user data. The final hide only takes effect if no other
        /// command is still pending in waitRequestList.
        /// </summary>
        private void OnHostControlUpdateUiRoomScaleBtnStatusEvent(HostControlUpdateUiRoomScaleBtnStatusEvent inEvent)
        {
            Debug.Log($"[" + TAG + "::OnHostControlUpdateUiRoomScaleBtnStatusEvent] inEvent.statusData : " + inEvent.statusData);
            isLock3dDrawing = inEvent.statusData.IsRoom3dDrawingLock;
            isLockLaser = inEvent.statusData.IsRoomLaserPenLock;
            isLockTeamNote = inEvent.statusData.IsRoomTeamNoteLock;
            isLockSnapshot = inEvent.statusData.IsRoomSnapshotLock;
            isLockEmoji = inEvent.statusData.IsRoomEmojiLock;
            isMuteAll = inEvent.statusData.IsRoomMute;
            isLockTeleportAll = inEvent.statusData.IsRoomTeleportLock;
            isLockShareAll = inEvent.statusData.IsRoomShareLock;
            isLockToSeatAll = inEvent.statusData.IsRoomForceSeat;
            isLockAll = IsAllRoomFunctionLock();

            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockDrawing, isLock3dDrawing);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockLaser, isLockLaser);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeamNote, isLockTeamNote);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockCamera, isLockSnapshot);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockEmoji, isLockEmoji);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockUseMic, isMuteAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockTeleport, isLockTeleportAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockShare, isLockShareAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockToSeat, isLockToSeatAll);
            hostControlView.UpdateRoomLockBtnStatus(HostControlCommand.LockAll, isLockAll);

            RetrieveIndUserDataFromDevice();

            ShowLoadingBlock(false);
        }

        private void OnHostControlUpdateIndUserUiEvent(HostControlUpdateUiIndUserEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlUpdateIndUserUiEvent]");

            hostControlView.UpdateIndividualUsersView(inEvent.individualUsersData);
        }

        /// <summary>
        /// Entering or leaving a seat closes the panel if it is open, and otherwise only logs an
        /// error.
        /// </summary>
        private void OnTeleportEnterSeat(RequestTeleportEnterSeatEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTeleportEnterSeat][Enter]");
            if (isOpened)
            {
                OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnTeleportEnterSeat] The UI is not opened, but called close");
            }

            Debug.Log($"[{TAG}::OnTeleportEnterSeat][Leave]");
        }
        private void OnTeleportExitSeat(RequestTeleportExitSeatEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnTeleportExitSeat][Enter]");
            if (isOpened)
            {
                OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnTeleportExitSeat] The UI is not opened, but called close");
            }

            Debug.Log($"[{TAG}::OnTeleportExitSeat][Leave]");
        }

        private void OnHostControlRequestCloseHostControlMenuEvent(HostControlRequestCloseHostControlMenuEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlRequestCloseHostControlMenuEvent]");
            if (isOpened)
            {
                OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError($"[{TAG}::OnHostControlRequestCloseHostControlMenuEvent] The UI is not opened, but called close");
            }
        }

        /// <summary>
        /// The sender's row is removed and rebuilt through UpdateAllUserItem. When the sender is no
        /// longer host, the room-wide locks are forced onto the new row and the partial buttons are
        /// resynced.
        /// </summary>
        private void OnVRMeetingMultiplayerUserIsHostChangeEvent(VRMeetingMultiplayerUserIsHostChangeEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnVRMeetingMultiplayerUserIsHostChangeEvent] senderPlayerId : {inEvent.senderPlayerId}, isHost : {inEvent.isHost}");
            string targetPlayerId = inEvent.senderPlayerId;
            if (hostControlView.HasUser(targetPlayerId))
            {
                hostControlView.RemoveUserItem(targetPlayerId);
            }
            UpdateAllUserItem();
            if(false == inEvent.isHost)
            {
                UpdateIndividUserStatus(targetPlayerId);
                UpdatePartialLockBtnStatus();
            }
        }

        /// <summary>
        /// Being made co-host closes the panel, so it is rebuilt with the new rights the next time
        /// it opens.
        /// </summary>
        private void OnBeAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeAssignedCoHostEvent inEvent)
        {
            Debug.Log($"[" + TAG + "::OnBeAssignedCoHostEvent] senderPlayerId : " + inEvent.senderPlayerId);

            if (isOpened)
            {
                OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError($"[" + TAG + "::OnBeAssignedCoHostEvent] The UI is not opened, but called close");
            }
        }

        /// <summary>
        /// The child controllers are told about the lost role before the panel closes.
        /// </summary>
        private void OnBeUnAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent inEvent)
        {
            Debug.Log($"[" + TAG + "::OnBeUnAssignedCoHostEvent] senderPlayerId : " + inEvent.senderPlayerId);

            roomSettingController.UnAssignedCoHost();
            meetingMinutesMenuController.UnAssignedCoHost();
            if (isOpened)
            {
                OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogWarning($"[{TAG}::OnBeAssignedCoHostEvent] The UI is not opened, but called close");
            }
        }

        /// <summary>
        /// Only resume (inPause false) does anything. It re-adds rows, requests per-user data and
        /// room status, raises the blocker until the status reply lowers it, then requests newly
        /// joined user data and resyncs the partial buttons.
        /// </summary>
        private void OnApplicationPauseCallback(bool inPause)
        {
            Debug.Log($"[{TAG}::OnApplicationPauseCallback] inPause : {inPause}");
            if (false == inPause)
            {
                Debug.Log($"[" + TAG + "::OnApplicationPauseCallback] refresh the UI");
                UpdateAllUserItem();

                RetrieveIndUserDataFromDevice();

                EventBus.TriggerEvent(new HostControlUiRequestStatusDataEvent());
                ShowLoadingBlock(true);
                EventBus.TriggerEvent(new HostControlUiRequestNewJoinRoomUserDataEvent());

                UpdatePartialLockBtnStatus();
            }
        }

        /// <summary>
        /// An open popup disables the whole panel, and the matching close event re-enables it. Both
        /// go through SetHostControlPanelEnable, so they ignore the loading blocker and
        /// waitRequestList.
        /// </summary>
        private void OnHostControlOpenPopupDialogEvent(PDSHostControlOpenPopupDialogEvent inEvent)
        {
            SetHostControlPanelEnable(false);
        }

        private void OnHostControlClosePopupDialogEvent(PDSHostControlClosePopupDialogEvent inEvent)
        {
            SetHostControlPanelEnable(true);
        }

        /// <summary>
        /// Forwards the server's host-code verdict to the dialog, which owns the outcome.
        /// </summary>
        private void OnCheckHostCodeResultEvent(PDSHostControlCheckHostCodeResultEvent inEvent)
        {
            hostCodeDialogController.CheckHostCodeValidResult(inEvent.isValid);
        }

        /// <summary>
        /// Only a language change re-renders the localized texts. The capacity text is refreshed
        /// only when meIsHost, using the value stored at initialization.
        /// </summary>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                hostControlView.UpdateSelfNameText();
                if (meIsHost)
                {
                    hostControlView.UpdateRoomCapacityInfo(roomCapacityNum);
                }
            }
        }

        private void OnUpdateUserName(UpdateUserNameEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnUpdateUserName] userName: {inEvent.userName}");
            hostControlView.UpdateSelfNameText();
        }

        private void OnOtherUserUpdateUserName(VRMeetingMultiplayerUpdateUserNameEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOtherUserUpdateUserName] playerId: {inEvent.senderPlayerId} userName: {inEvent.userName}");
            hostControlView.UpdateOthersNameText(inEvent.senderPlayerId);
        }

        /// <summary>
        /// Forces a lock on for this user when the room-wide lock is on or the user's row already
        /// shows it. It never clears a lock. Example: isMuteAll true and an unmuted row makes that
        /// user's mic lock true, while the share, teleport and to-seat locks stay as they are
        /// unless their room flags are set.
        /// </summary>
        private void UpdateIndividUserStatus(string userId)
        {
            if( isMuteAll || hostControlView.CheckUserLockStatus(userId, HostControlCommand.LockUseMic) ) //如果房间禁麦了, 或是个人禁麦了, 则设定个人禁麦
            {
                hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockUseMic, true);
            }

            if (isLockShareAll || hostControlView.CheckUserLockStatus(userId, HostControlCommand.LockShare)) //如果房间禁止分享了, 或是个人禁止分享了, 则设定个人禁止分享
            {
                hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockShare, true);
            }

            if (isLockTeleportAll || hostControlView.CheckUserLockStatus(userId, HostControlCommand.LockTeleport)) //如果房间禁止传送了, 或是个人禁止传送了, 则设定个人禁止传送
            {
                hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockTeleport, true);
            }

            if (isLockToSeatAll || hostControlView.CheckUserLockStatus(userId, HostControlCommand.LockToSeat)) //如果房间禁止入座了, 或是个人禁止入座了, 则设定个人禁止入座
            {
                hostControlView.ForceUpdateAllIndividualLockStatus(userId, HostControlCommand.LockToSeat, true);
            }
        }

        /// <summary>
        /// Maps a lock command to its telemetry label. Any other command, such as None or
        /// AssignCoHost, is logged and nothing is sent. All callers here pass a command that has
        /// just been switched on.
        /// </summary>
        private void SendHostControlLockTelemetryEvent(HostControlCommand hostControlCommand)
        {
            string hostControlCommandString = string.Empty;

            switch (hostControlCommand)
            {
                case HostControlCommand.LockAll:
                    {
                        hostControlCommandString = "Lock all";
                        break;
                    }
                case HostControlCommand.LockCamera:
                    {
                        hostControlCommandString = "Lock camera";
                        break;
                    }
                case HostControlCommand.LockDrawing:
                    {
                        hostControlCommandString = "Lock pen";
                        break;
                    }
                case HostControlCommand.LockEmoji:
                    {
                        hostControlCommandString = "Lock emoji";
                        break;
                    }
                case HostControlCommand.LockLaser:
                    {
                        hostControlCommandString = "Lock laser pointer";
                        break;
                    }
                case HostControlCommand.LockShare:
                    {
                        hostControlCommandString = "Disable share";
                        break;
                    }
                case HostControlCommand.LockTeamNote:
                    {
                        hostControlCommandString = "Lock team note";
                        break;
                    }
                case HostControlCommand.LockTeleport:
                    {
                        hostControlCommandString = "Disable teleport";
                        break;
                    }
                case HostControlCommand.LockToSeat:
                    {
                        hostControlCommandString = "Lock to seat";
                        break;
                    }
                case HostControlCommand.LockUseMic:
                    {
                        hostControlCommandString = "Mute room";
                        break;
                    }
                default:
                    {
                        Debug.LogError($"[{TAG}::SendHostControlLockTelemetryEvent] UnSupport lock command: {hostControlCommand}");
                        return;
                    }
            }

            EventBus.TriggerEvent(new TelemetryHostControlEvent(hostControlCommandString, ""));
        }
        private void OnRetrieveMeetingRoomLockStatusComplete(string inStr)
        {
            Debug.Log($"[" + TAG + "::OnRetrieveMeetingRoomLockStatusComplete] inStr : " + inStr);
        }

        private void OnRetrieveMeetingRoomLockStatusFailed(string inErr)
        {
            Debug.LogError($"[" + TAG + "::OnRetrieveMeetingRoomLockStatusFailed] inErr : " + inErr);
        }

        public void OnLockMeetingRoomClick()
        {
        }

        public void OnUnLockMeetingRoomClick()
        {
        }

        /// <summary>
        /// Both the success and failure callbacks of the set and remove requests clear
        /// isSettingLock, so a failed request does not leave the flag set.
        /// </summary>
        private void OnSetMeetingRoomLockStatusComplete(string inStr)
        {
            Debug.Log($"[{TAG}::OnSetMeetingRoomLockStatusComplete]");
            isSettingLock = false;
        }

        private void OnSetMeetingRoomLockStatusFailed(string inErr)
        {
            Debug.LogError($"[" + TAG + "::OnSetMeetingRoomLockStatusFailed] inErr : " + inErr);
            isSettingLock = false;
        }

        private void OnRemoveMeetingRoomLockStatusComplete(string inStr)
        {
            Debug.Log($"[{TAG}::OnRemoveMeetingRoomLockStatusComplete]");
            isSettingLock = false;
        }

        private void OnRemoveMeetingRoomLockStatusFailed(string inErr)
        {
            Debug.LogError($"[" + TAG + "::OnRemoveMeetingRoomLockStatusFailed] inErr : " + inErr);
            isSettingLock = false;
        }
    }
}
