/*
 * Applies the server's answers to host-control requests: it reads the room lock status, compares
 * it with the status held before, and turns each change into events for non-host participants.
 * After a room-wide lock is set, it broadcasts the new value over multiplayer, raises the matching
 * local event for non-hosts and hides that command's loading indicator. A "lock all" result also
 * sends one per-user request for each feature to every user, and each of those completes by
 * refreshing the per-user UI. The callbacks share the hostControlStatus, isRetrieveRoomLockData
 * and individualUserDatas fields with the rest of the class.
 */
using UnityEngine;
using VRMeeting.PlayerItemControl;
using CommonComponent;
using VRMeeting.Cameras;
using VRMeeting.HostControl;
using VRMeeting.Voice;
using VRMeeting.Podium;
using VRMeeting.UI;
using VRMeeting.Bubble;
using VRMeeting.Table;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LocalMic;
using VRMeeting.Enums;
using VRMeeting.Events.VrPlayer;
using VRMeeting.Multiplayer;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Success callback for fetching room status. The old flags must be captured before
        /// parsing, because ParseRoomScaleServerReturnData replaces or nulls hostControlStatus.
        /// Events fire only for flags whose value changed. For example, with no earlier status (all
        /// old flags false) and a server reply where only room mute is true, only the mute event
        /// and the local mic mute event fire.
        /// </summary>
        void OnGetHostControlStatusDataComplete(string inStr)
        {
            // A missing status counts as unlocked for every flag, so the first real status is
            // compared against all-false.
            bool isRoom3dDrawingLock = hostControlStatus != null && hostControlStatus.IsRoom3dDrawingLock;
            bool isRoomLaserPenLock = hostControlStatus != null && hostControlStatus.IsRoomLaserPenLock;
            bool isRoomTeamNoteLock = hostControlStatus != null && hostControlStatus.IsRoomTeamNoteLock;
            bool isRoomSnapshotLock = hostControlStatus != null && hostControlStatus.IsRoomSnapshotLock;
            bool isRoomEmojiLock = hostControlStatus != null && hostControlStatus.IsRoomEmojiLock;
            bool isMute = hostControlStatus != null && hostControlStatus.IsRoomMute;
            bool isRoomTeleportLock = hostControlStatus != null && hostControlStatus.IsRoomTeleportLock;
            bool isRoomShareLock = hostControlStatus != null && hostControlStatus.IsRoomShareLock;
            bool isRoomForceSeat = hostControlStatus != null && hostControlStatus.IsRoomForceSeat;

            // Parsing may set hostControlStatus to new data, set it to null (the reply is the text
            // "null"), or leave it untouched (empty or unusable reply).
            ParseRoomScaleServerReturnData(inStr);

            // After parsing, the status must be non-null so the comparisons below can read it; a
            // "null" reply becomes a fresh default instance.
            if (null == hostControlStatus)
            {
                hostControlStatus = new HostControlStatusData();

            }
            // One-shot flag: it is cleared before UpdateRoomLockEvent runs, so the room lock event
            // fires once per flagged fetch and not on later fetches.
            if (isRetrieveRoomLockData)
            {
                isRetrieveRoomLockData = false;
                UpdateRoomLockEvent();
            }

            // Only non-hosts react to the changes. On the host, the fetched status still replaces
            // hostControlStatus, but no events are raised.
            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
            {
                if (isRoom3dDrawingLock != hostControlStatus.IsRoom3dDrawingLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLock3dDrawingEvent lock:" + hostControlStatus.IsRoom3dDrawingLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLock3dDrawingEvent(hostControlStatus.IsRoom3dDrawingLock));
                }
                if (isRoomLaserPenLock != hostControlStatus.IsRoomLaserPenLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockLaserEvent lock:" + hostControlStatus.IsRoomLaserPenLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(hostControlStatus.IsRoomLaserPenLock));
                }
                if (isRoomTeamNoteLock != hostControlStatus.IsRoomTeamNoteLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockTeamNoteEvent lock:" + hostControlStatus.IsRoomTeamNoteLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(hostControlStatus.IsRoomTeamNoteLock));
                }
                if (isRoomSnapshotLock != hostControlStatus.IsRoomSnapshotLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockSnapshotEvent lock:" + hostControlStatus.IsRoomSnapshotLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockSnapshotEvent(hostControlStatus.IsRoomSnapshotLock));
                }
                if (isRoomEmojiLock != hostControlStatus.IsRoomEmojiLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockEmojiEvent lock:" + hostControlStatus.IsRoomEmojiLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(hostControlStatus.IsRoomEmojiLock));
                }
                // Room mute also drives the local microphone, tagged with the room mute type, so a
                // room-level unmute can be told apart from other mute sources.
                if (isMute != hostControlStatus.IsRoomMute)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToMuteEvent lock:" + hostControlStatus.IsRoomMute.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToMuteEvent(hostControlStatus.IsRoomMute));
                    if (hostControlStatus.IsRoomMute)
                    {
                        Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: LocalMicMuteEvent");
                        EventBus.TriggerEvent(new LocalMicMuteEvent(MuteTypeEnum.mute_room));
                    }
                    else
                    {
                        Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: LocalMicUnmuteEvent");
                        EventBus.TriggerEvent(new LocalMicUnmuteEvent(MuteTypeEnum.mute_room));
                    }
                }
                if (isRoomTeleportLock != hostControlStatus.IsRoomTeleportLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockTeleportEvent lock:" + hostControlStatus.IsRoomTeleportLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(hostControlStatus.IsRoomTeleportLock, ""));
                }
                if (isRoomShareLock != hostControlStatus.IsRoomShareLock)
                {
                    Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockShareEvent lock:" + hostControlStatus.IsRoomShareLock.ToString());
                    EventBus.TriggerEvent(new HostControlBeRequestedToLockShareEvent(hostControlStatus.IsRoomShareLock));
                }
                // Turning force-seat on and turning it off use two different event types:
                // switching on raises the specific-seat event with fixed arguments, and switching
                // off raises the general lock-to-seat event with false.
                if (isRoomForceSeat != hostControlStatus.IsRoomForceSeat)
                {
                    if (hostControlStatus.IsRoomForceSeat)
                    {
                        Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockToSpecificSeatEvent lock:" + hostControlStatus.IsRoomForceSeat.ToString());
                        EventBus.TriggerEvent(new HostControlBeRequestedToLockToSpecificSeatEvent(true, 0, -1));
                    }
                    else
                    {
                        Debug.Log("[" + TAG + "::OnGetHostControlStatusDataComplete] Trigger event: HostControlBeRequestedToLockToSeatEvent lock:" + hostControlStatus.IsRoomForceSeat.ToString());
                        EventBus.TriggerEvent(new HostControlBeRequestedToLockToSeatEvent(false));
                    }
                }
            }
        }

        /// <summary>
        /// A failed fetch clears the retrieval flag, so a later successful fetch will not call
        /// UpdateRoomLockEvent unless the flag is set again.
        /// </summary>
        void OnGetHostControlStatusDataError(string inErr)
        {
            Debug.LogError("[" + TAG + "::OnGetHostControlStatusDataError] inErr : " + inErr);

            this.isRetrieveRoomLockData = false;
        }

        /// <summary>
        /// Callback for setting every room lock at once. It broadcasts the lock-all state to all
        /// players, updates the local per-user records, and then sends each per-user request in
        /// turn with the same user list and value. Every per-user error goes to the same logging
        /// handler.
        /// </summary>
        void OnSetHostControlStatusDataAllComplete(string inStr, bool isLock)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataAllComplete] inStr : " + inStr);

            // The broadcast goes out before any per-user request has finished, so other clients
            // learn the new state without waiting for those requests.
            VRMeetingMultiplayerManager.instance.SendHostControlLockAllMessage(All, isLock);

            // Local per-user data changes before the requests are sent, so each request's success
            // callback can push individualUserDatas to the UI without waiting for the others.
            UpdateAllIndividualUsersData(HostControlCommand.LockAll, isLock);

            // The user list is read once, so every per-user request below targets the same set of
            // users.
            var userIdArray = AllUserIdArray;
            SetHostControlIndividualUserLockDrawingRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockDrawingRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockEmojiRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockEmojiRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockLaserRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockLaserRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockShareRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockShareRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockSnapshotRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockSnapshotRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockTeamNoteRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockTeamNoteRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserLockTeleportRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockTeleportRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));

            // Table status is fetched only when locking, and before the lock-to-seat request is
            // sent; unlocking skips the fetch.
            if (isLock)
            {
                GetTableStatusFromServer(new TableRequestCallbackDef.GetTablesDataCallback(OnGetTableStatusFromServerComplete));
            }
            SetHostControlIndividualUserLockToSeatRequest(userIdArray, isLock,
                 new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockToSeatRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));
            SetHostControlIndividualUserMuteRequest(userIdArray, isLock,
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserMuteRequestComplete),
                new CallbackDefs.StringDelegate(OnSetHostControlIndividualUserLockRequestError));

            // Loading indicators are cleared here for team note, emoji and camera. LockToSeat is
            // cleared only when unlocking, so after a lock-all its indicator stays up in this
            // method.
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockTeamNote));
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockEmoji));
            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockCamera));
            if (!isLock)
                EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockToSeat));
        }

        /// <summary>
        /// Set-complete for the room 3D drawing lock. It sends the value currently held in
        /// hostControlStatus, not anything parsed from inStr, and so depends on that field already
        /// holding the requested value. Unlike the snapshot, team note and emoji callbacks, it
        /// clears no loading indicator.
        /// </summary>
        void OnSetHostControlStatusData3dDrawComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusData3dDrawComplete] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendHostControlLock3dDrawRoomMessage(All, hostControlStatus.IsRoom3dDrawingLock);

            // The host does not receive its own lock event; only a non-host in the session gets
            // it.
            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                EventBus.TriggerEvent(new HostControlBeRequestedToLock3dDrawingEvent(hostControlStatus.IsRoom3dDrawingLock));
        }

        /// <summary>
        /// Set-complete for the snapshot lock. It broadcasts, raises the event for non-hosts, and
        /// then clears the loading indicator under the camera command, which is the UI command that
        /// stands for snapshots.
        /// </summary>
        void OnSetHostControlStatusDataSnapshotComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataSnapshotComplete] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendHostControlLockSnapshotRoomMessage(All, hostControlStatus.IsRoomSnapshotLock);

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                EventBus.TriggerEvent(new HostControlBeRequestedToLockSnapshotEvent(hostControlStatus.IsRoomSnapshotLock));

            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockCamera));
        }

        /// <summary>
        /// Set-complete for the laser pen lock. It follows the same broadcast-then-local-event
        /// order as the drawing lock and likewise clears no loading indicator.
        /// </summary>
        void OnSetHostControlStatusDataLaserComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataLaserComplete] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendHostControlLockLaserRoomMessage(All, hostControlStatus.IsRoomLaserPenLock);

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                EventBus.TriggerEvent(new HostControlBeRequestedToLockLaserEvent(hostControlStatus.IsRoomLaserPenLock));
        }

        /// <summary>
        /// Set-complete for the team note lock. It broadcasts the held value, raises the event for
        /// non-hosts and hides the team note loading indicator.
        /// </summary>
        void OnSetHostControlStatusDataTeamNoteComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataTeamNoteComplete] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendHostControlLockTeamNoteRoomMessage(All, hostControlStatus.IsRoomTeamNoteLock);

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                EventBus.TriggerEvent(new HostControlBeRequestedToLockTeamNoteEvent(hostControlStatus.IsRoomTeamNoteLock));

            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockTeamNote));
        }

        /// <summary>
        /// Set-complete for the emoji lock, with the same steps as team note but under the emoji
        /// command.
        /// </summary>
        void OnSetHostControlStatusDataEmojiComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataEmojiComplete] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendHostControlLockEmojiRoomMessage(All, hostControlStatus.IsRoomEmojiLock);

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData != null && !VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
                EventBus.TriggerEvent(new HostControlBeRequestedToLockEmojiEvent(hostControlStatus.IsRoomEmojiLock));

            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockEmoji));
        }

        /// <summary>
        /// Room mute, teleport and share completions only log; they send no broadcast and raise no
        /// event here.
        /// </summary>
        void OnSetHostControlStatusDataRoomMuteComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataRoomMuteComplete] inStr : " + inStr);
        }

        void OnSetHostControlStatusDataRoomTeleportComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataRoomTeleportComplete] inStr : " + inStr);
        }

        void OnSetHostControlStatusDataRoomShareComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataRoomShareComplete] inStr : " + inStr);
        }

        /// <summary>
        /// Force-seat completion sends no broadcast; it only hides the lock-to-seat loading
        /// indicator left up by the lock-all path or a single seat request.
        /// </summary>
        void OnSetHostControlStatusDataRoomForceSeatComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlStatusDataRoomForceSeatComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlRequestUiShowLoadingEvent(false, HostControlCommand.LockToSeat));
        }

        /// <summary>
        /// Errors from room-level set requests are only logged: no loading indicator is hidden, and
        /// hostControlStatus is not reverted.
        /// </summary>
        void OnSetHostControlStatusDataError(string inErr)
        {
            Debug.LogError("[" + TAG + "::OnSetHostControlStatusDataError] inErr : " + inErr);
        }

        void ClearHostControlStatusData(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
        }

        /// <summary>
        /// Turns a status reply into hostControlStatus. Cases: empty or null text gives a warning
        /// and keeps the old status; the literal text "null" sets the status to null; a wrapper
        /// whose hostControlData is empty keeps the old status without a warning; otherwise the
        /// nested JSON replaces the status. For example, the reply "null" makes the caller compare
        /// the old flags against a fresh default instance.
        /// </summary>
        void ParseRoomScaleServerReturnData(string inStr)
        {
            if (!string.IsNullOrEmpty(inStr))
            {
                // The server marks "no data" with the four-character text null, which is different
                // from an empty reply and clears the held status instead of keeping it.
                if ("null" == inStr)
                {
                    this.hostControlStatus = null;
                    Debug.LogWarning("[" + TAG + "::OnGetHostControlStatusDataComplete] No host control status data in server");

                    return;
                }

                // Unity's JsonUtility fills the wrapper from the reply's fields. Malformed JSON
                // makes it throw, so the caller's later steps would not run.
                HostControlServerData hostControlServerData = JsonUtility.FromJson<HostControlServerData>(inStr);
                if (hostControlServerData != null)
                {
                    // The status is stored as a JSON string inside the wrapper, so it takes a
                    // second parse to reach the flags.
                    if (!string.IsNullOrEmpty(hostControlServerData.hostControlData))
                    {
                        HostControlStatusData hostControlStatusData = JsonUtility.FromJson<HostControlStatusData>(hostControlServerData.hostControlData);

                        if (hostControlStatusData != null)
                        {
                            this.hostControlStatus = hostControlStatusData;
                        }
                        else
                        {
                            Debug.LogWarning("[" + TAG + "::OnGetHostControlStatusDataComplete] no host control data in server");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("[" + TAG + "::OnGetHostControlStatusDataComplete] no host control data in server");
                    // The early return has no effect here because this is the method's last
                    // branch; the method ends either way.
                    return;
                }
            }
            else
            {
                Debug.LogWarning("[" + TAG + "::OnGetHostControlStatusDataComplete] no host control data in server");
            }
        }

        /// <summary>
        /// Each per-user success pushes the whole individualUserDatas collection to the UI. During
        /// lock-all these events fire once per returning request, each with the same
        /// already-updated data.
        /// </summary>
        void OnSetHostControlIndividualUserMuteRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserMuteRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockTeleportRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockTeleportRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        /// <summary>
        /// The log label names the request method rather than this callback, so search logs for
        /// that name when tracing share completions.
        /// </summary>
        void OnSetHostControlIndividualUserLockShareRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::SetHostControlIndividualUserLockShareRequest] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        /// <summary>
        /// The lock-to-seat completion only refreshes the per-user UI; the LockToSeat loading
        /// indicator is handled by the room-level force-seat callback.
        /// </summary>
        void OnSetHostControlIndividualUserLockToSeatRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockToSeatRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockSnapshotRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockSnapshotRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockDrawingRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockDrawingRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockLaserRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockLaserRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockTeamNoteRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockTeamNoteRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        void OnSetHostControlIndividualUserLockEmojiRequestComplete(string inStr)
        {
            Debug.Log("[" + TAG + "::OnSetHostControlIndividualUserLockEmojiRequestComplete] inStr : " + inStr);

            EventBus.TriggerEvent(new HostControlUpdateUiIndUserEvent(individualUserDatas));
        }

        /// <summary>
        /// Shared failure handler for every per-user request. It only logs, so the UI keeps showing
        /// the local per-user values that were set before sending, even for a request that failed.
        /// </summary>
        void OnSetHostControlIndividualUserLockRequestError(string inStr)
        {
            Debug.LogError("[" + TAG + "::OnSetHostControlIndividualUserLockRequestError] inStr : " + inStr);
        }
    }
}
