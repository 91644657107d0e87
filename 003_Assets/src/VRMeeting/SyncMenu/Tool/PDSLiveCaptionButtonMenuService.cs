/*
 * Asks the organization management service whether live captions are switched on for the signed-in
 * user's organization and turns the reply into a three-way state. GetLiveCaptionActiveState builds
 * the query from the user's profile and passes it to the callback-based QueryAIUsage call. It then
 * waits on a TaskCompletionSource that the success and error callbacks complete. Every failure
 * along the way, from missing user data to a null or error response, resolves to unchanged rather
 * than throwing.
 */
using CommonComponent.WebRequest;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSLiveCaptionButtonMenuService
    {
        /// <summary>
        /// Plain holder for the four query values; Create only copies its arguments into a new
        /// instance.
        /// </summary>
        private class QueryAIUsageInput
        {
            public string orgId;
            public int type;
            public long startTime;
            public long endTime;

            public static QueryAIUsageInput Create(
                string orgId,
                int type,
                long startTime,
                long endTime)
            {
                return new QueryAIUsageInput
                {
                    orgId = orgId,
                    type = type,
                    startTime = startTime,
                    endTime = endTime
                };
            }
        }

        /// <summary>
        /// unchanged is returned both for failures and for switch values other than 0 and 1.
        /// </summary>
        public enum ActiveState
        {
            unchanged = 0,
            on = 1,
            off = 2
        }

        public async Task<ActiveState> GetLiveCaptionActiveState()
        {
            Debug.Log($"[PDSLiveCaptionButtonMenuService][GetLiveCaptionActiveState]");

            // Bridges the callback API to async: each path below must call SetResult exactly once,
            // because a second call throws InvalidOperationException and a path with no call would
            // leave the await pending.
            var tcs = new TaskCompletionSource<ActiveState>();

            var input = CreateLiveCaptionQueryAIUsageInput();
            // Missing profile data ends early with unchanged, without calling QueryAIUsage.
            if (input == null)
            {
                tcs.SetResult(ActiveState.unchanged);
                return await tcs.Task;
            }

            VRMeetingVFBOMCManager omc = CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (omc != null)
            {
                // The first callback handles a reply and the second an error; both resolve the
                // same task.
                omc.QueryAIUsage(input.orgId, input.type, input.startTime, input.endTime, (QueryAIUsageResponse res) =>
                {
                    if (res == null)
                    {
                        Debug.Log($"[PDSLiveCaptionButtonMenuService][GetLiveCaptionActiveState][ERROR] res NULL, return");
                        tcs.SetResult(ActiveState.unchanged);
                        return;
                    }

                    // Serialization feeds only the log line; the decision reads res.@switch
                    // directly, and the @ is needed because switch is a C# keyword.
                    string jsonstr = JsonConvert.SerializeObject(res);
                    if (!string.IsNullOrEmpty(jsonstr))
                    {
                        Debug.Log($"PDSLiveCaptionButtonMenuService][GetLiveCaptionActiveState] jsonstr: {jsonstr}");
                    }

                    // 0: close, 1: on
                    if (res.@switch == 0)
                    {
                        tcs.SetResult(ActiveState.off);
                    }
                    else if (res.@switch == 1)
                    {
                        tcs.SetResult(ActiveState.on);
                    }
                    else
                    {
                        // Any other value, for example 2, maps to unchanged.
                        tcs.SetResult(ActiveState.unchanged);
                    }

                }, (ErrorResponse err) =>
                {
                    Debug.Log($"[PDSLiveCaptionButtonMenuService][GetLiveCaptionActiveState][ERROR] code: {err.Code} msg: {err.Msg}");
                    // An error response is logged with its code and message and treated the same
                    // as having no answer.
                    tcs.SetResult(ActiveState.unchanged);
                });
            }
            else
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][GetLiveCaptionActiveState][ERROR] VRMeetingVFBOMCManager.Instance == null");
                tcs.SetResult(ActiveState.unchanged);
            }

            // Completes immediately when the manager is missing; otherwise it completes when
            // QueryAIUsage invokes one of the callbacks.
            return await tcs.Task;
        }

        /// <summary>
        /// Walks through the data manager, UsersData, Me, Profile and OrgId and returns null at the
        /// first missing link, so the caller falls back to unchanged; a blank OrgId such as "  "
        /// also returns null.
        /// </summary>
        private QueryAIUsageInput CreateLiveCaptionQueryAIUsageInput()
        {
            if (VRMeetingDataManager.instance == null)
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance == null");
                return null;
            }
            if (VRMeetingDataManager.instance.UsersData == null)
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance.UsersData == null");
                return null;
            }
            if (VRMeetingDataManager.instance.UsersData.Me == null)
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance.UsersData.Me == null");
                return null;
            }
            if (VRMeetingDataManager.instance.UsersData.Me.Profile == null)
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile == null");
                return null;
            }
            if (VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null)
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId == null");
                return null;
            }
            if (string.IsNullOrWhiteSpace(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.Log($"[PDSLiveCaptionButtonMenuService][CreateLiveCaptionQueryAIUsageInput][ERROR] VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId IsNullOrWhiteSpace");
                return null;
            }

            string orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            int type = 0; // 0 LiveCaption
            // Both time bounds are fixed at 0 for this query.
            long startTime = 0;
            long endTime = 0;

            return QueryAIUsageInput.Create(orgId, type, startTime, endTime);
        }
    }
}
