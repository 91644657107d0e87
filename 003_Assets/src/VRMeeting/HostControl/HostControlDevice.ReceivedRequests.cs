/*
 * Handles host-control requests that arrive from other players, and UI queries for lock state, on
 * this part of HostControlDevice. Each feature-lock handler first records the request with
 * AddLockEventData. It then passes ProcessBeRequestLock three callbacks: one for the local user,
 * one for the whole room and one for another single user. These callbacks update hostControlStatus
 * or individualUserDatas, and the local-user callback also raises local EventBus events. Co-host
 * assignment and removal flip the local host flag, republish player info, and lift or reapply
 * locks on the local user. The UI handlers answer from hostControlStatus, individualUserDatas and
 * joinRoomUserIds, except the status query, which goes through GetHostControlStatusData and its
 * two callbacks.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.HostControl;
using VRMeeting.Multiplayer;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Handles a remote request to lock or unlock 3D drawing, using
        /// HostControlCommand.LockDrawing for stored data and IsRoom3dDrawingLock for the room
        /// flag.
        /// </summary>
        void OnHostControlBeRequestLock3dDrawEvent(VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLock3dDrawEvent][Enter] lock :" + inEvent.Lock);

            // The request is recorded before ProcessBeRequestLock runs, so it is stored whichever
            // of the three callbacks is later chosen.
            AddLockEventData(HostControlCommand.LockDrawing, inEvent.Lock, inEvent.SlaveUserId);

            // The lambdas are passed in a fixed order: the self callback, the room callback, and
            // the single-user callback that takes a user id. The choice between them is made
            // inside ProcessBeRequestLock from the sender id and SlaveUserId. The team note,
            // snapshot, emoji and lock-all handlers repeat this same shape.
            ProcessBeRequestLock(
                inEvent.senderPlayerId
                , inEvent.SlaveUserId
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLock3dDrawEvent] lock self, Lock : " + inEvent.Lock);
                    var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    // The local entry is updated before the event is raised, so the stored state
                    // already holds the new value when listeners run.
                    UpdateSingleUserData(myUserId, HostControlCommand.LockDrawing, inEvent.Lock);
                    EventBus.TriggerEvent<HostControlBeRequestedToLock3dDrawingEvent>(new HostControlBeRequestedToLock3dDrawingEvent(inEvent.Lock));
                }
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLock3dDrawEvent] lock all users : " + inEvent.Lock);
                    // Only the room-wide flag changes in this callback; per-user entries in
                    // individualUserDatas are left as they were.
                    hostControlStatus.IsRoom3dDrawingLock = inEvent.Lock;
                }
                , (string userId) =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLock3dDrawEvent] update user : " + userId + " to lock drawing : " + inEvent.Lock);
                    // For another user no EventBus event is raised here; only that user's stored
                    // entry changes.
                    UpdateSingleUserData(userId, HostControlCommand.LockDrawing, inEvent.Lock);
                }
            );

            Debug.Log("[" + TAG + "::OnHostControlBeRequestLock3dDrawEvent][Leave]");
        }

        /// <summary>
        /// Same flow as the 3D drawing handler, mapped to HostControlCommand.LockTeamNote,
        /// IsRoomTeamNoteLock and the team note lock event.
        /// </summary>
        void OnHostControlBeRequestLockTeamNoteEvent(VRMeetingMultiplayerHostControlBeRequestLockTeamNoteEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockTeamNoteEvent][Enter] lock : " + inEvent.Lock);

            AddLockEventData(HostControlCommand.LockTeamNote, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId
                , inEvent.SlaveUserId
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockTeamNoteEvent] lock self, Lock : " + inEvent.Lock);
                    var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    UpdateSingleUserData(myUserId, HostControlCommand.LockTeamNote, inEvent.Lock);
                    EventBus.TriggerEvent<HostControlBeRequestedToLockTeamNoteEvent>(new HostControlBeRequestedToLockTeamNoteEvent(inEvent.Lock));
                }
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockTeamNoteEvent] lock all users : " + inEvent.Lock);
                    hostControlStatus.IsRoomTeamNoteLock = inEvent.Lock;
                }
                , (string userId) =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockTeamNoteEvent] update user : " + userId + " to lock team note : " + inEvent.Lock);
                    UpdateSingleUserData(userId, HostControlCommand.LockTeamNote, inEvent.Lock);
                }
            );

            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockTeamNoteEvent][Leave]");
        }

        /// <summary>
        /// Same flow as the 3D drawing handler. Note that the stored command is
        /// HostControlCommand.LockCamera, while the room flag is IsRoomSnapshotLock and the local
        /// event is the snapshot lock event.
        /// </summary>
        void OnHostControlBeRequestLockSnapshotEvent(VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockSnapshotEvent][Enter] lock : " + inEvent.Lock);

            AddLockEventData(HostControlCommand.LockCamera, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId
                , inEvent.SlaveUserId
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockSnapshotEvent] lock self, Lock : " + inEvent.Lock);
                    var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    UpdateSingleUserData(myUserId, HostControlCommand.LockCamera, inEvent.Lock);
                    EventBus.TriggerEvent<HostControlBeRequestedToLockSnapshotEvent>(new HostControlBeRequestedToLockSnapshotEvent(inEvent.Lock));
                }
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockSnapshotEvent] lock all users : " + inEvent.Lock);
                    hostControlStatus.IsRoomSnapshotLock = inEvent.Lock;
                }
                , (string userId) =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockSnapshotEvent] update user : " + userId + " to lock snapshot : " + inEvent.Lock);
                    UpdateSingleUserData(userId, HostControlCommand.LockCamera, inEvent.Lock);
                }
            );

            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockSnapshotEvent][Leave]");
        }

        /// <summary>
        /// Same flow as the 3D drawing handler, mapped to HostControlCommand.LockEmoji,
        /// IsRoomEmojiLock and the emoji lock event.
        /// </summary>
        void OnHostControlBeRequestLockEmojiEvent(VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockEmojiEvent][Enter] lock : " + inEvent.Lock);

            AddLockEventData(HostControlCommand.LockEmoji, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId
                , inEvent.SlaveUserId
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockEmojiEvent] lock self, Lock : " + inEvent.Lock);
                    var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    UpdateSingleUserData(myUserId, HostControlCommand.LockEmoji, inEvent.Lock);
                    EventBus.TriggerEvent<HostControlBeRequestedToLockEmojiEvent>(new HostControlBeRequestedToLockEmojiEvent(inEvent.Lock));
                }
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockEmojiEvent] lock all users : " + inEvent.Lock);
                    hostControlStatus.IsRoomEmojiLock = inEvent.Lock;
                }
                , (string userId) =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockEmojiEvent] update user : " + userId + " to lock snapshot : " + inEvent.Lock);
                    UpdateSingleUserData(userId, HostControlCommand.LockEmoji, inEvent.Lock);
                }
            );

            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockEmojiEvent][Leave]");
        }

        /// <summary>
        /// Applies one Lock value to every controllable feature at once, stored under
        /// HostControlCommand.LockAll rather than as separate per-feature commands.
        /// </summary>
        void OnHostControlBeRequestLockAllEvent(VRMeetingMultiplayerHostControlBeRequestLockAllEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockAllEvent][Enter]");

            AddLockEventData(HostControlCommand.LockAll, inEvent.Lock, inEvent.SlaveUserId);

            ProcessBeRequestLock(
                inEvent.senderPlayerId
                , inEvent.SlaveUserId
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockAllEvent] lock self, lock all : " + inEvent.Lock);
                    var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    UpdateSingleUserData(myUserId, HostControlCommand.LockAll, inEvent.Lock);
                    // The mute event is raised first, then the local microphone is muted or
                    // unmuted according to inEvent.Lock, and then each feature lock event follows.
                    EventBus.TriggerEvent<HostControlBeRequestedToMuteEvent>(new HostControlBeRequestedToMuteEvent(inEvent.Lock));

                    if (inEvent.Lock)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.LocalMic.LocalMicMuteEvent(32));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.LocalMic.LocalMicUnmuteEvent(32));
                    }

                    // Every per-feature lock event receives the same Lock value, so each feature
                    // follows the lock-all state. The teleport event alone takes a second
                    // argument, passed as string.Empty.
                    EventBus.TriggerEvent<HostControlBeRequestedToLockTeleportEvent>(new HostControlBeRequestedToLockTeleportEvent(inEvent.Lock, string.Empty));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockShareEvent>(new HostControlBeRequestedToLockShareEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockToSeatEvent>(new HostControlBeRequestedToLockToSeatEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockLaserEvent>(new HostControlBeRequestedToLockLaserEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLock3dDrawingEvent>(new HostControlBeRequestedToLock3dDrawingEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockTeamNoteEvent>(new HostControlBeRequestedToLockTeamNoteEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockSnapshotEvent>(new HostControlBeRequestedToLockSnapshotEvent(inEvent.Lock));
                    EventBus.TriggerEvent<HostControlBeRequestedToLockEmojiEvent>(new HostControlBeRequestedToLockEmojiEvent(inEvent.Lock));
                }
                , () =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockAllEvent] lock all users : " + inEvent.Lock);
                    // Unlike the single-feature handlers, the room-wide change goes through
                    // SetRoomLockAll instead of assigning one flag.
                    hostControlStatus.SetRoomLockAll(inEvent.Lock);
                }
                , (string userId) =>
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockAllEvent] update user : " + userId + " to lock all : " + inEvent.Lock);
                    UpdateSingleUserData(userId, HostControlCommand.LockAll, inEvent.Lock);
                }
            );

            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockAllEvent][Leave]");
        }

        /// <summary>
        /// Handles a request to lock a specific user to a given table and seat. Only the local user
        /// acts on it, and only when that user is not host.
        /// </summary>
        void OnHostControlBeRequestLockToSpecificSeatEvent(VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent inEvent)
        {
            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log("[" + TAG + "::OnHostControlBeRequestLockToSpecificSeatEvent] self user : " + myUserId + ", target user : " + inEvent.SlaveUserId);
            // A request aimed at any other user is ignored entirely here: nothing is recorded and
            // no state changes.
            if (inEvent.SlaveUserId == myUserId)
            {
                // Recorded before the host check, so a request that is then ignored still appears
                // in the lock event data.
                AddLockEventData(HostControlCommand.LockToSeat, true, inEvent.SlaveUserId);

                // A missing session or missing room data is treated the same as being host: the
                // method returns before any user data is updated or any event is raised.
                if (VRMeetingDataManager.instance.SessionData == null
                    || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null
                    || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                {
                    Debug.Log("[" + TAG + "::OnHostControlBeRequestLockToSpecificSeatEvent] Another host sent request to lock host, ignore it");
                    return;
                }

                UpdateSingleUserData(myUserId, HostControlCommand.LockToSeat, true);
                Debug.Log("[" + TAG + "::OnHostControlBeRequestLockToSpecificSeatEvent] User : " + myUserId + " tries to teleport to occuppy seat : " + inEvent.SeatIndex);
                // The table and seat indices are forwarded unchanged. The lock flag is always
                // true, because this handler only ever locks.
                EventBus.TriggerEvent<HostControlBeRequestedToLockToSpecificSeatEvent>(new HostControlBeRequestedToLockToSpecificSeatEvent(true, inEvent.TableIndex, inEvent.SeatIndex));
            }
        }

        /// <summary>
        /// Makes the local user a co-host using the host code carried by the event.
        /// </summary>
        void OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeAssignedCoHostEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent]");

            // These null checks protect AssignSelfToHost, which dereferences
            // SessionData.CurrentMeetingRoomData without checking it.
            if (VRMeetingDataManager.instance.SessionData == null
                || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null)
            {
                return;
            }

            AssignSelfToHost(inEvent.HostCode);
            // Raised only after host state is stored and the local user's locks have been
            // released.
            EventBus.TriggerEvent<HostControlBeAssignedAsHostEvent>(new HostControlBeAssignedAsHostEvent());
        }

        /// <summary>
        /// Marks the local user as host, stores hostCode as the room's AuthenticationCode, and
        /// lifts every lock that currently applies to the local user.
        /// </summary>
        void AssignSelfToHost(string hostCode)
        {
            Debug.Log("[" + TAG + "::AssignSelfToHost]");
            // The host flag is set before the local player info is fetched and sent to
            // NetworkManager.SetPlayerInfo.
            VRMeetingDataManager.instance.UsersData.SetMyIsHost(true);
            PlayerInfo pInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            NetworkManager.instance.SetPlayerInfo(pInfo);
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = hostCode;
            Debug.Log("[" + TAG + "::AssignSelfToHost] host code assigned");
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = true;

            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            HostControlIndividualUserData myUserData;
            // An entry is created when missing so the personal-lock checks below always have an
            // object to read. The new entry stays in individualUserDatas.
            if (individualUserDatas.ContainsKey(myUserId)) myUserData = individualUserDatas[myUserId];
            else
            {
                myUserData = new HostControlIndividualUserData();
                individualUserDatas.Add(myUserId, myUserData);
            }
            // Each feature is released with false when it is locked either room-wide or for this
            // user. Example: if IsRoomEmojiLock is false but myUserData.IsLockEmoji is true,
            // LockEmojiSingleUser(myUserId, false) is still called.
            if (hostControlStatus.IsRoomMute || myUserData.IsMute) LockToMuteSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomTeleportLock || myUserData.IsLockTeleport) LockTeleportSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomShareLock || myUserData.IsLockShare) LockToShareSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomForceSeat || myUserData.IsLockToSeat) LockToSeatSingleUser(myUserId, false);
            if (hostControlStatus.IsRoom3dDrawingLock || myUserData.IsLockDrawingPen) Lock3dDrawingSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomEmojiLock || myUserData.IsLockEmoji) LockEmojiSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomLaserPenLock || myUserData.IsLockLaserPen) LockLaserSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomSnapshotLock || myUserData.IsLockSnapshot) LockSnapshotSingleUser(myUserId, false);
            if (hostControlStatus.IsRoomTeamNoteLock || myUserData.IsLockAnnotation) LockTeamNoteSingleUser(myUserId, false);
        }

        /// <summary>
        /// Removes co-host status from the local user and puts room-wide locks back on them.
        /// </summary>
        void OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent]");

            // Returns before any change if session or room data is missing, leaving the host flag
            // untouched.
            if (VRMeetingDataManager.instance.SessionData == null
                || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null)
            {
                return;
            }

            VRMeetingDataManager.instance.UsersData.SetMyIsHost(false);
            PlayerInfo pInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            NetworkManager.instance.SetPlayerInfo(pInfo);
            // The request to close the host control menu is raised before the unassigned event.
            EventBus.TriggerEvent<HostControlRequestCloseHostControlMenuEvent>(new HostControlRequestCloseHostControlMenuEvent());
            EventBus.TriggerEvent<HostControlBeUnAssignedHostEvent>(new HostControlBeUnAssignedHostEvent());

            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Only room-wide flags decide which locks come back. Personal entries in
            // individualUserDatas are not read here, so a lock set only for this user is not
            // reapplied by this method.
            if (hostControlStatus.IsRoomMute) LockToMuteSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomTeleportLock) LockTeleportSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomShareLock) LockToShareSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomForceSeat) LockToSeatSingleUser(myUserId, true);
            if (hostControlStatus.IsRoom3dDrawingLock) Lock3dDrawingSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomEmojiLock) LockEmojiSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomLaserPenLock) LockLaserSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomSnapshotLock) LockSnapshotSingleUser(myUserId, true);
            if (hostControlStatus.IsRoomTeamNoteLock) LockTeamNoteSingleUser(myUserId, true);

            // The host code and IsHost are cleared last, after the room locks have been reapplied.
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode = string.Empty;
            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = false;
        }

        // UI event
        void OnHostControlUiRequestStatusDataEvent(HostControlUiRequestStatusDataEvent inEvent)
        {
            // Starts a status fetch. The result reaches the UI only through the complete callback
            // below.
            Debug.Log("[" + TAG + "::OnHostControlUiRequestStatusDataEvent][Enter]");

            GetHostControlStatusData(OnGetHostControlStatusDataForUiComplete, OnGetHostControlStatusDataForUiError);

            Debug.Log("[" + TAG + "::OnHostControlUiRequestStatusDataEvent][Leave]");
        }

        // UI event complete callback
        void OnGetHostControlStatusDataForUiComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnGetHostControlStatusDataForUiComplete][Enter]");

            // The parse runs before the null check, so the fallback only covers a status that is
            // still null afterwards. The UI event therefore never carries a null status object.
            ParseRoomScaleServerReturnData(inStr);
            if (hostControlStatus == null) hostControlStatus = new HostControlStatusData();
            EventBus.TriggerEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(new HostControlUpdateUiRoomScaleBtnStatusEvent(hostControlStatus));
        }

        // UI event error callback
        void OnGetHostControlStatusDataForUiError(string inStr)
        {
            // Errors are only logged. No UI update event is raised, so the UI keeps its previous
            // button state.
            Debug.LogError("[" + TAG + "::OnGetHostControlStatusDataForUiError] err : " + inStr);
        }

        void OnHostControlUiRequestShareStatusEvent(HostControlUiRequestShareStatusEvent inEvent)
        {
            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Locked when either the user's own share lock or the room share lock is set. A
            // missing user entry or a null hostControlStatus counts as unlocked. Example: no entry
            // for me and IsRoomShareLock true gives true; no entry and a null status gives false.
            bool isLocked = (individualUserDatas.ContainsKey(myUserId) ? individualUserDatas[myUserId].IsLockShare : false) || (hostControlStatus == null ? false : hostControlStatus.IsRoomShareLock);
            Debug.Log("[" + TAG + "::OnHostControlUiRequestShareStatusEvent] locked : " + isLocked);
            EventBus.TriggerEvent<HostControlUpdateUiShareStatusEvent>(new HostControlUpdateUiShareStatusEvent(isLocked));
        }

        void OnHostControlUiRequestNewJoinRoomUserDataEvent(HostControlUiRequestNewJoinRoomUserDataEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlUiRequestNewJoinRoomUserDataEvent]");

            // A null or empty list raises no event.
            if (joinRoomUserIds != null && joinRoomUserIds.Count > 0)
            {
                Debug.Log("[" + TAG + "::OnHostControlUiRequestNewJoinRoomUserDataEvent] new joined user count : " + joinRoomUserIds.Count);
                EventBus.TriggerEvent<HostControlUpdateUiUserListOrderEvent>(new HostControlUpdateUiUserListOrderEvent(joinRoomUserIds));
                // Cleared after sending so the same ids are not sent again by a later request.
                joinRoomUserIds.Clear();
            }
        }

        void OnPDSContentWindowUiRequestShareStatusEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowUiRequestShareStatusEvent inEvent)
        {
            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Uses the same locked rule as the host-control share status handler, but answers on
            // the content window event instead.
            bool isLocked = (individualUserDatas.ContainsKey(myUserId) ? individualUserDatas[myUserId].IsLockShare : false) || (hostControlStatus == null ? false : hostControlStatus.IsRoomShareLock);
            Debug.Log("[" + TAG + "::OnPDSContentWindowUiRequestShareStatusEvent] locked : " + isLocked);
            EventBus.TriggerEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowUiUpdateShareStatusEvent>(new VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowUiUpdateShareStatusEvent(isLocked));
        }

        void OnHostControlRetrieveIndUserDataEvent(HostControlRetrieveIndUserDataEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlRetrieveIndUserDataEvent]");
            // Sends individualUserDatas itself to the UI event, with every stored per-user entry
            // included.
            EventBus.TriggerEvent<HostControlUpdateUiIndUserEvent>(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }
    }
}
