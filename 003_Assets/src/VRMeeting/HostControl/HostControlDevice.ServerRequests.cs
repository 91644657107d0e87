/*
 * Builds and sends the host-control web requests for the current meeting room, and rebuilds the
 * building host table when a session ends. Each request method reads the room token from
 * VRMeetingDataManager's session data. Write requests also read the meeting's AuthenticationCode.
 * The method fills an input model stamped with Version.GetFullVersion() and passes it, with the
 * caller's success and error callbacks, to a new VrMeetingWebServiceHelper, so results arrive only
 * through those callbacks. ProcessAllSessionEnd is a coroutine guarded by isRetrievingData: it
 * clears vfbHostTable, refills it from building owner data, may assign or unassign the local user
 * as host, and then calls UpdateRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using UnityEngine;
using BRARIBEX.UnityPlugin.PoseTracker;
using CommonComponent;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Data;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Users;
using VRMeeting.Table;
using VRMeeting.Altatro;
using VRMeeting.Altatro.UserCredit;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.Portal;
using VRMeeting.Utils;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        /// <summary>
        /// Prefix for every log line in this part of the class; nameof keeps it in step if the
        /// class is renamed.
        /// </summary>
        private static readonly string TAG = nameof(HostControlDevice);

        /// <summary>
        /// Although it is a coroutine, it never yields a value: it starts the owner request and
        /// ends, and the real work runs later inside the request callback.
        /// </summary>
        private IEnumerator ProcessAllSessionEnd()
        {
            // While an earlier retrieval is still pending, a second call ends here without
            // clearing the tables, so one rebuild cannot wipe another's half-filled table.
            if (isRetrievingData)
            {
                Debug.Log($"[{TAG}::{nameof(ProcessAllSessionEnd)}] Skip if is retrieving data.");
                yield break;
            }

            Debug.Log($"[{TAG}::{nameof(ProcessAllSessionEnd)}]");

            // The meeting data is found by the current room token; if none is found, the method
            // logs and stops before clearing anything or setting the flag.
            var meetingToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            var meetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(meetingToken);
            if (meetingData == null)
            {
                Debug.LogError($"[{TAG}::{nameof(ProcessAllSessionEnd)}] Could not find OrgMeetingData by token: {meetingToken}");
                yield break;
            }

            // Both collections are emptied before the request is sent, so hosts from an earlier
            // run do not survive into the rebuilt table.
            vfbHostTable.Clear();
            inviteUserList.Clear();

            // When the meeting is stopped, only the building owner will be retrieved.
            isRetrievingData = true;
            // The building is identified by the meeting's belongToContainer, and its owners are
            // requested by that token.
            var buildingToken = meetingData.belongToContainer;
            // The owner table is keyed by user id, matching user.Profile.Id below.
            // isRetrievingData is set back to false only at the end of this callback.
            new VfbDataRequestHelper().RequestBuildingOwnerData(buildingToken, ownerTable =>
            {
                var user = VRMeetingDataManager.instance.UsersData.Me;
                foreach (var owner in ownerTable)
                {
                    // Entries with a null or empty key are ignored, so they never become hosts.
                    if (string.IsNullOrEmpty(owner.Key))
                    {
                        continue;
                    }

                    // A key already present is skipped, so the first entry for an id wins and Add
                    // never throws on a duplicate.
                    if (vfbHostTable.ContainsKey(owner.Key))
                    {
                        continue;
                    }

                    // The owner's name is logged only through SyncStringUtils.GetHideString, not
                    // in full.
                    Debug.Log($"[{TAG}::RetrieveVfbHostList] Add building owner: {SyncStringUtils.GetHideString(owner.Value.name, 3)}");
                    vfbHostTable.Add(owner.Key, owner.Value);
                    // Example: owners {A, B}, the local user is B and is not yet host. B is added
                    // to the table and AssignSelfToHost is called with the meeting's hostCode.
                    if (owner.Key == user.Profile.Id && !user.IsHost)
                    {
                        // There is only the meeting host to assign cohost.
                        // The local player is not meeting host means the operation is correct on other meetings,
                        // So the local player should be assigned self to host.
                        AssignSelfToHost(meetingData.hostCode);
                    }
                }

                // This check runs after the whole table is built, so the order of owners in the
                // response does not change the outcome. A local host whose id is missing from
                // every owner entry gets the unassign event for their own id.
                if (user.IsHost && !vfbHostTable.ContainsKey(user.Profile.Id))
                {
                    // There is only the meeting host to assign cohost.
                    // The local player is meeting host means the meeting host is changed to another one.
                    // So the local cohost should be reset.
                    CommonComponent.EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(user.Profile.Id));
                }
                // The flag is cleared before UpdateRequest runs, so anything started from there
                // sees the retrieval as finished.
                isRetrievingData = false;
                UpdateRequest();
            });
        }

        /// <summary>
        /// Requests table data for the current room token. Unlike the host-control requests, it
        /// logs an error when the room data is missing, and inCb is not called in that case.
        /// </summary>
        private void GetTableStatusFromServer(TableRequestCallbackDef.GetTablesDataCallback inCb)
        {
            Debug.Log($"[{TAG}::{nameof(GetTableStatusFromServer)}]");
            if(VRMeetingDataManager.instance.SessionData != null && 
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                var webHelper = new VrMeetingWebServiceHelper();
                GetMeetingTablesInputModel data = new GetMeetingTablesInputModel();
                data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                webHelper.GetTablesDataRequest(data, inCb);
            }
            else
            {
                Debug.LogError($"[{TAG}::{nameof(GetTableStatusFromServer)}] No current room session data");
            }
        }

        private Dictionary<string, HostControlIndividualUserData> individualUserDatas = new Dictionary<string, HostControlIndividualUserData>();
        private List<string> joinRoomUserIds = new List<string>();

        /// <summary>
        /// Read request: it sends only the room token and version, with no host code, so it needs
        /// CurrentFileRoomData but not CurrentMeetingRoomData.
        /// </summary>
        private void GetHostControlStatusData(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log($"[{TAG}::{nameof(GetHostControlStatusData)}][Enter]");

            // Returning here calls neither callback, so a caller waiting on inCb or inErrCb gets
            // no answer when there is no room session.
            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            var hostControlHelper = new VrMeetingWebServiceHelper();
            GetHostControlInputModel msg = new GetHostControlInputModel();
            msg.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            msg.version = Version.GetFullVersion();

            // The helper call is asynchronous from this method's view: the Leave log is written
            // when the request is sent, not when it is answered.
            hostControlHelper.GetHostControlDataRequest(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(GetHostControlStatusData)}][Leave]");
        }

        /// <summary>
        /// Write request: it needs the meeting room's AuthenticationCode as hostCode as well as the
        /// file room token, so all three session objects must be present.
        /// </summary>
        private void SetHostControlStatusData(HostControlStatusData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log($"[{TAG}::{nameof(SetHostControlStatusData)}][Enter]");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlInputModel msg = new SetHostControlInputModel();
            msg.hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            msg.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            msg.version = Version.GetFullVersion();
            // The status is sent as a JSON string made by Unity's JsonUtility. Only the fields
            // JsonUtility serializes (public or [SerializeField] fields of serializable types, not
            // properties or dictionaries) reach the server.
            msg.data = JsonUtility.ToJson(inData);

            hostControlHelper.SetHostControlDataRequest(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlStatusData)}][Leave]");
        }

        // 특정 사용자 대상 마이크 조작
        private void SetHostControlIndividualUserMuteRequest(string[] inUserId, bool inMute, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Each of the per-user setters from here on follows one pattern. It logs, returns
            // silently without any callback if session data is missing, logs each target id,
            // builds a SetHostControlIndividualInputModel with the ids, host code, lock flag,
            // token and version, and calls one helper method.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserMuteRequest)}][Enter] inMute : {inMute}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            // A null id array only skips the logging; it is still sent as slaveUserIds. An empty
            // array logs nothing and is sent as is.
            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserMuteRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            // The mute flag travels as isLock: inMute true gives isLock true, false gives false.
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inMute,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // The message has the same shape as the other per-user setters' messages; what sets
            // this one apart is the helper method it calls.
            hostControlHelper.SetHostControlIndividualUserMute(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserMuteRequest)}][Leave]");
        }

        // 특정 사용자 대상 Teleport 기능 제한 on/off
        private void SetHostControlIndividualUserLockTeleportRequest(string[] inUserId, bool inLockTeleport, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockTeleport carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeleportRequest)}][Enter] inLockTeleport : {inLockTeleport}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeleportRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockTeleport,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // Only this helper call differs from the other per-user setters.
            hostControlHelper.SetHostControlIndividualUserLockTeleport(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeleportRequest)}][Leave]");
        }
        // 특정 사용자 대상 Share 기능 제한 on/off
        private void SetHostControlIndividualUserLockShareRequest(string[] inUserId, bool inLockShare, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockShare carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockShareRequest)}][Enter] inLockShare : {inLockShare}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockShareRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockShare,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // Only this helper call differs from the other per-user setters.
            hostControlHelper.SetHostControlIndividualUserLockShare(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockShareRequest)}][Leave]");
        }

        // 특정 사용자 대상 Seat 이동 제한 on/off
        private void SetHostControlIndividualUserLockToSeatRequest(string[] inUserId, bool inLockToSeat, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockToSeat carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockToSeatRequest)}][Enter] inLockToSeat : {inLockToSeat}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockToSeatRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockToSeat,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // Only this helper call differs from the other per-user setters.
            hostControlHelper.SetHostControlIndividualUserLockToSeat(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockToSeatRequest)}][Leave]");
        }

        // 특정 사용자 대상 Snapshot 기능 제한 on/off
        private void SetHostControlIndividualUserLockSnapshotRequest(string[] inUserId, bool inLockSnapshot, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockSnapshot carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockSnapshotRequest)}][Enter] inLockSnapshot : {inLockSnapshot}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockSnapshotRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockSnapshot,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // Only this helper call differs from the other per-user setters.
            hostControlHelper.SetHostControlIndividualUserLockSnapshot(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockSnapshotRequest)}][Leave]");
        }
        // 특정 사용자 대상 Drawing : Pen 기능 제한 on/off
        private void SetHostControlIndividualUserLockDrawingRequest(string[] inUserId, bool inLockDrawing, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockDrawing carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockDrawingRequest)}][Enter] inLockDrawing : {inLockDrawing}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockDrawingRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockDrawing,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // inLockDrawing is sent through the helper's DrawingPen call.
            hostControlHelper.SetHostControlIndividualUserLockDrawingPen(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockDrawingRequest)}][Leave]");
        }
        // 특정 사용자 대상 Drawing : Laser 기능 제한 on/off
        private void SetHostControlIndividualUserLockLaserRequest(string[] inUserId, bool inLockLaser, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockLaser carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockLaserRequest)}][Enter] inLockLaser : {inLockLaser}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockLaserRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockLaser,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // inLockLaser is sent through the helper's LaserPen call.
            hostControlHelper.SetHostControlIndividualUserLockLaserPen(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockLaserRequest)}][Leave]");
        }

        // 특정 사용자 대상 Annotation 기능 제한 on/off
        private void SetHostControlIndividualUserLockTeamNoteRequest(string[] inUserId, bool inLockTeamNote, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockTeamNote carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeamNoteRequest)}][Enter] inLockTeamNote : {inLockTeamNote}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeamNoteRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockTeamNote,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // inLockTeamNote is sent through the helper's Annotation call.
            hostControlHelper.SetHostControlIndividualUserLockAnnotation(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockTeamNoteRequest)}][Leave]");
        }

        // 특정 사용자 대상 Emoji 기능 제한 on/off
        private void SetHostControlIndividualUserLockEmojiRequest(string[] inUserId, bool inLockEmoji, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Same pattern as the mute request, with inLockEmoji carried as isLock.
            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockEmojiRequest)}][Enter] inLockEmoji : {inLockEmoji}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockEmojiRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlIndividualInputModel msg = new SetHostControlIndividualInputModel()
            {
                slaveUserIds = inUserId,
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                isLock = inLockEmoji,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            // Only this helper call differs from the other per-user setters.
            hostControlHelper.SetHostControlIndividualUserLockEmoji(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(SetHostControlIndividualUserLockEmojiRequest)}][Leave]");
        }

        // 특정 사용자 대상 Host Control 모든 기능 제한 상태 조회
        private void GetHostControlIndividualUserLockStatusRequest(string[] inUserId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Read request for the lock state of the given users: like GetHostControlStatusData,
            // it sends no host code and so needs only CurrentFileRoomData.
            Debug.Log($"[{TAG}::{nameof(GetHostControlIndividualUserLockStatusRequest)}][Enter]");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            if (inUserId != null)
            {
                for (int i = 0; i < inUserId.Length; i++)
                {
                    Debug.Log($"[{TAG}::{nameof(GetHostControlIndividualUserLockStatusRequest)}] user : {inUserId[i]}");
                }
            }

            var hostControlHelper = new VrMeetingWebServiceHelper();
            // This model has only ids, token and version, with no isLock or hostCode, because it
            // asks for state rather than changing it.
            GetHostControleIndividualInputModel msg = new GetHostControleIndividualInputModel()
            {
                slaveUserIds = inUserId,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion()
            };

            hostControlHelper.GetHostControlIndividualUserLockStatus(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(GetHostControlIndividualUserLockStatusRequest)}][Leave]");
        }

        /// <summary>
        /// Sends a SetHostControlInputModel with data set to null to the clear endpoint, using the
        /// same host code and token as SetHostControlStatusData.
        /// </summary>
        private void SendClearHostControlStatusDataRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            // Logging comes after the session check here, so a call that returns early leaves no
            // log line, unlike the other requests.
            Debug.Log($"[{TAG}::{nameof(SendClearHostControlStatusDataRequest)}]");


            var hostControlHelper = new VrMeetingWebServiceHelper();
            SetHostControlInputModel msg = new SetHostControlInputModel()
            {
                hostCode = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion(),
                data = null
            };

            hostControlHelper.ClearHostControlDataRequest(msg, inCb, inErrCb);
        }

        /// <summary>
        /// Checks a host code supplied by the caller, not the session's AuthenticationCode, against
        /// the current room token; only CurrentFileRoomData is needed.
        /// </summary>
        private void CheckHostCodeRequest(string hostCode, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // The host code is written to the log as given.
            Debug.Log($"[{TAG}::{nameof(CheckHostCodeRequest)}][Start] hostCode : {hostCode}");

            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;

            var hostControlHelper = new VrMeetingWebServiceHelper();
            CheckHostCodeModel msg = new CheckHostCodeModel()
            {
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                version = Version.GetFullVersion(),
                hostCode = hostCode
            };

            hostControlHelper.CheckHostCodeValidRequest(msg, inCb, inErrCb);

            Debug.Log($"[{TAG}::{nameof(CheckHostCodeRequest)}][Leave]");
        }

        /// <summary>
        /// Small holder pairing a host-control command with its lock state and target user id; the
        /// constructor stores the three values unchanged.
        /// </summary>
        private class QueuedLockEvent
        {
            public HostControlCommand command;
            public bool isLock;
            public string targetUserId;

            public QueuedLockEvent(HostControlCommand command, bool isLock, string targetUserId)
            {
                this.command = command;
                this.isLock = isLock;
                this.targetUserId = targetUserId;
            }
        }

        /// <summary>
        /// Lock events are held in two separate lists of the same type.
        /// </summary>
        private List<QueuedLockEvent> roomLockEventList = new List<QueuedLockEvent>();
        private List<QueuedLockEvent> userLockEventList = new List<QueuedLockEvent>();

        private string guiTag = string.Empty;

        private Dictionary<string, float> userAssembleGroupTable = new Dictionary<string, float>();
        private List<string> savedAssembleGroupList = new List<string>();

        private List<AltatroSuperAppPortalModel> portalVersionDataList = new List<AltatroSuperAppPortalModel>();

        /// <summary> The host table from VFB data. </summary>
        private Dictionary<string, VfbOwnerInfoBasic> vfbHostTable = new Dictionary<string, VfbOwnerInfoBasic>();
        /// <summary> The building invited user table. </summary>
        private List<VfbUserInfo> inviteUserList = new List<VfbUserInfo>();
        /// <summary> The role list of the user; format: [RoleName]; e.g.: [Owner], [Host], [CoOwner], [Guest] ,[Personal]. </summary>
        private List<string> selfRoleList = new List<string>();
        /// <summary> The building member list from VFB data. </summary>
        private List<VfbUserInfoBasic> buildingMemberList = new List<VfbUserInfoBasic>();
    }
}
