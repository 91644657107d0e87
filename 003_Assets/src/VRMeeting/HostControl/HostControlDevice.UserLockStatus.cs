/*
 * Keeps a per-user table of host-control locks (individualUserDatas, keyed by user id) in step
 * with the server and the room. A bulk lock-status response is parsed from JSON and copied into
 * the table for other users. For a local user who is not host, its own entry is diffed against the
 * response so that only changed flags raise EventBus events that mute the mic or lock features.
 * Single commands reach the table through UpdateSingleUserData, for one user or fanned out to
 * online and offline users. Join, rejoin, room-clear and departure handlers issue server requests
 * whose callbacks feed back into the same parse path, while ResetRetrieveDataState arms flags and
 * empties the queues that AddLockEventData fills during retrieval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRMeeting.Users;
using VRMeeting.Multiplayer;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Voice;
using VRMeeting.ErrorHandle;
using VRMeeting.VFBVoiceChat;
using VRMeeting.NotificationAgent;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using CommonComponent;
using VRMeeting.Avatar;
using VRMeeting.Multiplayer.Events;
using VRMeeting.Session;
using VRMeeting.UI;
using VRMeeting.Assets.Scripts;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Table;
using VRMeeting.Events.ReplicatedObject;

namespace VRMeeting.HostControl {
    public partial class HostControlDevice : MonoBehaviour {

        #region Device event handlers
        /// <summary>
        /// On bulk user lock status request completed.
        /// </summary>
        private void OnGetHostControlIndividualUserLockStatusRequestComplete(string inStr) {
            Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete][Enter]");
            // The local id decides which server row is held back for the self-diff below rather
            // than copied straight into the table.
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Evaluates to false whenever session data or current meeting room data is null, so
            // with no session loaded the local user is treated as non-host and its own locks are
            // applied.
            bool iAmHost = VRMeetingDataManager.instance.SessionData != null
                           && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null
                           && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost;

            Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] self id : " + selfId);
            HostControlAllIndUserStatusData allIndividualUserData = JsonUtility.FromJson<HostControlAllIndUserStatusData>(inStr);
            if (allIndividualUserData != null) {
                HostControlIndividualUserStatusData selfLockStatus = null;
                // The count picks the path: above zero copies server rows into the table, zero
                // resets existing entries to unlocked.
                int serverReturnUserAmount = allIndividualUserData.usersStatus.Length;

                if (serverReturnUserAmount > 0) {

                    for (int i = 0; i < serverReturnUserAmount; i++) {
                        Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] server return, user : " + allIndividualUserData.usersStatus[i].ToString());
                    }
                    for (int i = 0; i < serverReturnUserAmount; i++) {
                        string userId = allIndividualUserData.usersStatus[i].userId;
                        // A non-host's own row is set aside instead of written, so the block after
                        // the loop can compare old table values with the new ones and raise events
                        // only for flags that changed. A host's own row is written like any other
                        // user's.
                        if (userId == selfId && !iAmHost) {
                            Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] Skip self and process it later!");
                            selfLockStatus = allIndividualUserData.usersStatus[i];
                        } else {
                            HostControlIndividualUserData userData;
                            // Entries are created the first time an id appears, so the table grows
                            // with every id the server returns; nothing in this method removes
                            // entries.
                            if (individualUserDatas.ContainsKey(userId)) {
                                userData = individualUserDatas[userId];
                            } else {
                                userData = new HostControlIndividualUserData();
                                individualUserDatas.Add(userId, userData);
                            }
                            userData.IsMute = allIndividualUserData.usersStatus[i].mute;
                            userData.IsLockTeleport = allIndividualUserData.usersStatus[i].lockTeleport;
                            userData.IsLockShare = allIndividualUserData.usersStatus[i].lockShare;
                            userData.IsLockToSeat = allIndividualUserData.usersStatus[i].lockToSeat;
                            userData.IsLockAnnotation = allIndividualUserData.usersStatus[i].lockAnnotation;
                            userData.IsLockDrawingPen = allIndividualUserData.usersStatus[i].lockDrawingPen;
                            userData.IsLockEmoji = allIndividualUserData.usersStatus[i].lockEmoji;
                            userData.IsLockLaserPen = allIndividualUserData.usersStatus[i].lockLaserPen;
                            userData.IsLockSnapshot = allIndividualUserData.usersStatus[i].lockSnapshot;
                        }
                    }
                } else {
                    // With an empty response every known entry is cleared to unlocked, except a
                    // non-host's own entry. That entry keeps its old values so the self-reset
                    // block further down can tell which flags were set and announce only those.
                    foreach (KeyValuePair<string, HostControlIndividualUserData> hostControlIndividualUserData in individualUserDatas) {
                        string userId = hostControlIndividualUserData.Key;
                        if (userId == selfId && !iAmHost) {
                            Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] Skip self and process it later!");
                        } else {
                            HostControlIndividualUserData userData = hostControlIndividualUserData.Value;
                            userData.IsMute = false;
                            userData.IsLockTeleport = false;
                            userData.IsLockShare = false;
                            userData.IsLockToSeat = false;
                            userData.IsLockAnnotation = false;
                            userData.IsLockDrawingPen = false;
                            userData.IsLockEmoji = false;
                            userData.IsLockLaserPen = false;
                            userData.IsLockSnapshot = false;
                        }
                    }
                }

                // The flag is raised by ResetRetrieveDataState before a fresh fetch. The first
                // successful response after that lowers it and passes the parsed data to
                // UpdateUserLockEvent, whose return value replaces the row found in the loop
                // above.
                if (this.isRetrieveUserLockData) {
                    this.isRetrieveUserLockData = false;
                    selfLockStatus = UpdateUserLockEvent(allIndividualUserData);
                }

                PrintIndividualUserStatus();
                // Three outcomes follow. If a self row is present, the table entry is diffed
                // against it. If the server returned no users, own locks are cleared. Otherwise,
                // when users came back without a self row, only the guest share override runs.
                if (selfLockStatus != null) {
                    Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] self ID : " + selfId + " is in server return data");
                    if(!iAmHost) {
                        Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] Update self status");
                        HostControlIndividualUserData selfStatus;
                        bool entryNotFound = false;
                        // entryNotFound records that the local user had no table entry yet, which
                        // changes how the guest share lock is handled below.
                        if (individualUserDatas.ContainsKey(selfId)) {
                            selfStatus = individualUserDatas[selfId];
                        } else {
                            entryNotFound = true;
                            selfStatus = new HostControlIndividualUserData();
                            individualUserDatas.Add(selfId, selfStatus);
                        }

                        // Each flag follows the same pattern: compare, write back only on
                        // difference, then raise the event. Because of this, a repeated identical
                        // response raises nothing. Mute also drives the local mic through a mute
                        // or unmute event with reason passivelyReceiveCommand.
                        if (selfStatus.IsMute != selfLockStatus.mute) {
                            selfStatus.IsMute = selfLockStatus.mute;
                            EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(selfStatus.IsMute));
                            if (selfStatus.IsMute) {
                                EventBus.TriggerEvent(new LocalMicMuteEvent((int)LocalMicData.MuteControlReason.passivelyReceiveCommand));
                            } else {
                                EventBus.TriggerEvent(new LocalMicUnmuteEvent((int)LocalMicData.MuteControlReason.passivelyReceiveCommand));
                            }
                        }
                        if (selfStatus.IsLockTeleport != selfLockStatus.lockTeleport) {
                            selfStatus.IsLockTeleport = selfLockStatus.lockTeleport;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(selfStatus.IsLockTeleport, ""));
                        }
                        // A guest whose entry was just created and whose server row has lockShare
                        // false gets GuestLockToShare instead of the normal sync, and IsLockShare
                        // is not written from this response. Example: on a guest's first response
                        // with lockShare false, GuestLockToShare is called. On the next such
                        // response the entry exists, so the normal diff runs.
                        if (VRMeetingDataManager.instance.UsersData.Me.IsGuest && entryNotFound != false && selfLockStatus.lockShare == false) {
                            // For PGD 31661, override the lock to share always true for Guest user
                            GuestLockToShare();
                        } else {
                            if (selfStatus.IsLockShare != selfLockStatus.lockShare) {
                                selfStatus.IsLockShare = selfLockStatus.lockShare;
                                EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(selfStatus.IsLockShare));                             
                            }
                        }
                        if (selfStatus.IsLockToSeat != selfLockStatus.lockToSeat) {
                            selfStatus.IsLockToSeat = selfLockStatus.lockToSeat;
                            // Locking raises the specific-seat event with arguments true, 0 and
                            // -1. Unlocking raises the general lock-to-seat event with false.
                            if (selfStatus.IsLockToSeat == true) {
                                EventBus.TriggerEvent(new HostControlBeRequestedToLockToSpecificSeatEvent(true, 0, -1));
                            } else {
                                EventBus.TriggerEvent(new HostControlBeRequestedToLockToSeatEvent(false));
                            }
                        }
                        if (selfStatus.IsLockDrawingPen != selfLockStatus.lockDrawingPen) {
                            selfStatus.IsLockDrawingPen = selfLockStatus.lockDrawingPen;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLock3dDrawingEvent(selfStatus.IsLockDrawingPen));
                        }
                        if (selfStatus.IsLockLaserPen != selfLockStatus.lockLaserPen)
                        {
                            selfStatus.IsLockLaserPen = selfLockStatus.lockLaserPen;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(selfStatus.IsLockLaserPen));
                        }
                        if (selfStatus.IsLockAnnotation != selfLockStatus.lockAnnotation) {
                            selfStatus.IsLockAnnotation = selfLockStatus.lockAnnotation;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(selfStatus.IsLockAnnotation));
                        }
                        if (selfStatus.IsLockSnapshot != selfLockStatus.lockSnapshot) {
                            selfStatus.IsLockSnapshot = selfLockStatus.lockSnapshot;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockSnapshotEvent(selfStatus.IsLockSnapshot));
                        }
                        if (selfStatus.IsLockEmoji != selfLockStatus.lockEmoji) {
                            selfStatus.IsLockEmoji = selfLockStatus.lockEmoji;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(selfStatus.IsLockEmoji));
                        }
                    } else {
                        Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] Self is host, no need to lock");
                    }
                } else if(serverReturnUserAmount <= 0) {
                    if (!iAmHost) {
                        Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] try to mute");
                        HostControlIndividualUserData selfStatus;
                        if (individualUserDatas.ContainsKey(selfId)) {
                            selfStatus = individualUserDatas[selfId];
                        } else {
                            selfStatus = new HostControlIndividualUserData();
                            individualUserDatas.Add(selfId, selfStatus);
                        }

                        // Only flags currently set are cleared and announced, so an already
                        // unlocked user receives no events.
                        if (selfStatus.IsMute) {
                            selfStatus.IsMute = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(selfStatus.IsMute));
                            EventBus.TriggerEvent(new LocalMicUnmuteEvent((int)LocalMicData.MuteControlReason.passivelyReceiveCommand));
                        }

                        if (selfStatus.IsLockTeleport) {
                            selfStatus.IsLockTeleport = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(selfStatus.IsLockTeleport, ""));
                        }
                        // Unlike the diff branch, a guest gets GuestLockToShare here whether or
                        // not its entry already existed, and IsLockShare is left untouched.
                        if (VRMeetingDataManager.instance.UsersData.Me.IsGuest) {
                            // For PGD 31661, override the lock to share always true for Guest user
                            GuestLockToShare();
                        } else {
                            if (selfStatus.IsLockShare) {
                                selfStatus.IsLockShare = false;
                                EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(selfStatus.IsLockShare));
                            }
                        }
                        if (selfStatus.IsLockToSeat) {
                            selfStatus.IsLockToSeat = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockToSeatEvent(selfStatus.IsLockToSeat));
                        }
                        if (selfStatus.IsLockDrawingPen) {
                            selfStatus.IsLockDrawingPen = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLock3dDrawingEvent(selfStatus.IsLockDrawingPen));
                        }
                        if (selfStatus.IsLockLaserPen) {
                            selfStatus.IsLockLaserPen = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(selfStatus.IsLockLaserPen));
                        }
                        if (selfStatus.IsLockAnnotation) {
                            selfStatus.IsLockAnnotation = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(selfStatus.IsLockAnnotation));
                        }
                        if (selfStatus.IsLockSnapshot) {
                            selfStatus.IsLockSnapshot = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockSnapshotEvent(selfStatus.IsLockSnapshot));
                        }
                        if (selfStatus.IsLockEmoji) {
                            selfStatus.IsLockEmoji = false;
                            EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(selfStatus.IsLockEmoji));
                        }
                    } else {
                        Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete] Self is host, no need to lock");
                    }
                } else { //for server return data but local have no update
                    // Reached when the server listed users but none matched a non-host self, or
                    // when UpdateUserLockEvent returned null. Own mute and lock flags stay as they
                    // were; only a guest's share override is reapplied.
                    if (VRMeetingDataManager.instance.UsersData.Me.IsGuest) {
                        // For PGD 31661, override the lock to share always true for Guest user
                        GuestLockToShare();
                    }
                }
            }

            Debug.Log("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestComplete][Leave]");
        }
        /// <summary>
        /// On bulk user lock status request failed.
        /// </summary>
        private void OnGetHostControlIndividualUserLockStatusRequestError(string inStr) {
            // Only logs. The table is unchanged and isRetrieveUserLockData stays raised, because
            // only the success path lowers it.
            Debug.LogError("[" + TAG + "::OnGetHostControlIndividualUserLockStatusRequestError] inStr : " + inStr);
        }
        /// <summary>
        /// Prints the individual user status.
        /// </summary>
        private void PrintIndividualUserStatus() {
        }
        /// <summary>
        /// Updates the single user data.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="controlCommand">Control command.</param>
        /// <param name="inLock">If set to <c>true</c> in lock.</param>
        private void UpdateSingleUserData(string userId, HostControlCommand controlCommand, bool inLock) {
            // A command for an id not yet in the table adds an entry first, so even an
            // unrecognised command leaves a new entry behind.
            HostControlIndividualUserData targetData;
            if (individualUserDatas.ContainsKey(userId)) {
                Debug.Log("[" + TAG + "::UpdateSingleUserData] Update user : " + userId + ", controlCommand : " + controlCommand.ToString() + ", lock : " + inLock.ToString());
                targetData = individualUserDatas[userId];
            } else {
                Debug.Log("[" + TAG + "::UpdateSingleUserData] Add user : " + userId + ", controlCommand : " + controlCommand.ToString() + ", lock : " + inLock.ToString());
                targetData = new HostControlIndividualUserData();
                individualUserDatas.Add(userId, targetData);
            }

            // Command names and fields do not match one to one: LockUseMic sets IsMute, LockCamera
            // sets IsLockSnapshot and LockTeamNote sets IsLockAnnotation. LockAll delegates to
            // SetLockAll on the entry.
            switch (controlCommand) {
                case HostControlCommand.LockAll:
                    targetData.SetLockAll(inLock);
                    break;
                case HostControlCommand.LockUseMic:
                    targetData.IsMute = inLock;
                    break;
                case HostControlCommand.LockTeleport:
                    targetData.IsLockTeleport = inLock;
                    break;
                case HostControlCommand.LockShare:
                    targetData.IsLockShare = inLock;
                    break;
                case HostControlCommand.LockToSeat:
                    targetData.IsLockToSeat = inLock;
                    break;
                case HostControlCommand.LockCamera:
                    targetData.IsLockSnapshot = inLock;
                    break;
                case HostControlCommand.LockDrawing:
                    targetData.IsLockDrawingPen = inLock;
                    break;
                case HostControlCommand.LockEmoji:
                    targetData.IsLockEmoji = inLock;
                    break;
                case HostControlCommand.LockLaser:
                    targetData.IsLockLaserPen = inLock;
                    break;
                case HostControlCommand.LockTeamNote:
                    targetData.IsLockAnnotation = inLock;
                    break;
                default:
                    Debug.LogError("[" + TAG + "::UpdateSingleUserData] Unknown control type : " + controlCommand.ToString());
                    break;
            }
        }

        /// <summary>
        /// Updates all individual users data.
        /// </summary>
        /// <param name="controlCommand">Control command.</param>
        /// <param name="inLock">If set to <c>true</c> in lock.</param>
        private void UpdateAllIndividualUsersData(HostControlCommand controlCommand, bool inLock) {
            Debug.Log("[" + TAG + "::UpdateAllIndividualUsersData] ControlCommand : " + controlCommand.ToString() + ", lock : " + inLock.ToString());
            // The first pass covers every non-null online user and may add table entries for them.
            User[] users = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            for (int i = 0; i < users.Length; i++) {
                if (users[i] == null) {
                    continue;
                }
                UpdateSingleUserData(users[i].Profile.Id, controlCommand, inLock);
            }
            // The second pass touches table entries for which GetOnlineUser returns null, so users
            // who are no longer online get the same state. Each key here already exists, so
            // UpdateSingleUserData only sets fields and never adds to the dictionary while it is
            // being enumerated.
            foreach (KeyValuePair<string, HostControlIndividualUserData> hostControlIndividualUserData in individualUserDatas) {
                if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(hostControlIndividualUserData.Key) == null) {
                    UpdateSingleUserData(hostControlIndividualUserData.Key, controlCommand, inLock);
                }
            }

            PrintIndividualUserStatus();
        }
        #endregion

        #region App callback handlers

        /// <summary>
        /// Raises the application pause callback event.
        /// </summary>
        /// <param name="inPause">If set to <c>true</c> in pause.</param>
        private void OnApplicationPauseCallback(bool inPause) {
            Debug.Log("[" + TAG + "::OnApplicationPauseCallback] inPause : " + inPause.ToString());
        }
        #endregion
        #region Event Handlers
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent) {
            Debug.Log("[" + TAG + "::OnOtherPlayerJoinedRoom] user : " + inEvent.userId);
            // Removing before adding keeps a single entry per id even if a join is reported twice.
            if (joinRoomUserIds.Contains(inEvent.userId))
                joinRoomUserIds.Remove(inEvent.userId);
            joinRoomUserIds.Add(inEvent.userId);

            // Until room status has been loaded, only the id is recorded.
            if (hostControlStatus == null) {
                return;
            }

            // Only a host pushes existing locks onto a newcomer; other clients stop here.
            if (IsVfbHost(VRMeetingDataManager.instance.UsersData.Me) == false) {
                return;
            }

            // Creating the entry here means later per-user commands for this newcomer find a
            // record.
            HostControlIndividualUserData hostControlIndividualUserData;
            if (individualUserDatas.ContainsKey(inEvent.userId)) {
                hostControlIndividualUserData = individualUserDatas[inEvent.userId];
            } else {
                hostControlIndividualUserData = new HostControlIndividualUserData();
                individualUserDatas.Add(inEvent.userId, hostControlIndividualUserData);
            }

            // For each feature, either a room-wide lock or the newcomer's stored per-user lock
            // raises a UI lock trigger with true for that user. Features with neither lock set
            // send nothing.
            if (this.hostControlStatus.IsRoomMute || hostControlIndividualUserData.IsMute) {
                // Mute room only auto mute a new comer
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomShareLock || hostControlIndividualUserData.IsLockShare) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomTeleportLock || hostControlIndividualUserData.IsLockTeleport) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomForceSeat || hostControlIndividualUserData.IsLockToSeat) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoom3dDrawingLock || hostControlIndividualUserData.IsLockDrawingPen) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockDrawing, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomEmojiLock || hostControlIndividualUserData.IsLockEmoji) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockEmoji, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomLaserPenLock || hostControlIndividualUserData.IsLockLaserPen) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockLaser, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomSnapshotLock || hostControlIndividualUserData.IsLockSnapshot) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockCamera, inEvent.userId, true));
            }

            if (this.hostControlStatus.IsRoomTeamNoteLock || hostControlIndividualUserData.IsLockAnnotation) {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeamNote, inEvent.userId, true));
            }
        }
        #endregion

        /// <summary>
        /// Of all clients, only the master client acts on a departure. It does nothing if it is a
        /// host itself; otherwise it asks the server to clear stored status, but only when no host
        /// remains online and some room or per-user lock is still set.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent) {
            //1. only Master need update the server DB
            //2. if user leave is host, don't need update server DB in host is in room
            //3. should have some lock status

            if (VRMeetingMultiplayerManager.instance.IsMasterClient()) {
                if (IsVfbHost(VRMeetingDataManager.instance.UsersData.Me)) {
                    //host don't erase
                } else {
                    if (CheckIfAnyHostInRoom() == false) {  //check if host left
                        if (CheckRoomLockStatus() || CheckIndividualUserLockStatus()) {
                            SendClearHostControlStatusDataRequest(new CallbackDefs.StringDelegate(OnClearHostControlStatusDataComplete),
                                                                  new CallbackDefs.StringDelegate(OnClearHostControlStatusDataFailed));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Scans AllOnlineUsers, skipping null slots, and returns true on the first user IsVfbHost
        /// accepts.
        /// </summary>
        bool CheckIfAnyHostInRoom() {
            User[] userList = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            for (int i = 0, len = userList.Length; i < len; i++) {
                User user = userList[i];
                if (user == null) { continue; }
                if (IsVfbHost(user))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True if any of the nine room-wide flags is set.
        /// </summary>
        bool CheckRoomLockStatus() {
            return this.hostControlStatus.IsRoom3dDrawingLock ||
                this.hostControlStatus.IsRoomEmojiLock ||
                this.hostControlStatus.IsRoomForceSeat ||
                this.hostControlStatus.IsRoomLaserPenLock ||
                this.hostControlStatus.IsRoomMute ||
                this.hostControlStatus.IsRoomShareLock ||
                this.hostControlStatus.IsRoomSnapshotLock ||
                this.hostControlStatus.IsRoomTeamNoteLock ||
                this.hostControlStatus.IsRoomTeleportLock;
        }
        /// <summary>
        /// A null table counts as having no locks. Otherwise it returns true at the first entry
        /// with any of its nine flags set.
        /// </summary>
        bool CheckIndividualUserLockStatus() {
            if (this.individualUserDatas == null) {
                return false;
            }
            else
            {
                foreach (KeyValuePair<string, HostControlIndividualUserData> hostControlIndividualUserData in individualUserDatas)
                {
                    HostControlIndividualUserData targetData = hostControlIndividualUserData.Value;
                    if (targetData.IsMute || targetData.IsLockTeleport || targetData.IsLockToSeat || targetData.IsLockShare || targetData.IsLockAnnotation || targetData.IsLockDrawingPen || targetData.IsLockEmoji || targetData.IsLockLaserPen || targetData.IsLockSnapshot)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only an empty, null or literal "null" reply counts as success; any other text is logged
        /// and the follow-up is skipped.
        /// </summary>
        private void OnClearHostControlStatusDataComplete(string inStr) {
            if (!String.IsNullOrEmpty(inStr) && "null" != inStr) {
                Debug.LogError("[" + TAG + "::OnClearHostControlStatusDataComplete] return string should be null! inStr : " + inStr);
                return;
            }
            Debug.Log("[" + TAG + "::OnClearHostControlStatusDataComplete] inStr : " + inStr);
            // On success the other clients are told to clear. The empty room status is applied
            // locally, and the user locks are refetched with the same empty id array the join path
            // uses. The callback parses the reply and then refreshes the room-scale button state.
            VRMeetingMultiplayerManager.instance.SendHostControlClearRoomDataMessage();
            OnGetHostControlStatusDataComplete(inStr);
            string[] selfIdArray = new string[] { };
            GetHostControlIndividualUserLockStatusRequest(selfIdArray, (string inDataStr) => {
                OnGetHostControlIndividualUserLockStatusRequestComplete(inDataStr);
                EventBus.TriggerEvent(new HostControlUpdateUiRoomScaleBtnStatusEvent(hostControlStatus));
            }, OnGetHostControlIndividualUserLockStatusRequestError);
        }
        private void OnClearHostControlStatusDataFailed(string inStr) {
            Debug.LogError("[" + TAG + "::OnClearHostControlStatusDataFailed] inStr : " + inStr);
        }

        private void OnHostControlClearRoomDataEvent(VRMeetingMultiplayerHostControlClearRoomDataEvent inEvent) {
            // This is the receiving side of the clear-room message. It passes the literal "null"
            // that the sender's success path also accepts as room status, then refetches user
            // locks and refreshes the buttons in the same way.
            OnGetHostControlStatusDataComplete("null");
            string[] selfIdArray = new string[] { };
            GetHostControlIndividualUserLockStatusRequest(selfIdArray, (string inDataStr) => {
                OnGetHostControlIndividualUserLockStatusRequestComplete(inDataStr);
                EventBus.TriggerEvent(new HostControlUpdateUiRoomScaleBtnStatusEvent(hostControlStatus));
            }, OnGetHostControlIndividualUserLockStatusRequestError);
        }
        #region Event Handlers
        private void OnHostControlUiTriggerKickAllGuestEvent(HostControlUiTriggerKickAllGuestsEvent inEvent) {
            Debug.Log("[" + TAG + "::OnHostControlUiTriggerKickAllGuestEvent]");
            VRMeetingMultiplayerManager.instance.SendHostControlKickAllGuestsMessage();
        }
        private void OnHostControlUiTriggerKickSingleGuestEvent(HostControlUiTriggerKickSingleGuestEvent inEvent) {
            Debug.Log("[" + TAG + "::OnHostControlUiTriggerKickSingleGuestEvent]");
            VRMeetingMultiplayerManager.instance.SendHostControlKickSingleGuestMessage(inEvent.userId);
        }
        private void OnVRMeetingMultiplayerHostControlBeRequestKickAllGuestsEventEvent(VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent inEvent) {
            Debug.Log("[" + TAG + "::OnVRMeetingMultiplayerHostControlBeRequestKickAllGuestsEventEvent]");
            // The event carries whether the current file room is a personal office, which is false
            // when session or file room data is missing. The client is then forced to leave the
            // session.
            EventBus.TriggerEvent(new HostControlBeRequestedKickAllGuestsEvent(VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice));
            DialogUtils.ForceLeaveSessionVFB(true);
        }

        /// <summary>
        /// Asks the server to clear host-control status, and separately fetches table status. The
        /// table callback only logs.
        /// </summary>
        private void OnClearRoomComplete(ClearRoomCompleteEvent inEvent) {
            SendClearHostControlStatusDataRequest(new CallbackDefs.StringDelegate(OnClearHostControlStatusDataComplete),
                                                  new CallbackDefs.StringDelegate(OnClearHostControlStatusDataFailed));

            GetTableStatusFromServer((TableData[] inTablesData, TableRequestCallbackDef.TableSharingControlCode inCode) =>{
                Debug.Log($"[{TAG}::OnClearRoomComplete] GetTableStatusFromServer Return code : {inCode.ToString()}");
                if (inTablesData != null && inTablesData.Length > 0 && inTablesData[0] != null)
                {
                    // A null seatsList is reported as a seat count of 0.
                    int seatListCnt = inTablesData[0].seatsList == null ? 0 : inTablesData[0].seatsList.Count;
                    Debug.Log($"[{TAG}::OnClearRoomComplete] GetTableStatusFromServer tableShape: {inTablesData[0].tableShape} tableSize: {inTablesData[0].tableSize} seatCount: {seatListCnt}");
                }
            });
        }

        /// <summary>
        /// A fresh array of the table's keys at the time of the read, in dictionary enumeration
        /// order.
        /// </summary>
        private string[] AllUserIdArray { 
            get {
                List<string> allUserIdList = new List<string>();
                allUserIdList.Clear();
                foreach (KeyValuePair<string, HostControlIndividualUserData> hostControlIndividualUserData in individualUserDatas) {
                    allUserIdList.Add(hostControlIndividualUserData.Key);
                }
                return allUserIdList.ToArray<string>();
            }
        }

        private void OnAllDevicesReady(AllDevicesReadyEvent inEvent) {
            // Transcription state is rechecked once all devices report ready.
            CheckTranscribeState();
        }

        /// <summary>
        /// Only a resume refetches here; when isDeviceResume is false this handler just logs.
        /// </summary>
        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent inEvent) {
            Debug.Log($"[{TAG}::OnPlayerJoinedRoomEvent] isDeviceResume : {inEvent.isDeviceResume}");
            // Triggered when both HostControl and ReplicatedObject ready
            if (inEvent.isDeviceResume) {
                // 1. Reset retrieve data relative flag
                ResetRetrieveDataState();
                // 2. Get Room data from server
                GetHostControlStatusData(OnGetHostControlStatusDataComplete, OnGetHostControlStatusDataError);
                // 3. Get all user data from server
                string[] selfIdArray = new string[] { };
                GetHostControlIndividualUserLockStatusRequest(selfIdArray, OnGetHostControlIndividualUserLockStatusRequestComplete,
                                     OnGetHostControlIndividualUserLockStatusRequestError);

            }
        }

        /// <summary>
        /// Same sequence as the resume case of OnPlayerJoinedRoomEvent, but it runs on every rejoin
        /// without a condition.
        /// </summary>
        private void OnPlayerReJoinedRoomEvent(PlayerReJoinedRoomEvent inEvent) {
            Debug.Log($"[{TAG}::OnPlayerReJoinedRoomEvent]");
            // Triggered when both HostControl and ReplicatedObject ready
            // 1. Reset retrieve data relative flag
            ResetRetrieveDataState();
            // 2. Get Room data from server
            GetHostControlStatusData(OnGetHostControlStatusDataComplete, OnGetHostControlStatusDataError);
            // 3. Get all user data from server
            string[] selfIdArray = new string[] { };
            GetHostControlIndividualUserLockStatusRequest(selfIdArray, OnGetHostControlIndividualUserLockStatusRequestComplete,
                                 OnGetHostControlIndividualUserLockStatusRequestError);
        }

        private void ResetRetrieveDataState() {
            // Both flags are raised and both queues emptied, so only commands arriving after this
            // call are queued for the coming retrieval.
            this.isRetrieveRoomLockData = true;
            this.isRetrieveUserLockData = true;
            this.roomLockEventList.Clear();
            this.userLockEventList.Clear();
        }

        private void AddLockEventData(HostControlCommand command, bool isLock, string targetUserId) {
            // The room queue accepts only commands aimed at HostControlDevice.All, and only while
            // room data is being retrieved. The user queue accepts any target while user data is
            // being retrieved, so an All command can land in both.
            if (this.isRetrieveRoomLockData && targetUserId == HostControlDevice.All) {
                Debug.Log($"[{TAG}::AddLockEventData] Add roomLockEventList command: {command} isLock: {isLock} targetUserId: {targetUserId}");
                // A LockAll empties the queue before it is added. Example: a queue of LockShare
                // then LockEmoji becomes just LockAll.
                if (command == HostControlCommand.LockAll) {
                    this.roomLockEventList.Clear();
                }
                QueuedLockEvent queuedLockEvent = new QueuedLockEvent(command, isLock, targetUserId);
                this.roomLockEventList.Add(queuedLockEvent);
            }
            if (this.isRetrieveUserLockData) {
                Debug.Log($"[{TAG}::AddLockEventData] Add userLockEventList command: {command} isLock: {isLock} targetUserId: {targetUserId}");
                if (command == HostControlCommand.LockAll) {
                    this.userLockEventList.Clear();
                }
                QueuedLockEvent queuedLockEvent = new QueuedLockEvent(command, isLock, targetUserId);
                this.userLockEventList.Add(queuedLockEvent);
            }
        }
        #endregion

    }
}
