/*
 * Host-control lock handling for one user at a time, on both the host side and the receiving side.
 * Each host-side Lock*SingleUser method broadcasts a multiplayer message, updates the per-user
 * record with UpdateSingleUserData, raises a local event if the target is this client or prints
 * the status table otherwise, and then persists the change with a server request.
 * OnGetTableStatusFromServerComplete turns the table's seat data into seat assignments when
 * seating is forced on the whole room. The OnHostControlBeRequest*Event handlers record the
 * incoming lock with AddLockEventData and pass three lambdas to ProcessBeRequestLock, which picks
 * the self, room-wide or single-other path. The shared state is hostControlStatus (room-wide
 * flags) and individualUserDatas (per-user flags).
 */
using System;
using System.Collections.Generic;
using VRMeeting.Multiplayer;
namespace VRMeeting.HostControl
{
    using UnityEngine;

    /// <summary>
    /// Host Controller.
    /// </summary>
    public partial class HostControlDevice : MonoBehaviour
    {
        #region Private Functions
        /// <summary>
        /// Lock the user who can not use teleport.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        private void LockTeleportSingleUser(string playerId, bool isLock)
        {
            // The log line carries both the target id and the lock direction, so it can be matched
            // against the later server callback logs.
            Debug.Log($"[{TAG}::LockTeleportSingleUser] player : {playerId}, isLock : {isLock}");
            // The broadcast goes out before the local record changes, so other clients are told
            // even if a later step here throws.
            VRMeetingMultiplayerManager.instance.SendHostControlLockTeleportSingleUserMessage(playerId, isLock);
            // The local per-user record is updated at once, not after the server responds, so the
            // host UI shows the new state before the request completes.
            UpdateSingleUserData(playerId, HostControlCommand.LockTeleport, isLock);

            // Compares the target with this client's own profile id. A host locking itself gets
            // the local event directly, because the broadcast above is not fed back through the
            // receiving handlers here.
            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // The second argument is passed as an empty string in this call and in the
                // received-lock path below.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockTeleportEvent(isLock, ""));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // The single id is wrapped in a one-element array because the request takes a list of
            // users. All lock kinds share one error callback,
            // OnSetHostControlIndividualUserLockRequestError.
            SetHostControlIndividualUserLockTeleportRequest(new[] { playerId }, isLock, OnSetHostControlIndividualUserLockTeleportRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Lock the user who can not user Whiteborad.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        private void LockToShareSingleUser(string playerId, bool isLock)
        {
            // Same four-step pattern as LockTeleportSingleUser: broadcast, update record, local
            // event or status print, then server request.
            Debug.Log($"[{TAG}::LockToShareSingleUser] player : {playerId}, isLock : {isLock}");
            VRMeetingMultiplayerManager.instance.SendHostControlLockShareSingleUserMessage(playerId, isLock);
            // Stored under HostControlCommand.LockShare, the same command that the received
            // share-lock handler updates.
            UpdateSingleUserData(playerId, HostControlCommand.LockShare, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // The share lock is persisted with its own completion callback and the shared lock
            // error callback.
            SetHostControlIndividualUserLockShareRequest(new[] { playerId }, isLock, OnSetHostControlIndividualUserLockShareRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Lock the users to be seated.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        private void LockToSeatSingleUser(string playerId, bool isLock)
        {
            // Seat locking breaks the usual pattern: the message is sent inside each branch, and
            // which message is chosen depends on both the target and the lock direction.
            Debug.Log($"[{TAG}::LockToSeatSingleUser] player : {playerId}, isLock : {isLock}");
            // The record is updated before any message is sent, unlike the other Lock*SingleUser
            // methods, where the broadcast comes first.
            UpdateSingleUserData(playerId, HostControlCommand.LockToSeat, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // For self, the plain lock-to-seat message carries isLock in both directions.
                VRMeetingMultiplayerManager.instance.SendHostControlLockToSeatSingleUserMessage(playerId, isLock);
                // When this client locks itself, a lock raises the specific-seat event and an
                // unlock raises the generic lock-to-seat event.
                if (isLock)
                {
                    // The arguments 0 and -1 match the values that
                    // OnGetTableStatusFromServerComplete sends when it has no seat index to hand
                    // out, so no particular seat is named here.
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockToSpecificSeatEvent(isLock, 0, -1));
                }
                else
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockToSeatEvent(isLock));
                }
            }
            else
            {
                // For another user, a lock goes out as a specific-seat message with seat -1, and
                // an unlock goes out as the plain lock-to-seat message with false.
                if (isLock)
                {
                    VRMeetingMultiplayerManager.instance.SendHostControlLockToSpecificSeatSingleUserMessage(playerId, 0, -1);
                }
                else
                {
                    VRMeetingMultiplayerManager.instance.SendHostControlLockToSeatSingleUserMessage(playerId, isLock);
                }
                // The status table is printed only for other users, the same as in the other lock
                // methods.
                PrintIndividualUserStatus();
            }

            // Persisted under the LockToSeat request for the one target, whatever message variant
            // was sent above.
            SetHostControlIndividualUserLockToSeatRequest(new[] { playerId }, isLock, OnSetHostControlIndividualUserLockToSeatRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Lock the user who can not use snapshot.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        private void LockSnapshotSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockSnapshotSingleUser] player : {playerId}, isLock : {isLock}");
            // The message is a room message that is still addressed to one playerId, and the
            // record is stored under HostControlCommand.LockCamera.
            VRMeetingMultiplayerManager.instance.SendHostControlLockSnapshotRoomMessage(playerId, isLock);
            // LockCamera is the command key for the snapshot lock, so reads of this record
            // elsewhere must use LockCamera and not a snapshot-named key.
            UpdateSingleUserData(playerId, HostControlCommand.LockCamera, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockSnapshotEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // Persisted with the snapshot completion callback, even though the record key above is
            // LockCamera.
            SetHostControlIndividualUserLockSnapshotRequest(new[] { playerId }, isLock, OnSetHostControlIndividualUserLockSnapshotRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Locks the 3D drawing single user.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        /// <param name="isLock">If set to <c>true</c> is lock.</param>
        private void Lock3dDrawingSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::Lock3dDrawingSingleUser] player : {playerId}, isLock : {isLock}");
            // A room-named message addressed to one player, as in LockSnapshotSingleUser. The
            // record is stored under HostControlCommand.LockDrawing.
            VRMeetingMultiplayerManager.instance.SendHostControlLock3dDrawRoomMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockDrawing, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLock3dDrawingEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // An explicit string[] is used here, where the teleport method uses an implicitly
            // typed array; both build the same one-element array.
            SetHostControlIndividualUserLockDrawingRequest(new string[] { playerId }, isLock, OnSetHostControlIndividualUserLockDrawingRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Locks the laser single user.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        /// <param name="isLock">If set to <c>true</c> is lock.</param>
        private void LockLaserSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockLaserSingleUser] player : {playerId}, isLock : {isLock}");
            // Same pattern as the other lock methods, keyed by HostControlCommand.LockLaser.
            VRMeetingMultiplayerManager.instance.SendHostControlLockLaserRoomMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockLaser, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockLaserEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // Persisted with the laser completion callback and the shared lock error callback.
            SetHostControlIndividualUserLockLaserRequest(new[] { playerId }, isLock, OnSetHostControlIndividualUserLockLaserRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Locks the team note single user.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        /// <param name="isLock">If set to <c>true</c> is lock.</param>
        private void LockTeamNoteSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockTeamNoteSingleUser] player : {playerId}, isLock : {isLock}");
            // Same pattern, keyed by HostControlCommand.LockTeamNote.
            VRMeetingMultiplayerManager.instance.SendHostControlLockTeamNoteRoomMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockTeamNote, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockTeamNoteEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // The team-note request uses its own completion callback and the shared error
            // callback.
            SetHostControlIndividualUserLockTeamNoteRequest(new string[] { playerId }, isLock, OnSetHostControlIndividualUserLockTeamNoteRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Locks the emoji single user.
        /// </summary>
        /// <param name="playerId">User ID.</param>
        /// <param name="isLock">If set to <c>true</c> is lock.</param>
        private void LockEmojiSingleUser(string playerId, bool isLock)
        {
            Debug.Log($"[{TAG}::LockEmojiSingleUser] player : {playerId}, isLock : {isLock}");
            // Same pattern, keyed by HostControlCommand.LockEmoji.
            VRMeetingMultiplayerManager.instance.SendHostControlLockEmojiRoomMessage(playerId, isLock);
            UpdateSingleUserData(playerId, HostControlCommand.LockEmoji, isLock);

            if (playerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockEmojiEvent(isLock));
            }
            else
            {
                PrintIndividualUserStatus();
            }

            // The emoji request persists the lock for this one id.
            SetHostControlIndividualUserLockEmojiRequest(new string[] { playerId }, isLock, OnSetHostControlIndividualUserLockEmojiRequestComplete, OnSetHostControlIndividualUserLockRequestError);
        }

        /// <summary>
        /// Ons the get table status from server complete.
        /// </summary>
        /// <param name="inTablesData">In tables data.</param>
        /// <param name="inCode">In code.</param>
        private void OnGetTableStatusFromServerComplete(Table.TableData[] inTablesData, Table.TableRequestCallbackDef.TableSharingControlCode inCode)
        {
            // Runs when the table-status query returns. It assigns seats to online non-host users,
            // then forces seating room-wide in both the local data and on the server.
            Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] Return code : {inCode}");

            // Only the first table in the array is used, and only when the array is non-empty, its
            // first entry is non-null and the code is tableInfo_succ. Any other outcome, including
            // a null array, takes the fallback branch below.
            if ((inTablesData is not null) && (inTablesData.Length > 0) && (inTablesData[0] is not null) && (inCode == Table.TableRequestCallbackDef.TableSharingControlCode.tableInfo_succ))
            {
                // assignedIds collects users who already sit somewhere. candidateEmptySeatIndex
                // collects free seat indices in ascending order, which is the order they are
                // handed out.
                List<string> assignedIds = new List<string>();
                List<int> candidateEmptySeatIndex = new List<int>();

                assignedIds.Clear();
                candidateEmptySeatIndex.Clear();

                // If there is no local table or seat array, no seats are collected. Every non-host
                // user then falls into the -1 path below, because assignedIds and the candidate
                // list both stay empty.
                if (Table.TableDevice.CurrentTable != null && Table.TableDevice.CurrentTable.Seats is not null)
                {
                    // The loop walks the server's seat list, not the local seat array, so the
                    // server decides which seats are occupied.
                    for (int i = 0; i < inTablesData[0].seatsList.Count; i++)
                    {
                        // A seat with a non-empty occupiedUserId counts as taken by that user,
                        // even if the local seat at that index is missing.
                        if (!string.IsNullOrEmpty(inTablesData[0].seatsList[i].occupiedUserId))
                        {
                            assignedIds.Add(inTablesData[0].seatsList[i].occupiedUserId);
                            Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] seat i : {i} occuppied by id : {inTablesData[0].seatsList[i].occupiedUserId}");
                        }
                        else
                        {
                            // A free server seat becomes a candidate only if the same index exists
                            // in the local seat array and holds a non-null seat. Indices past the
                            // local array's length are dropped.
                            if ((i < Table.TableDevice.CurrentTable.Seats.Length) && (Table.TableDevice.CurrentTable.Seats[i] != null))
                            {
                                // Seats that are marked as not lockable, or that are occupied by
                                // others according to the local view, are also excluded, even
                                // though the server lists them as free.
                                if (Table.TableDevice.CurrentTable.Seats[i].CanNotBeHostControlLocked || Table.TableDevice.CurrentTable.Seats[i].IsOccupiedByOthers)
                                {
                                    Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] Seat index: {i} CanNotBeHostControlLocked, so we don't collect this seat.");
                                }
                                else
                                {
                                    Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] Collect seat index: {i} into candidate.");
                                    candidateEmptySeatIndex.Add(i);
                                }
                            }
                        }

                    }
                }

                // Each online user receives exactly one seat message, except the host, who is
                // skipped.
                var users = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                for (int i = 0, max = users.Length; i < max; i++)
                {
                    if (users[i].IsHost)
                    {
                        Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] Skip host user :{users[i].Profile.Id}");
                        continue;
                    }

                    // Users who already occupy a seat are not moved. They are sent seat -1, the
                    // same value that LockToSeatSingleUser sends.
                    if (assignedIds.Contains(users[i].Profile.Id))
                    {
                        Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] user :{users[i].Profile.Id} has seat, just inform him to sit down");
                        VRMeetingMultiplayerManager.instance.SendHostControlLockToSpecificSeatSingleUserMessage(users[i].Profile.Id, 0, -1);
                    }
                    else if (candidateEmptySeatIndex.Count > 0)
                    {
                        // Free seats are given out first-in, first-out. For example, with server
                        // seats [user A, free, free but not lockable, free] and online users host,
                        // A, B, C, D: A gets -1, B gets seat 1, C gets seat 3, and D gets -1.
                        int seatIndex = candidateEmptySeatIndex[0];
                        candidateEmptySeatIndex.RemoveAt(0);
                        Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] Ask user :{users[i].Profile.Id} to seat :{seatIndex}");
                        VRMeetingMultiplayerManager.instance.SendHostControlLockToSpecificSeatSingleUserMessage(users[i].Profile.Id, 0, seatIndex);
                    }
                    else
                    {
                        // When the free seats run out, the remaining users still get the seat
                        // message, with -1 in place of a seat index.
                        Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] no empty seat, ask user :{users[i].Profile.Id} to sit down");
                        VRMeetingMultiplayerManager.instance.SendHostControlLockToSpecificSeatSingleUserMessage(users[i].Profile.Id, 0, -1);
                    }
                }
            }
            else
            {
                Debug.Log($"[{TAG}::OnGetTableStatusFromServerComplete] no table, just ask all user to sit down");
                // Without usable table data, a single message addressed to All carries the plain
                // lock-to-seat flag.
                VRMeetingMultiplayerManager.instance.SendHostControlLockToSeatSingleUserMessage(All, true);
            }

            // From here on the code runs on both branches. Every individual record is set to
            // LockToSeat true and persisted for AllUserIdArray, whatever seat each user was given.
            UpdateAllIndividualUsersData(HostControlCommand.LockToSeat, true);
            SetHostControlIndividualUserLockToSeatRequest(AllUserIdArray, true, OnSetHostControlIndividualUserLockToSeatRequestComplete, OnSetHostControlIndividualUserLockRequestError);

            // hostControlStatus is created lazily here and in ProcessBeRequestLock, because it can
            // still be null when this callback arrives.
            if (this.hostControlStatus is null)
            {
                this.hostControlStatus = new HostControlStatusData();
            }

            // The room-wide force-seat flag is set to true and written to the server together with
            // the rest of the current status object.
            this.hostControlStatus.IsRoomForceSeat = true;
            SetHostControlStatusData(this.hostControlStatus, OnSetHostControlStatusDataRoomForceSeatComplete, OnSetHostControlStatusDataError);
        }

        /// <summary>
        /// Ons the HostControl Ui trigger assign co host single user event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlUiTriggerAssignCoHostSingleUserEvent(Events.HostControl.HostControlUiTriggerAssignCoHostSingleUserEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlUiTriggerAssignCoHostSingleUserEvent]");

            // Assigning a co-host needs the current meeting room's AuthenticationCode. Without
            // session or room data the request is dropped silently, with no event or log beyond
            // the entry line.
            if ((VRMeetingDataManager.instance.SessionData == null) || (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData is null))
            {
                return;
            }

            // The target player id comes from the UI event, and the room's authentication code is
            // sent with it.
            VRMeetingMultiplayerManager.instance.SendHostControlAssignCoHostMessage(inEvent.PlayerId, VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode);
        }

        /// <summary>
        /// Ons the HostControl Ui trigger unassign co host single user event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlUiTriggerUnAssignCoHostSingleUserEvent(Events.HostControl.HostControlUiTriggerUnAssignCoHostSingleUserEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnHostControlUiTriggerUnAssignCoHostSingleUserEvent]");
            // Unassigning does not check session or room data, because no authentication code is
            // sent.
            VRMeetingMultiplayerManager.instance.SendHostControlUnAssignCoHostMessage(inEvent.PlayerId);
        }

        /// <summary>
        /// Ons the check host code request event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnCheckHostCodeRequestEvent(Events.HostControl.PDSHostControlCheckHostCodeEvent inEvent)
        {
            // These local functions capture nothing from the enclosing event. They turn the raw
            // request result into a boolean result event.
            void OnCheckHostCodeRequestSucc(string inData)
            {
                Debug.Log($"[{TAG}::OnCheckHostCodeRequestSucc] data:{inData}");
                // Success means the response text is exactly "true"; the comparison is ordinal and
                // case-sensitive. Any other text, such as "True" or "false", gives a false result.
                CommonComponent.EventBus.TriggerEvent(new Events.HostControl.PDSHostControlCheckHostCodeResultEvent(inData.Equals("true")));
            }

            // A failed request is reported as a false result, so listeners see the same event type
            // on both paths.
            void OnCheckHostCodeRequestFailed(string inError)
            {
                Debug.LogError($"[{TAG}::OnCheckHostCodeRequestFailed] error:{inError}");
                CommonComponent.EventBus.TriggerEvent(new Events.HostControl.PDSHostControlCheckHostCodeResultEvent(false));
            }

            Debug.Log($"[{TAG}::OnCheckHostCodeRequestEvent][Start] hostCode : {inEvent.hostCode}");
            // The host code is passed through unchanged to CheckHostCodeRequest.
            CheckHostCodeRequest(inEvent.hostCode, OnCheckHostCodeRequestSucc, OnCheckHostCodeRequestFailed);
            Debug.Log($"[{TAG}::OnCheckHostCodeRequestEvent][Leave]");
        }

        /// <summary>
        /// Shared router for received lock messages. lockSelfAction applies the lock to this
        /// client, lockAllAction sets the room-wide flag, and lockOthersAction updates one other
        /// user's record by id. Host clients never apply locks to themselves.
        /// </summary>
        private void ProcessBeRequestLock(string senderUserId, string targetUserId, Action lockSelfAction, Action lockAllAction, Action<string> lockOthersAction)
        {
            Debug.Log($"[{TAG}::ProcessBeRequestLock][Enter] sender user : {senderUserId}, target user : {targetUserId}");

            // A message aimed directly at this client takes the self path only. The room flags and
            // other users' records are left unchanged.
            if (targetUserId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // Lock self
                if ((VRMeetingDataManager.instance.SessionData == null) || (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData is null) || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                {
                    // Missing session or room data is treated the same as being host: nothing is
                    // applied, and the per-user UI event below is not raised either.
                    Debug.Log($"[{TAG}::ProcessBeRequestLock] self is host, no need to lock");
                }
                else
                {
                    // The self lambdas write this client's own record first, so the UI event that
                    // follows shows the new value.
                    lockSelfAction.Invoke();
                    // The per-user UI is refreshed only when a lock was actually applied to this
                    // client.
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlUpdateUiIndUserEvent(this.individualUserDatas));
                }
            }
            else
            {
                // Lock others
                if (All == targetUserId)
                {
                    // On a room-wide message, a non-host client locks itself first. A host skips
                    // this step but still updates the room flag and the records below.
                    if ((VRMeetingDataManager.instance.SessionData == null) || (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData is null) || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                    {
                        Debug.Log($"[{TAG}::ProcessBeRequestLock] self is host, no need to lock");
                    }
                    else
                    {
                        lockSelfAction.Invoke();
                    }

                    // The lockAllAction lambdas write straight into hostControlStatus, so it must
                    // exist before they run.
                    if (this.hostControlStatus is null)
                    {
                        this.hostControlStatus = new HostControlStatusData();
                    }

                    // The room flag changes before the room-scale UI event is raised, so the UI
                    // reads the updated status.
                    lockAllAction.Invoke();
                    // Update _hotsControlStatus to ui
                    Debug.Log($"[{TAG}::ProcessBeRequestLock] request UI to update");
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlUpdateUiRoomScaleBtnStatusEvent(hostControlStatus));

                    Debug.Log($"[{TAG}::ProcessBeRequestLock] try to update internal data, sender : {senderUserId}");
                    // Every online user except the sender gets a per-user record update. This
                    // includes this client when it is not the sender, so a non-host client's own
                    // record is written both here and in lockSelfAction, with the same value.
                    var allOnlineUserCount = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length;
                    for (int i = 0; i < allOnlineUserCount; i++)
                    {
                        var targetId = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i].Profile.Id;
                        // The sender is excluded by id, so the record of the host who issued the
                        // lock is left as it was.
                        if (senderUserId != targetId)
                        {
                            lockOthersAction.Invoke(targetId);
                        }
                    }
                }
                else
                {
                    // A message aimed at one other user only updates that user's record on this
                    // client. No room flag changes.
                    lockOthersAction.Invoke(targetUserId);
                }
                // After either other-user path, the status table is printed and the per-user UI is
                // refreshed with individualUserDatas.
                PrintIndividualUserStatus();

                // Update _individualUserDatas to ui
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlUpdateUiIndUserEvent(this.individualUserDatas));
            }

            // Logged on every path, including when the self path did nothing.
            Debug.Log($"[{TAG}::ProcessBeRequestLock][Leave]");
        }

        /// <summary>
        /// Ons the HostControl be request mute event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlBeRequestMuteEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestMuteEvent inEvent)
        {
            // Mic locks use the shared router, with the mute flag carried as the lock value.
            Debug.Log($"[{TAG}::OnHostControlBeRequestMuteEvent][Enter]");
            // The event is recorded before routing, so it is kept even when the router applies
            // nothing, for example on a host client.
            AddLockEventData(HostControlCommand.LockUseMic, inEvent.Mute, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId,
                inEvent.SlaveUserId,
            lockSelfAction: () =>
            {
                // The lambdas capture inEvent, so each action reads the Mute value from this one
                // message.
                Debug.Log($"[{TAG}::OnHostControlBeRequestMuteEvent] lock self, mute : {inEvent.Mute}");

                var selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                // The record is updated before the mute events are raised, so handlers of those
                // events see the new record.
                UpdateSingleUserData(selfUserId, HostControlCommand.LockUseMic, inEvent.Mute);

                // Mute user
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToMuteEvent(inEvent.Mute));
                // Besides the host-control mute event, the local mic is muted or unmuted under the
                // HostControlBecomeMute flag, so an unmute here uses that same flag.
                if (inEvent.Mute)
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.LocalMic.LocalMicMuteEvent(MuteFlag.HostControlBecomeMute));
                }
                else
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.LocalMic.LocalMicUnmuteEvent(MuteFlag.HostControlBecomeMute));
                }
            },
            lockAllAction: () =>
            {
                // Room-wide mute sets IsRoomMute; hostControlStatus was created by the router if
                // it was null.
                Debug.Log($"[{TAG}::OnHostControlBeRequestMuteEvent] lock all users : {inEvent.Mute}");
                this.hostControlStatus.IsRoomMute = inEvent.Mute;
            },
            lockOthersAction: (string userId) =>
            {
                // Other users are only marked in this client's records; the mic events are raised
                // only in the self path.
                Debug.Log($"[{TAG}::OnHostControlBeRequestMuteEvent] update user : {userId} to mute : {inEvent.Mute}");
                UpdateSingleUserData(userId, HostControlCommand.LockUseMic, inEvent.Mute);
            });

            Debug.Log($"[{TAG}::OnHostControlBeRequestMuteEvent][Leave]");
        }

        /// <summary>
        /// Ons the HostControl be request lock teleport event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlBeRequestLockTeleportEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockTeleportEvent inEvent)
        {
            // Teleport locks follow the same three-way routing as the mute handler.
            Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent][Enter]");
            // Recorded under LockTeleport before routing, whatever the router then applies.
            AddLockEventData(HostControlCommand.LockTeleport, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId,
                inEvent.SlaveUserId,
            lockSelfAction: () =>
            {
                // For self, the record is updated and then the teleport lock event is raised with
                // an empty second argument, matching the host-side call.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent] lock self, Lock : {inEvent.Lock}");

                var selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                UpdateSingleUserData(selfUserId, HostControlCommand.LockTeleport, inEvent.Lock);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockTeleportEvent(inEvent.Lock, ""));
            },
            lockAllAction: () =>
            {
                // Room-wide teleport lock sets IsRoomTeleportLock.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent] lock all users : {inEvent.Lock}");
                this.hostControlStatus.IsRoomTeleportLock = inEvent.Lock;
            },
            lockOthersAction: (string userId) =>
            {
                // Per-user record update only; no event is raised for other users.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent] update user : {userId} to lock teleport : {inEvent.Lock}");
                UpdateSingleUserData(userId, HostControlCommand.LockTeleport, inEvent.Lock);
            });

            Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent][Leave]");
        }

        /// <summary>
        /// Ons the HostControl be request lock share event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlBeRequestLockShareEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockShareEvent inEvent)
        {
            // Share locks are routed the same way and keyed by HostControlCommand.LockShare.
            Debug.Log($"[{TAG}::OnHostControlBeRequestLockShareEvent][Enter]");
            AddLockEventData(HostControlCommand.LockShare, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId,
                inEvent.SlaveUserId,
            lockSelfAction: () =>
            {
                // For self, the record is updated and then the share lock event is raised.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockShareEvent] lock self, Lock : {inEvent.Lock}");

                var selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                UpdateSingleUserData(selfUserId, HostControlCommand.LockShare, inEvent.Lock);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent(inEvent.Lock));
            },
            lockAllAction: () =>
            {
                // Room-wide share lock sets IsRoomShareLock.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockShareEvent] lock all users : {inEvent.Lock}");
                this.hostControlStatus.IsRoomShareLock = inEvent.Lock;
            },
            lockOthersAction: (string userId) =>
            {
                // Updates only the named user's LockShare record.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockShareEvent] update user : {userId} to lock share : {inEvent.Lock}");
                UpdateSingleUserData(userId, HostControlCommand.LockShare, inEvent.Lock);
            });

            Debug.Log($"[{TAG}::OnHostControlBeRequestLockShareEvent][Leave]");
        }

        /// <summary>
        /// Ons the HostControl be request lock to seat event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlBeRequestLockToSeatEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockToSeatEvent inEvent)
        {
            // Seat locks received from the network are routed like the others and keyed by
            // LockToSeat.
            Debug.Log($"[{TAG}::OnHostControlBeRequestLockToSeatEvent][Enter]");
            AddLockEventData(HostControlCommand.LockToSeat, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId,
                inEvent.SlaveUserId,
            lockSelfAction: () =>
            {
                // Unlike the host's own self-lock in LockToSeatSingleUser, the self path here
                // always raises the generic lock-to-seat event, never the specific-seat event.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockToSeatEvent] lock self, Lock : {inEvent.Lock}");

                var selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                UpdateSingleUserData(selfUserId, HostControlCommand.LockToSeat, inEvent.Lock);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockToSeatEvent(inEvent.Lock));
            },
            lockAllAction: () =>
            {
                // Room-wide seat lock sets IsRoomForceSeat, the same flag that
                // OnGetTableStatusFromServerComplete sets on the host.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockToSeatEvent] lock all users : {inEvent.Lock}");
                this.hostControlStatus.IsRoomForceSeat = inEvent.Lock;
            },
            lockOthersAction: (string userId) =>
            {
                // Updates only the named user's LockToSeat record.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockToSeatEvent] update user : {userId} to lock to seat : {inEvent.Lock}");
                UpdateSingleUserData(userId, HostControlCommand.LockToSeat, inEvent.Lock);
            });

            Debug.Log($"[{TAG}::OnHostControlBeRequestLockToSeatEvent][Leave]");
        }

        /// <summary>
        /// Ons the HostControl be request lock laser event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnHostControlBeRequestLockLaserEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockLaserEvent inEvent)
        {
            // Laser locks are routed the same way and keyed by HostControlCommand.LockLaser.
            Debug.Log($"[{TAG}::OnHostControlBeRequestLockLaserEvent][Enter]");
            AddLockEventData(HostControlCommand.LockLaser, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId,
                inEvent.SlaveUserId,
            lockSelfAction: () =>
            {
                // For self, the record is updated and then the laser lock event is raised.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockLaserEvent] lock self, Lock : {inEvent.Lock}");

                var selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                UpdateSingleUserData(selfUserId, HostControlCommand.LockLaser, inEvent.Lock);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockLaserEvent(inEvent.Lock));
            },
            lockAllAction: () =>
            {
                // Room-wide laser lock sets IsRoomLaserPenLock.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent] lock all users : {inEvent.Lock}");
                this.hostControlStatus.IsRoomLaserPenLock = inEvent.Lock;
            },
            lockOthersAction: (string userId) =>
            {
                // Updates only the named user's LockLaser record.
                Debug.Log($"[{TAG}::OnHostControlBeRequestLockTeleportEvent] update user : {userId} to lock laser : {inEvent.Lock}");
                UpdateSingleUserData(userId, HostControlCommand.LockLaser, inEvent.Lock);
            });

            Debug.Log($"[{TAG}::OnHostControlBeRequestLockLaserEvent][Leave]");
        }
        #endregion
    }
}
