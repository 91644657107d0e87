/*
 * Asks a remote switch service, through the callback API of VRMeetingVFBOMCManager, whether two
 * switches are on for the local user's organisation, and maps an engine flag to an encode
 * resolution. Each async query first builds an input from the organisation id held in
 * VRMeetingDataManager. It then bridges the manager's success and error callbacks into a Task
 * through a TaskCompletionSource. A query yields true only when the reply echoes the requested
 * type and its switch is 1. A missing dependency, an error, a null reply, a type mismatch or any
 * other switch value yields false. GetEncodeSize reads a cached Should1080P flag on
 * AgoraEngineInstance instead of querying.
 */
using UnityEngine;
using TMPro;
using System.Threading.Tasks;
using VRMeeting;
using VRMeeting.Altatro.VFB.OMC;
using UnityEngine.XR;
using System;

namespace SyncImage
{
    public class AgoraEngineService
	{
        /// <summary>
        /// Request payload for the 1080p query: organisation id plus the numeric switch type. It is
        /// built only through Create, which CreateQueryAISwtichAgora1080PInput calls.
        /// </summary>
        private class QueryAISwtichAgora1080PInput
        {
            public string orgId;
            public int type;

            public static QueryAISwtichAgora1080PInput Create(string orgId, int type)
            {
                var data = new QueryAISwtichAgora1080PInput();
                data.orgId = orgId;
                data.type = type;
                return data;
            }
        }

        /// <summary>
        /// Same shape as the 1080p payload, kept as a separate type for the multiple-sharing query,
        /// which sends type 3 instead of 2.
        /// </summary>
        private class QueryAISwtichMultipleSharingInput
        {
            public string orgId;
            public int type;

            public static QueryAISwtichMultipleSharingInput Create(string orgId, int type)
            {
                var data = new QueryAISwtichMultipleSharingInput();
                data.orgId = orgId;
                data.type = type;
                return data;
            }
        }

        /// <summary>
        /// Resolves to true only when the service reports switch 1 for type 2 on the user's
        /// organisation. It returns false at once, without sending anything, when the manager or
        /// the organisation id is unavailable. The awaited task completes only when one of the two
        /// callbacks passed to QueryAISwitch runs.
        /// </summary>
        public async Task<bool> GetShould1080PAsync()
        {
            Debug.Log("[AgoraEngineService][GetShould1080PAsync]");

            // The manager is read from a shared instance; when it is absent no task source is
            // created and no query is sent.
            var _manager = CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (_manager == null)
			{
                Debug.Log("[AgoraEngineService][GetShouldAgora1080PAsync] VRMeetingVFBOMCManager is null");
                return false;
			}

            // Turns the callback result into something awaitable; each callback path below calls
            // SetResult once and then ends.
            var taskSource = new TaskCompletionSource<bool>();
            var queryAISwtichAgora1080PInput = CreateQueryAISwtichAgora1080PInput();
            if (queryAISwtichAgora1080PInput == null)
			{
                Debug.Log("[AgoraEngineService][GetShouldAgora1080PAsync] CreateQueryAISwtichAgora1080PInput is null, return");
                return false;
            }

            // The type sent here is compared again against the reply, so a reply for another
            // switch type is never taken as this answer.
            _manager.QueryAISwitch(
                queryAISwtichAgora1080PInput.orgId,
                queryAISwtichAgora1080PInput.type,
                (VRMeeting.Altatro.VFB.OMC.QueryAISwitchResponse res) =>
                {
                    if (res == null)
                    {
                        Debug.Log("[AgoraEngineService][GetShould1080PAsync] result null");
                        taskSource.SetResult(false);
                        return;
                    }

                    // The whole reply is serialised to JSON only so it can be logged.
                    var data = Newtonsoft.Json.JsonConvert.SerializeObject(res);
                    Debug.Log($"[AgoraEngineService][GetShould1080PAsync] result: {data}");

                    // Example: request type 2 and reply type 2 with switch 1 gives true; reply
                    // type 3 with switch 1 gives false (type_mismatch); reply type 2 with switch 5
                    // gives false (unknown).
                    if (res.type == queryAISwtichAgora1080PInput.type)
                    {
                        if (res.@switch == 1)
                        {
                            Debug.Log("[AgoraEngineService][GetShould1080PAsync] result switch_on");
                            taskSource.SetResult(true);
                        }
                        else if (res.@switch == 0)
                        {
                            Debug.Log("[AgoraEngineService][GetShould1080PAsync] result switch_off");
                            taskSource.SetResult(false);
                        }
                        else
                        {
                            Debug.Log("[AgoraEngineService][GetShould1080PAsync] result unkown");
                            taskSource.SetResult(false);
                        }
                    }
                    else
                    {
                        Debug.Log("[AgoraEngineService][GetShould1080PAsync] result type_mismatch");
                        taskSource.SetResult(false);
                    }
                },
                (VRMeeting.Altatro.VFB.OMC.ErrorResponse err) =>
                {
                    // The error path also resolves false, so callers cannot tell a service error
                    // from a switch that is off.
                    Debug.Log($"[AgoraEngineService][GetShouldAgora1080PAsync][ERROR] QueryAISwtich errorCode: {err.Code}");
                    taskSource.SetResult(false);
                });

            return await taskSource.Task;
        }

        /// <summary>
        /// Same flow as GetShould1080PAsync, but the input comes from
        /// CreateQueryAISwtichMultipleSharingInput with type 3; it yields true only for a matching
        /// reply with switch 1.
        /// </summary>
        public async Task<bool> GetShouldMultipleSharingAsync()
        {
            Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync]");

            var _manager = CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (_manager == null)
            {
                Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] VRMeetingVFBOMCManager is null");
                return false;
            }

            var taskSource = new TaskCompletionSource<bool>();
            var queryAISwtichMultipleSharingInput = CreateQueryAISwtichMultipleSharingInput();
            if (queryAISwtichMultipleSharingInput == null)
            {
                Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] CreateQueryAISwtichAgora1080PInput result is null, return");
                return false;
            }

            _manager.QueryAISwitch(
                queryAISwtichMultipleSharingInput.orgId,
                queryAISwtichMultipleSharingInput.type,
                (VRMeeting.Altatro.VFB.OMC.QueryAISwitchResponse res) =>
                {
                    if (res == null)
                    {
                        Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] result null");
                        taskSource.SetResult(false);
                        return;
                    }

                    var data = Newtonsoft.Json.JsonConvert.SerializeObject(res);
                    Debug.Log($"[AgoraEngineService][GetShouldMultipleSharingAsync] result: {data}");

                    // The reply must carry type 3 to count. Switch 1 gives true, and 0 or any
                    // other value gives false.
                    if (res.type == queryAISwtichMultipleSharingInput.type)
                    {
                        if (res.@switch == 1)
                        {
                            Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] result: switch_on");
                            taskSource.SetResult(true);
                        }
                        else if (res.@switch == 0)
                        {
                            Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] result: switch_off");
                            taskSource.SetResult(false);
                        }
                        else
                        {
                            Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] result: unkown");
                            taskSource.SetResult(false);
                        }
                    }
                    else
                    {
                        Debug.Log("[AgoraEngineService][GetShouldMultipleSharingAsync] result: type_mismatch");
                        taskSource.SetResult(false);
                    }
                },
                (VRMeeting.Altatro.VFB.OMC.ErrorResponse err) =>
                {
                    // Error codes are logged and resolve false, the same result as a switch that
                    // is off.
                    Debug.Log($"[AgoraEngineService][GetShouldMultipleSharingAsync][ERROR] QueryAISwtich errorCode: {err.Code}");
                    taskSource.SetResult(false);
                });

            return await taskSource.Task;
        }

        /// <summary>
        /// Picks the encode resolution from the shared engine instance. It returns 1920x1080 only
        /// when Should1080P is true, and 1280x720 otherwise, including when the instance is null.
        /// It reads the cached flag and does not call GetShould1080PAsync itself.
        /// </summary>
        public Vector2Int GetEncodeSize()
        {
            Debug.Log("[AgoraEngineService][GetEncodeSize]");

            var default720P = new Vector2Int(1280, 720);
            var shoudl1080P = new Vector2Int(1920, 1080);

            var agoraEngineInstance = AgoraEngineInstance.Instance;
            if (agoraEngineInstance == null)
			{
                Debug.Log("[AgoraEngineService][GetEncodeSize] agoraEngineInstance is null");
                return default720P;
			}

            if (agoraEngineInstance.Should1080P == true)
			{
                Debug.Log("[AgoraEngineService][GetEncodeSize] agoraEngineInstance.Should1080P == true");
                return shoudl1080P;
			}
			else
			{
                Debug.Log("[AgoraEngineService][GetEncodeSize] agoraEngineInstance.Should1080P == false");
                return default720P;
            }
		}

        /// <summary>
        /// Walks the chain VRMeetingDataManager.instance, UsersData, Me, Profile, OrgId and returns
        /// null at the first missing link, logging which one it was. An org id that is empty or
        /// only whitespace is rejected too; otherwise the id is returned with switch type 2.
        /// </summary>
        private QueryAISwtichAgora1080PInput CreateQueryAISwtichAgora1080PInput()
		{
            Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput]");

            if (VRMeetingDataManager.instance == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance.UsersData == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData.Me == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance.UsersData.Me == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Profile == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile == null");
                return null;
            }

            // Kept apart from the whitespace check so the log names the exact cause;
            // IsNullOrWhiteSpace would also catch null.
            if (VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null");
                return null;
            }

            if (String.IsNullOrWhiteSpace(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichAgora1080PInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId IsNullOrWhiteSpace");
                return null;
            }

            var orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            // This type is the value the reply must echo in GetShould1080PAsync.
            var type = 2;

            var result = QueryAISwtichAgora1080PInput.Create(orgId, type);
            return result;

        }

        /// <summary>
        /// Same null-chain walk as CreateQueryAISwtichAgora1080PInput, producing an input with
        /// switch type 3. GetShouldMultipleSharingAsync treats a null return as false.
        /// </summary>
        private QueryAISwtichMultipleSharingInput CreateQueryAISwtichMultipleSharingInput()
        {
            Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput]");

            if (VRMeetingDataManager.instance == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance.UsersData == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData.Me == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance.UsersData.Me == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Profile == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile == null");
                return null;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null)
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null");
                return null;
            }

            if (String.IsNullOrWhiteSpace(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.Log("[AgoraEngineService][CreateQueryAISwtichMultipleSharingInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId IsNullOrWhiteSpace");
                return null;
            }

            var orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            // This type is the value the reply must echo in GetShouldMultipleSharingAsync.
            var type = 3;

            var result = QueryAISwtichMultipleSharingInput.Create(orgId, type);
            return result;
        }
    }
}
