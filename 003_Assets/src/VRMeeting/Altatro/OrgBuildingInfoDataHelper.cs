/*
 * Fetches the list of buildings that belong to an org and passes the whole VfbOrgBuildings
 * response to dataCallback. The constructor sends the request right away. The caller receives null
 * when orgId is null or empty, when the request fails, or when the response or its buildingList is
 * null, so a non-null result always has a buildingList.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    internal class OrgBuildingInfoDataHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::OrgBuildingInfoDataHelper";

        string orgId;
        System.Action<VFB.OMC.VfbOrgBuildings> dataCallback;

        public OrgBuildingInfoDataHelper(string orgId, System.Action<VFB.OMC.VfbOrgBuildings> dataCallback)
        {
            //Stop if user didn't have OrgId
            if (string.IsNullOrEmpty(orgId))
            {
                Debug.Log($"[{TAG}] Skip if user didn't have OrgId");
                dataCallback.Invoke(null);
                return;
            }

            this.orgId = orgId;
            this.dataCallback = dataCallback;

            // orgId is stored before the request is sent because both callbacks log it.
            CommonComponent.ManagerComponent<VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetOrgBuildings(orgId, OnGetOrgBuildingComplete, OnGetOrgBuildingFailed, false);
        }

        void OnGetOrgBuildingComplete(VFB.OMC.VfbOrgBuildings inVfbOrgBuildings)
        {
            if (inVfbOrgBuildings == null || inVfbOrgBuildings.buildingList == null)
            {
                Debug.LogError($"[{TAG}::OnGetOrgBuildingComplete] Org buildings data is null! OrgId: {orgId}");
                dataCallback.Invoke(null);
                return;
            }

            Debug.Log($"[{TAG}::OnGetOrgBuildingComplete]");
            dataCallback.Invoke(inVfbOrgBuildings);
        }

        void OnGetOrgBuildingFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetOrgBuildingFailed] OrgId: {orgId} Code: {errorRes.Code} Msg: {errorRes.Msg}");
            dataCallback.Invoke(null);
        }
    }
}
