/*
 * Fetches the members of one building and returns them as a list through dataCallback. The same
 * memberList instance is passed on every path, so the caller never receives null. The list is
 * empty when buildingId is null or empty, when the request fails, or when the response or its
 * building_members is null. Otherwise it holds every returned member in response order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro
{
    internal class BuildingMemberDataHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::BuildingMemberDataHelper";

        System.Action<List<VFB.OMC.VfbUserInfoBasic>> dataCallback;
        readonly List<VFB.OMC.VfbUserInfoBasic> memberList = new List<VFB.OMC.VfbUserInfoBasic>();


        public BuildingMemberDataHelper(string buildingId, System.Action<List<VFB.OMC.VfbUserInfoBasic>> dataCallback)
        {
            //Stop if building id is invalid
            if (string.IsNullOrEmpty(buildingId))
            {
                Debug.Log($"[{TAG}] Skip if buildingId is null or empty");
                // The dataCallback field stays unassigned here, since only the request callbacks
                // read it.
                dataCallback.Invoke(memberList);
                return;
            }

            this.dataCallback = dataCallback;
            CommonComponent.ManagerComponent<VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(buildingId, OnGetBuildingMemberComplete, OnGetBuildingMemberFailed);
        }

        void OnGetBuildingMemberComplete(VFB.OMC.VfbBuildingMembers buildingMembers)
        {

            Debug.Log($"[{TAG}::OnGetBuildingMemberComplete]");

            //Skip if building member is null
            if (buildingMembers == null || buildingMembers.building_members == null)
            {
                // Control falls through to the shared callback below, so the caller still gets the
                // empty list instead of no reply.
                Debug.LogError($"[{TAG}::OnGetBuildingMemberComplete] buildingMembers is null");
            }
            else
            {
                foreach (VFB.OMC.VfbBuildingMember item in buildingMembers.building_members)
                {
                    //Add to memeber list
                    memberList.Add(item);
                }
            }

            dataCallback.Invoke(memberList);
        }

        void OnGetBuildingMemberFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetBuildingMemberFailed] : {errorRes.Msg}");
            dataCallback.Invoke(memberList);
        }
    }
}
