/*
 * Requests the current CCU figures for an org's buildings and spaces and passes the response to
 * the caller through dataCallback, exactly once on each path. The constructor sends the request
 * itself, so creating the object is the whole call. The caller gets null when orgId is null or
 * empty, when the request fails, or when the response or its building list is null.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    internal class BuildingCCUDataHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::BuildingCCUDataHelper";

        string orgId;
        System.Action<VFB.OMC.BuildingsSpacesCurrentCCUResponse> dataCallback;

        public BuildingCCUDataHelper(string orgId, System.Action<VFB.OMC.BuildingsSpacesCurrentCCUResponse> dataCallback)
        {
            //Stop if user didn't have OrgId
            if (string.IsNullOrEmpty(orgId))
            {
                Debug.Log($"[{TAG}] Skip if user didn't have OrgId");
                // This uses the parameter rather than the field, because the fields are not
                // assigned on this early-return path.
                dataCallback.Invoke(null);
                return;
            }

            this.orgId = orgId;
            this.dataCallback = dataCallback;

            CommonComponent.ManagerComponent<VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetBuildingsAndSpacesCurrentCCU(orgId, OnGetOrgBuildingCcuComplete, OnGetOrgBuildingCcuFailed);
        }

        void OnGetOrgBuildingCcuComplete(VFB.OMC.BuildingsSpacesCurrentCCUResponse currentCCUResponse)
        {
            if (currentCCUResponse == null || currentCCUResponse.buildingCurrentCCUList == null)
            {
                Debug.LogError($"[{TAG}::OnGetOrgBuildingCcuComplete] Org buildings CCU data is null! orgId: {orgId}");
                dataCallback.Invoke(null);
                return;
            }

            Debug.Log($"[{TAG}::OnGetOrgBuildingCcuComplete]");
            dataCallback.Invoke(currentCCUResponse);
        }

        void OnGetOrgBuildingCcuFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetOrgBuildingCcuFailed] OrgId: {orgId} Code: {errorRes.Code} Msg: {errorRes.Msg}");
            dataCallback.Invoke(null);
        }
    }
}
