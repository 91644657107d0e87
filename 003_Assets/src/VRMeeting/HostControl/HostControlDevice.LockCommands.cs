/*
 * Draws an immediate-mode control panel for the host and turns its button clicks into lock
 * requests, then carries those requests out for the whole room or for one player. Clicks never act
 * directly: each raises a HostControlUiTriggerLockEvent or co-host event on the EventBus, and
 * OnHostControlUiTriggerLockEvent routes it by target and command to a room-wide or single-user
 * handler. Room-wide handlers keep the shared hostControlStatus in step, creating it when it is
 * missing, and save it through SetHostControlStatusData with a completion callback for each
 * command. Most handlers also update cached per-user data and send per-user server requests, and
 * some first broadcast a multiplayer message.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.HostControl;
using VRMeeting.Multiplayer;
using VRMeeting.Table;
using VRMeeting.Users;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// GUILayout controls are laid out again on each call, and GUILayout.Button returns true
        /// only on the call in which it was clicked, so each branch below both draws a button and
        /// reacts to it.
        /// </summary>
        private void OnGUIUpdate()
        {
            // While the space-management view is selected, it replaces the whole panel, and
            // nothing else is drawn on that call.
            if (guiTag == "SpaceManagement")
            {
                OnSpaceManagementGUIUpdate();
                return;
            }

            // A click here only changes guiTag, so the view switches on the next call; the rest of
            // this call still draws as usual.
            if (GUILayout.Button("SpaceManagement"))
            {
                guiTag = "SpaceManagement";
            }
            // Read before the host check because the same user is also used to skip the local
            // player in the per-player loop.
            User me = VRMeetingDataManager.instance.UsersData.Me;
            // Users whose IsHost is false see only the space-management button; every lock control
            // below is for hosts.
            if (!me.IsHost)
            {
                return;
            }

            // The lock buttons pick their labels from hostControlStatus, so nothing more is drawn
            // until that status exists; the room-wide handlers create it on demand, but this panel
            // does not.
            if (hostControlStatus == null)
            {
                return;
            }
            GUILayout.Label("=========LockFunction===========");
            //======================================== all
            GUILayout.BeginHorizontal();
            //host & mute
            if (!hostControlStatus.IsRoomMute && GUILayout.Button("MuteAll"))
            {
                // The flag is tested before the button call, so && short-circuits and only one of
                // each Lock/Unlock pair is drawn, matching the current room state. The same
                // pattern repeats for every room-wide pair below. The All id sends the command
                // down the room-wide path.
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomMute && GUILayout.Button("UnMuteAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, HostControlDevice.All, false));
            }
            //host & seat
            if (!hostControlStatus.IsRoomForceSeat && GUILayout.Button("LockSeatAll"))
            {
                // Locking seats for the room sends a teleport lock first and then a seat lock, so
                // this button sets both room flags.
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, HostControlDevice.All, true));
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomForceSeat && GUILayout.Button("UnLockSeatAll"))
            {
                // Unlocking seats releases only the seat lock; a teleport lock set alongside it
                // stays until UnLockTeleportAll is pressed.
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, HostControlDevice.All, false));
            }
            //host & teleport
            if (!hostControlStatus.IsRoomTeleportLock && GUILayout.Button("LockTeleportAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomTeleportLock && GUILayout.Button("UnLockTeleportAll"))
            {
                // Unlocking teleport also releases the seat lock, since the LockSeatAll button
                // sets the two together.
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, HostControlDevice.All, false));
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockToSeat, HostControlDevice.All, false));
            }
            //host & share
            if (!hostControlStatus.IsRoomShareLock && GUILayout.Button("LockShareAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomShareLock && GUILayout.Button("UnLockShareAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockShare, HostControlDevice.All, false));
            }
            // Each BeginHorizontal must be matched by an EndHorizontal on the same call, or
            // GUILayout reports a layout mismatch; the nine room-wide pairs are split into rows of
            // four and five.
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            //host & drawing
            if (!hostControlStatus.IsRoom3dDrawingLock && GUILayout.Button("LockDrawingAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockDrawing, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoom3dDrawingLock && GUILayout.Button("UnLockDrawingAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockDrawing, HostControlDevice.All, false));
            }
            //host & camera
            if (!hostControlStatus.IsRoomSnapshotLock && GUILayout.Button("LockCameraAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockCamera, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomSnapshotLock && GUILayout.Button("UnLockCameraAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockCamera, HostControlDevice.All, false));
            }
            //host & laser
            if (!hostControlStatus.IsRoomLaserPenLock && GUILayout.Button("LockLaserAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockLaser, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomLaserPenLock && GUILayout.Button("UnLockLaserAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockLaser, HostControlDevice.All, false));
            }
            //host & teamNote
            if (!hostControlStatus.IsRoomTeamNoteLock && GUILayout.Button("LockTeamNoteAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeamNote, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomTeamNoteLock && GUILayout.Button("UnLockTeamNoteAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeamNote, HostControlDevice.All, false));
            }

            // Emoji lock, with the same flag-then-button pattern, ends the second row.
            if (!hostControlStatus.IsRoomEmojiLock && GUILayout.Button("LockEmojiAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockEmoji, HostControlDevice.All, true));
            }
            else if (hostControlStatus.IsRoomEmojiLock && GUILayout.Button("UnLockEmojiAll"))
            {
                EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockEmoji, HostControlDevice.All, false));
            }
            
            GUILayout.EndHorizontal();
            
            GUILayout.Label("==================================");
            //======================================== for single player
            User[] allOnlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            // Per-player controls: one block for each online user other than the local one.
            int count = allOnlineUsers.Length;
            for (int i = 0; i < count; i++)
            {
                User user = allOnlineUsers[i];
                // Null slots in the online-user array are skipped, and the local user is matched
                // by profile id, so hosts get no controls for themselves here.
                if (user == null || user.Profile.Id == me.Profile.Id)
                {
                    continue;
                }
                string playerId = user.Profile.Id;
                // The label shows each player's host flag, which decides below whether the row
                // offers unassign or assign and lock controls.
                GUILayout.Label(user.Profile.Name + " isHost:" + user.IsHost.ToString());
                GUILayout.BeginHorizontal();
                // Users who already have host rights get only the unassign button; lock controls
                // are offered only to non-host users.
                if (user.IsHost && GUILayout.Button("UnAssign CoHost"))
                {
                    EventBus.TriggerEvent(new HostControlUiTriggerUnAssignCoHostSingleUserEvent(playerId));
                }
                else if(!user.IsHost)
                {
                    if (GUILayout.Button("Assign CoHost"))
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerAssignCoHostSingleUserEvent(playerId));
                    }
                    // Mute and unmute are both drawn for every non-host player, because this loop
                    // reads no per-player mute state to choose between them; each sends a
                    // LockUseMic event aimed at that player's id.
                    if (GUILayout.Button("LockToMute"))
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, playerId, true));
                    }
                    if (GUILayout.Button("UnlockToMute"))
                    {
                        EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, playerId, false));
                    }
                }
                // Closes the row opened for this player before the divider label, so the next
                // player's controls start on a new line.
                GUILayout.EndHorizontal();
                GUILayout.Label("==================================");
            }
        }

        /// <summary>
        /// Routes each lock request by target: the All id selects the room-wide handlers, and any
        /// other value is taken as a single player id. Both switches cover the same ten commands,
        /// and a command with no case is dropped without further action.
        /// </summary>
        private void OnHostControlUiTriggerLockEvent(HostControlUiTriggerLockEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlUiTriggerLockEvent] command: {inEvent.Command}, target player: {inEvent.PlayerId}, isLock: {inEvent.IsLock}");
            // This is string equality against HostControlDevice.All, so a player id equal to that
            // value would be treated as the whole room.
            if (inEvent.PlayerId == All)
            {
                switch (inEvent.Command)
                {
                    case HostControlCommand.LockAll:
                        LockAllToAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockUseMic:
                        LockToMuteAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockTeleport:
                        LockTeleportAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockShare:
                        LockToShareAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockToSeat:
                        LockToSeatAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockCamera:
                        LockSnapshotAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockDrawing:
                        Lock3dDrawingAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockLaser:
                        LockLaserAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockTeamNote:
                        LockTeamNoteAllUsers(inEvent.IsLock);
                        break;
                    case HostControlCommand.LockEmoji:
                        LockEmojiAllUsers(inEvent.IsLock);
                        break;
                    // Unrecognised commands are dropped here; the log line above is the only trace
                    // they leave.
                    default:
                        break;
                }
            }
            else
            {
                // Any id other than All goes to the single-user handlers unchanged; empty or
                // unknown ids are not checked here.
                switch (inEvent.Command)
                {
                    case HostControlCommand.LockAll:
                        LockAllToSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockUseMic:
                        LockToMuteSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockTeleport:
                        LockTeleportSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockShare:
                        LockToShareSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockToSeat:
                        LockToSeatSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockCamera:
                        LockSnapshotSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockDrawing:
                        Lock3dDrawingSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockLaser:
                        LockLaserSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockTeamNote:
                        LockTeamNoteSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    case HostControlCommand.LockEmoji:
                        LockEmojiSingleUser(inEvent.PlayerId, inEvent.IsLock);
                        break;
                    default:
                        break;
                }
            }
        }

        #region room lock
        /// <summary>
        /// Applies every room lock at once. SetRoomLockAll sets the flags, loading indicators are
        /// raised for four commands, and the status is saved. The lambda captures isLock so the
        /// completion handler knows which way the switch went. Unlike the single-command handlers,
        /// this sends no per-user update and no multiplayer message.
        /// </summary>
        private void LockAllToAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockAllToAllUsers] lock : {isLock}");
            // Creates the status when it is missing, so a room lock can be issued before any
            // status exists; every room handler repeats this check.
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.SetRoomLockAll(isLock);
            // Only team note, camera, emoji and seat get loading indicators here, the same four
            // commands whose own room handlers also raise one.
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockTeamNote));
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockCamera));
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockEmoji));
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockToSeat));
            SetHostControlStatusData(hostControlStatus, 
                str =>
                {
                    OnSetHostControlStatusDataAllComplete(str, isLock);
                }, 
                OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Order: broadcast the mute to clients, update the cached per-user flags, send the
        /// per-user server request for AllUserIdArray, then set the room flag and save the room
        /// status. Each of the two server calls reports back through its own callback.
        /// </summary>
        private void LockToMuteAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockToMuteAllUsers] isLock : {isLock}");
            // The All id is passed as the target of the single-user message, so one message covers
            // the whole room.
            VRMeetingMultiplayerManager.instance.SendHostControlMuteSingleUserMessage(HostControlDevice.All, isLock);
            UpdateAllIndividualUsersData(HostControlCommand.LockUseMic, isLock);
            SetHostControlIndividualUserMuteRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserMuteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            // The panel reads this room flag to choose between the MuteAll and UnMuteAll buttons
            // on its next call.
            hostControlStatus.IsRoomMute = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataRoomMuteComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Same four steps as the mute handler, using the teleport message, the teleport request
        /// and IsRoomTeleportLock.
        /// </summary>
        private void LockTeleportAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockTeleportAllUsers] isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlLockTeleportSingleUserMessage(HostControlDevice.All, isLock);
            UpdateAllIndividualUsersData(HostControlCommand.LockTeleport, isLock);
            SetHostControlIndividualUserLockTeleportRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockTeleportRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomTeleportLock = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataRoomTeleportComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Same four steps as the mute handler, using the share message, the share request and
        /// IsRoomShareLock.
        /// </summary>
        private void LockToShareAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockToShareAllUsers] isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlLockShareSingleUserMessage(HostControlDevice.All, isLock);
            UpdateAllIndividualUsersData(HostControlCommand.LockShare, isLock);
            SetHostControlIndividualUserLockShareRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockShareRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomShareLock = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataRoomShareComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Seat locking is split. The broadcast and loading indicator are sent first on both paths.
        /// Locking then calls GetTableStatusFromServer and returns, so on that path this method
        /// neither updates per-user data, sends the seat request nor changes IsRoomForceSeat.
        /// Unlocking does all three here.
        /// </summary>
        private void LockToSeatAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockToSeatAllUsers] isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlLockToSeatSingleUserMessage(HostControlDevice.All, isLock);
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockToSeat));
            if (isLock)
            {
                GetTableStatusFromServer(OnGetTableStatusFromServerComplete);
                return;
            }
            // Unlock path only: the same per-user update, request and room-flag save that the
            // other room handlers do.
            UpdateAllIndividualUsersData(HostControlCommand.LockToSeat, isLock);
            SetHostControlIndividualUserLockToSeatRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockToSeatRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomForceSeat = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataRoomForceSeatComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// The camera, drawing, laser, team note and emoji room locks send no multiplayer message.
        /// Each only updates cached per-user data, sends the per-user server request and saves the
        /// room status.
        /// </summary>
        private void LockSnapshotAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockSnapshotAllUsers] isLock : {isLock}");
            UpdateAllIndividualUsersData(HostControlCommand.LockCamera, isLock);
            SetHostControlIndividualUserLockSnapshotRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockSnapshotRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomSnapshotLock = isLock;
            // The loading indicator is raised just before the room status save, after the per-user
            // request has already been sent.
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockCamera));
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataSnapshotComplete, OnSetHostControlStatusDataError);
        }
        
        /// <summary>
        /// Same steps as the snapshot handler, but with no loading indicator.
        /// </summary>
        private void Lock3dDrawingAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::Lock3dDrawingAllUsers] isLock : {isLock}");
            UpdateAllIndividualUsersData(HostControlCommand.LockDrawing, isLock);
            SetHostControlIndividualUserLockDrawingRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockDrawingRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoom3dDrawingLock = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusData3dDrawComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Same steps as the snapshot handler, but with no loading indicator.
        /// </summary>
        private void LockLaserAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockLaserAllUsers] isLock : {isLock}");
            UpdateAllIndividualUsersData(HostControlCommand.LockLaser, isLock);
            SetHostControlIndividualUserLockLaserRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockLaserRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomLaserPenLock = isLock;
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataLaserComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Same steps as the snapshot handler; it raises the team-note loading indicator before
        /// saving.
        /// </summary>
        private void LockTeamNoteAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockTeamNoteAllUsers] isLock : {isLock}");
            UpdateAllIndividualUsersData(HostControlCommand.LockTeamNote, isLock);
            SetHostControlIndividualUserLockTeamNoteRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockTeamNoteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomTeamNoteLock = isLock;
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockTeamNote));
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataTeamNoteComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Same steps as the snapshot handler; it raises the emoji loading indicator before saving.
        /// </summary>
        private void LockEmojiAllUsers(bool isLock)
        {
            Debug.Log($"[{TAG}::LockEmojiAllUsers] isLock : {isLock}");
            UpdateAllIndividualUsersData(HostControlCommand.LockEmoji, isLock);
            SetHostControlIndividualUserLockEmojiRequest(AllUserIdArray, isLock, OnSetHostControlIndividualUserLockEmojiRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }
            hostControlStatus.IsRoomEmojiLock = isLock;
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(true, HostControlCommand.LockEmoji));
            SetHostControlStatusData(hostControlStatus, OnSetHostControlStatusDataEmojiComplete, OnSetHostControlStatusDataError);
        }

        #endregion
        
        #region single player lock
        /// <summary>
        /// Locks or unlocks every feature for one player. One lock-all message goes to clients, the
        /// player's cached data is updated for LockAll, and then nine separate server requests, one
        /// per feature, are issued, each with its own completion callback and none waiting on
        /// another.
        /// </summary>
        private void LockAllToSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockAllToSingleUser] player : {playerId}, isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlLockAllMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockAll, isLock);
            // The per-user request methods take an id array (the room handlers pass
            // AllUserIdArray), so the single id is wrapped once and reused for every request.
            string[] userIdArray = new string[]{playerId};
            SetHostControlIndividualUserLockDrawingRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockDrawingRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockEmojiRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockEmojiRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockLaserRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockLaserRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockShareRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockShareRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockSnapshotRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockSnapshotRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockTeamNoteRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockTeamNoteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserLockTeleportRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockTeleportRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            // Only when locking is the player also sent a specific-seat message, with the
            // arguments 0 and -1, before the seat request; unlocking sends no seat message.
            if (isLock)
            {
                VRMeetingMultiplayerManager.instance.SendHostControlLockToSpecificSeatSingleUserMessage(playerId, 0, -1);
            }
            SetHostControlIndividualUserLockToSeatRequest(userIdArray, isLock, OnSetHostControlIndividualUserLockToSeatRequestComplete, OnSetHostControlIndividualUserLockRequestError);
            SetHostControlIndividualUserMuteRequest(userIdArray, isLock, OnSetHostControlIndividualUserMuteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Mutes or unmutes one player. It broadcasts the mute message and updates that player's
        /// cached data. When the target is the local user, it also drives the local microphone. The
        /// server request is sent in both cases.
        /// </summary>
        private void LockToMuteSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockToMuteSingleUser] player : {playerId}, isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlMuteSingleUserMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockUseMic, isLock);
            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // For the local user, the be-requested event is raised first. Then a mute or
                // unmute event follows, tagged with ForceMuteReason.HostControl as its reason.
                EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(isLock));
                if (isLock)
                {
                    EventBus.TriggerEvent(new Events.LocalMic.LocalMicMuteEvent(Headset.ForceMuteReason.HostControl));
                }
                else
                {
                    EventBus.TriggerEvent(new Events.LocalMic.LocalMicUnmuteEvent(Headset.ForceMuteReason.HostControl));
                }
            }
            else
            {
                // For any other player, the cached per-user status is only logged on this device.
                PrintIndividualUserStatus();
            }
            // The single id is wrapped in a one-element array to fit the array-based request.
            string[] userIdArray = new string[]{playerId};
            SetHostControlIndividualUserMuteRequest(userIdArray, isLock, OnSetHostControlIndividualUserMuteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }
        #endregion
    }
}
