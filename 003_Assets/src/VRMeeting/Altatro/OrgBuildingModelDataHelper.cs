/*
 * Builds the list of buildings in an org that the current user belongs to, plus the tokens of the
 * ones the user owns. Control runs through two chained requests. First, RetrieveContainerMeetings
 * returns JSON for every meeting in the org, which is parsed and kept in tempOrgBuildingModels.
 * Then GetOrgMember fetches the user's membership, and its building list filters the kept
 * meetings. The caller gets (filtered models, owned tokens) on success and (null, null) on every
 * failure or empty case.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro
{
    internal class OrgBuildingModelDataHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::OrgBuildingModelDataHelper";

        string orgId;

        System.Action<OrgMeetingAndTypeModels, List<string>> dataCallback;
        /// <summary>
        /// This holds the parsed meetings between the first and second responses. Its meetings
        /// array is overwritten with the filtered set before it is handed to the caller.
        /// </summary>
        OrgMeetingAndTypeModels tempOrgBuildingModels;

        public OrgBuildingModelDataHelper(string orgId, System.Action<OrgMeetingAndTypeModels, List<string>> dataCallback)
        {
            //Stop if user didn't have OrgId
            if (string.IsNullOrEmpty(orgId))
            {
                Debug.Log($"[{TAG}] Skip if user didn't have OrgId");
                dataCallback.Invoke(null, null);
                return;
            }

            this.orgId = orgId;
            this.dataCallback = dataCallback;

            // Cache the current user's OrgId so it can be restored later.
            // Because RetrieveContainerMeetings depends on OrgId, set it to the requested orgId
            // before the call so the result matches the queried org.
            string cacheUserOrgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            // The OrgId swap happens only when the requested org differs from the user's own, so
            // the profile is left untouched in the common case.
            if (orgId != cacheUserOrgId)
            {
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = orgId;
                CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveContainerMeetings(OnGetOrgMeetingsSuccess, OnGetOrgMeetingsFailed);
                // Restore the user's original OrgId after the request is dispatched.
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = cacheUserOrgId;
            }
            else
            {
                CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveContainerMeetings(OnGetOrgMeetingsSuccess, OnGetOrgMeetingsFailed);
            }
        }

        void OnGetOrgMeetingsSuccess(string inStr)
        {
            Debug.Log($"[{TAG}::OnGetOrgMeetingsSuccess]");
            OrgMeetingAndTypeModels orgModel = null;
            try
            {
                orgModel = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] e : {e.Message}, raw :  {inStr}");
                dataCallback.Invoke(null, null);
                return;
            }
            // An empty meetings array also counts as failure, so the caller gets (null, null)
            // rather than an empty model.
            if (orgModel != null && orgModel.meetings.Length != 0)
            {
                tempOrgBuildingModels = orgModel;
                VRMeeting.Users.User me = VRMeetingDataManager.instance.UsersData.Me;
                // Membership is queried for the requested orgId, not necessarily the user's own
                // org, using the user's profile Id.
                CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetOrgMember(orgId, me.Profile.Id, OnGetOrgMemberComplete, OnGetOrgMemberFailed);
            }
            else
            {
                Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] Unable to parse the string, raw data : {inStr}");
                dataCallback.Invoke(null, null);
            }
        }

        void OnGetOrgMeetingsFailed(string errorStr)
        {
            Debug.LogError($"[{TAG}::GetOrgInfoFailed] {errorStr}");
            dataCallback.Invoke(null, null);
        }

        void OnGetOrgMemberComplete(VFB.OMC.VfbOrgMember inVfbOrgMember)
        {
            if (inVfbOrgMember == null)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMemberComplete] Org members data is null");
                dataCallback.Invoke(null, null);
                return;
            }

            var buildings = inVfbOrgMember.buildings;
            // A member with no buildings ends the flow with (null, null) rather than with an empty
            // filtered list.
            if (buildings == null || buildings.Count <= 0)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMemberComplete] Could not find any building which belong to.");
                dataCallback.Invoke(null, null);
                return;
            }

            Debug.Log($"[{TAG}::OnGetOrgMemberComplete]");

            List<string> orgOwnerBuildingTokens = new List<string>();
            List<OrgMeetingAndTypeModel> filteredBuildings = new List<OrgMeetingAndTypeModel>();

            //Only show the correct building
            foreach (OrgMeetingAndTypeModel meeting in tempOrgBuildingModels.meetings)
            {
                // A meeting is kept when its roomToken equals some building_id in the member's
                // buildings. The break stops at the first match, so a meeting is added at most
                // once even if a building id repeats. For example, meetings A, B and C with
                // buildings A (is_owner true) and C (is_owner false) give meetings [A, C] and
                // owner tokens [A].
                foreach (VFB.OMC.VfbBuildingInfoOwner belongToBuilding in buildings)
                {
                    if (meeting.roomToken == belongToBuilding.building_id)
                    {
                        Debug.Log($"[{TAG}::OnGetOrgMemberComplete] My own meeting type: {meeting.orgMeetingType} name: {meeting.name} token: {meeting.roomToken} is_owner: {belongToBuilding.is_owner}");
                        filteredBuildings.Add(meeting);
                        if (belongToBuilding.is_owner)
                        {
                            orgOwnerBuildingTokens.Add(meeting.roomToken);
                        }
                        break;
                    }
                }
            }

            // If no meeting matches, meetings becomes an empty array and the model is still passed
            // on, unlike the earlier empty checks.
            tempOrgBuildingModels.meetings = filteredBuildings.ToArray();

            dataCallback.Invoke(tempOrgBuildingModels, orgOwnerBuildingTokens);
        }

        void OnGetOrgMemberFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetOrgMemberFailed] {errorRes.Msg}");
            dataCallback.Invoke(null, null);
        }
    }
}
