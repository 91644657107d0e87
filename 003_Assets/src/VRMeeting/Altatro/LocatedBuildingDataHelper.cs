/*
 * Works out which building the user's current room belongs to and reports it as a
 * VfbSpaceInfoBasic with a name and a space_id. It reads the current room token from the session
 * data and looks up that room's org meeting data. A room that is itself a container is answered at
 * once from the local model. Any other room triggers a space-info request for its
 * belongToContainer id. Null is passed back when the org model is missing, when the request fails,
 * or when the response or its space is null.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    internal class LocatedBuildingDataHelper
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::LocatedBuildingDataHelper";

        /// <summary>
        /// This is kept only so the callback log lines can name the org.
        /// </summary>
        string orgId;
        System.Action<VFB.OMC.VfbSpaceInfoBasic> dataCallback;

        public LocatedBuildingDataHelper(System.Action<VFB.OMC.VfbSpaceInfoBasic> dataCallback)
        {
            string roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            var orgModel = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
            if(orgModel == null)
            {
                Debug.LogError($"[{TAG}] orgModel is null!");
                dataCallback.Invoke(null);
                return;
            }
            Debug.Log($"[{TAG}::UpdateOrgMeetingInfo] Current orgId: {orgModel.orgId} orgMeetingType {orgModel.orgMeetingType} orgName: {orgModel.name}");
            this.orgId = orgModel.orgId;

            var isContainer = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(roomToken);
            // A container is its own building, so its roomId serves as the space_id and no request
            // is sent. dataCallback is left unassigned on this path because no callback will need
            // it.
            if (isContainer)
            {
                var spaceInfoBasic = new VFB.OMC.VfbSpaceInfoBasic();
                spaceInfoBasic.name = orgModel.name;
                spaceInfoBasic.space_id = orgModel.roomId;
                dataCallback.Invoke(spaceInfoBasic);
                return;
            }

            this.dataCallback = dataCallback;

            var spaceId = orgModel.belongToContainer;

            CommonComponent.ManagerComponent<VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(spaceId, OnGetSpaceInfoComplete, OnGetSpaceInfoFailed, true);
        }

        void OnGetSpaceInfoComplete(VFB.OMC.VfbSpaceInfo inVfbUserInfos)
        {
            if (inVfbUserInfos == null || inVfbUserInfos.space == null)
            {
                Debug.LogError($"[{TAG}::OnGetSpaceInfoComplete] Open space info is null or empty! OrgId: {orgId}");
                dataCallback.Invoke(null);
                return;
            }

            Debug.Log($"[{TAG}::OnGetSpaceInfoComplete] type: {inVfbUserInfos.space.type} name: {inVfbUserInfos.space.name}");

            var spaceInfoBasic = new VFB.OMC.VfbSpaceInfoBasic();
            spaceInfoBasic.name = inVfbUserInfos.space.name;
            spaceInfoBasic.space_id = inVfbUserInfos.space.space_id;

            dataCallback.Invoke(spaceInfoBasic);
        }

        void OnGetSpaceInfoFailed(VFB.OMC.ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetSpaceInfoFailed] OrgId: {orgId} Code: {errorRes.Code} Msg: {errorRes.Msg}");
            dataCallback.Invoke(null);
        }
    }
}
