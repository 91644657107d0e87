/*
 * Gathers the data a meeting space needs from several asynchronous services and hands it over in
 * one callback once every request has answered. Each public method on VfbDataRequestHelper stores
 * a combining callback and then starts one or more private Retrieve methods. Each Retrieve method
 * adds a DataType to a pending list and creates a small helper object; when that helper calls
 * back, the result goes into a shared table and the key is removed. UpdateRequest runs the stored
 * callback when nothing is pending and no batch is still being started. The helper classes defined
 * below query the OMC manager or the dynamic-session web service. They call back on success, on
 * failure and on empty input, handing over an empty table or null, so a batch is not left waiting
 * on a failed request.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

using VRMeeting.Data;
using VRMeeting.Models;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro
{
    /// <summary>
    /// An instance serves a single request. Every public call overwrites callback, and dataTable is
    /// never cleared, so filling the same DataType a second time reaches Dictionary.Add with an
    /// existing key, which throws ArgumentException.
    /// </summary>
    public class VfbDataRequestHelper
    {
        /// <summary>
        /// Keys for both the pending list and the result table. OwnedBuilding is stored alongside
        /// BuildingModel but never enters the pending list, so it completes together with
        /// BuildingModel.
        /// </summary>
        private enum DataType
        {
            OwnerInfo,
            PublicSpaceInfo,
            SessionInvitedList,
            BuildingMemberList,
            BuildingModel,
            OwnedBuilding,
            LocatedBuilding,
            BuildingInfo,
            BuildingCCU,
        }

        internal static readonly string TAG = nameof(VfbDataRequestHelper);
        
        /// <summary>
        /// The combining step set by the latest public request. It reads the table and invokes the
        /// caller's delegate, and it is not cleared after it runs.
        /// </summary>
        private System.Action callback;
        private Dictionary<DataType, object> dataTable = new Dictionary<DataType, object>();
        /// <summary>
        /// Keys still awaiting an answer. A key is added before its helper starts and removed
        /// inside that helper's callback, so an empty list means every started request has
        /// returned.
        /// </summary>
        private List<DataType> requestDataList = new List<DataType>();
        /// <summary>
        /// True while a batch of several requests is being started. Some helpers call back
        /// synchronously from their constructor, for example on an empty id, which can empty the
        /// pending list mid-batch; this flag keeps UpdateRequest from firing until EndIssuing.
        /// </summary>
        private bool isIssuing = false;

        /// <summary>
        /// Chooses the requests by comparing the meeting type against constants on the business
        /// manager, with roomToken as the building or space id. Entries a branch does not request
        /// are absent from the table and reach the caller as null; for example, a container meeting
        /// yields owners and public room data but null invited and member lists.
        /// </summary>
        public void RequestSpaceOwnerData(OrgMeetingAndTypeModel meetingData,
                                          System.Action<Dictionary<string, VfbOwnerInfoBasic>,
                                          PublicMeetingRoomData,
                                          List<VfbUserInfo>,
                                          List<VfbUserInfoBasic>> dataCallback)
        {
            Debug.Log($"[{TAG}::RequestSpaceOwnerData] orgMeetingType: {meetingData.orgMeetingType}");

            callback = () =>
            {
                var ownerTable = ParseDataFromTable<Dictionary<string, VfbOwnerInfoBasic>>(DataType.OwnerInfo);
                var publicRoomData = ParseDataFromTable<PublicMeetingRoomData>(DataType.PublicSpaceInfo);
                var inviteUserList = ParseDataFromTable<List<VfbUserInfo>>(DataType.SessionInvitedList);
                var memberList = ParseDataFromTable<List<VfbUserInfoBasic>>(DataType.BuildingMemberList);
                
                dataCallback(ownerTable, publicRoomData, inviteUserList, memberList);
            };

            // Container: roomToken is used as a building id for both lookups. Trace: isIssuing
            // becomes true, the list grows to [OwnerInfo] and then to [OwnerInfo,
            // PublicSpaceInfo]. The later of the two answers fires the callback, or EndIssuing
            // does if both answered synchronously.
            if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER) {
                string buildingId = meetingData.roomToken;
                isIssuing = true;
                RetrieveBuildingOwnerData(buildingId);
                RetrievePublicSpaceData(buildingId);
                EndIssuing();
            }
            else if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT) {
                string spaceId = meetingData.roomToken;
                isIssuing = true;
                RetrieveSpaceOwnerData(spaceId);
                RetrievePublicSpaceData(spaceId);
                EndIssuing();
            }
            else if (meetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC) {
                string spaceId = meetingData.roomToken;
                string buildingId = meetingData.belongToContainer;
                new DynamicSessionChecker(spaceId, (sessionData) =>
                {
                    isIssuing = true;
                    // With a live session, the owners are the session creator, and the invited and
                    // member lists are also fetched. With no session, only building owners are
                    // fetched, and the other entries come back null.
                    if (sessionData != null) {
                        RetrieveSessionOwnerData(sessionData);
                        RetrieveSessionInvitedList(sessionData);
                        RetrieveBuildingMemberList(buildingId);
                    }
                    else {
                        RetrieveBuildingOwnerData(buildingId);
                    }
                    EndIssuing();
                });
            }
            else {
                // An unknown type answers at once with four nulls, although callback has already
                // been replaced above.
                Debug.LogError($"[{TAG}::RequestSpaceOwnerData] Unknown orgMeetingType! {meetingData.orgMeetingType}");
                dataCallback(null, null, null, null);
            }
        }
        
        /// <summary>
        /// This is a single request, so no issuing guard is used. Because callback is set first, a
        /// synchronous answer (empty buildingId) still finds it and fires immediately.
        /// </summary>
        public void RequestBuildingOwnerData(string buildingId, System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback)
        {
            Debug.Log($"[{TAG}::RequestBuildingOwnerData] buildingId: {buildingId}");
            
            callback = () =>
            {
                var ownerTable = ParseDataFromTable<Dictionary<string, VfbOwnerInfoBasic>>(DataType.OwnerInfo);
                dataCallback(ownerTable);
            };
            
            RetrieveBuildingOwnerData(buildingId);
        }

        /// <summary>
        /// Runs the same three lookups as the dynamic branch of RequestSpaceOwnerData, but without
        /// first checking for a live session.
        /// </summary>
        public void RetrieveDynamicSessionData(long sessionId, string creatorId, string buildingId, 
                                               System.Action<Dictionary<string, VfbOwnerInfoBasic>,
                                               List<VfbUserInfo>,
                                               List<VfbUserInfoBasic>> dataCallback)
        {
            Debug.Log($"[{TAG}::RetrieveDynamicSessionData]");

            callback = () =>
            {
                var ownerTable = ParseDataFromTable<Dictionary<string, VfbOwnerInfoBasic>>(DataType.OwnerInfo);
                var inviteUserList = ParseDataFromTable<List<VfbUserInfo>>(DataType.SessionInvitedList);
                var memberList = ParseDataFromTable<List<VfbUserInfoBasic>>(DataType.BuildingMemberList);
                
                dataCallback(ownerTable, inviteUserList, memberList);
            };

            // Only id and creatorAccountId are set. The owner helper reads the creator id, and the
            // invited-list helper receives this same object.
            DynamicSessionData dummySessionData = new DynamicSessionData();
            dummySessionData.id = sessionId;
            dummySessionData.creatorAccountId = creatorId;
            
            isIssuing = true;
            RetrieveSessionOwnerData(dummySessionData);
            RetrieveSessionInvitedList(dummySessionData);
            RetrieveBuildingMemberList(buildingId);
            EndIssuing();
        }

        #region [Data Request]
        
        /// <summary>
        /// Every Retrieve method follows one pattern: register the key, start the helper, and in
        /// its callback store the result, unregister the key and call UpdateRequest. Each request
        /// fills OwnerInfo through exactly one of the three owner methods, since a second one would
        /// throw on Add.
        /// </summary>
        private void RetrieveBuildingOwnerData(string buildingId)
        {
            requestDataList.Add(DataType.OwnerInfo);
            new BuildingOwnerDataHelper(buildingId, (ownerTable) =>
            {
                dataTable.Add(DataType.OwnerInfo, ownerTable);
                requestDataList.Remove(DataType.OwnerInfo);
                UpdateRequest();
            });
        }
        
        private void RetrieveSpaceOwnerData(string spaceId)
        {
            requestDataList.Add(DataType.OwnerInfo);
            new SpaceOwnerDataHelper(spaceId, (ownerTable) =>
            {
                dataTable.Add(DataType.OwnerInfo, ownerTable);
                requestDataList.Remove(DataType.OwnerInfo);
                UpdateRequest();
            });
        }
        
        private void RetrieveSessionOwnerData(DynamicSessionData sessionData)
        {
            requestDataList.Add(DataType.OwnerInfo);
            new SessionOwnerDataHelper(sessionData, (ownerTable) =>
            {
                dataTable.Add(DataType.OwnerInfo, ownerTable);
                requestDataList.Remove(DataType.OwnerInfo);
                UpdateRequest();
            });
        }

        private void RetrievePublicSpaceData(string spaceId)
        {
            requestDataList.Add(DataType.PublicSpaceInfo);
            new PublicSpaceChecker(spaceId, (publicRoomData) =>
            {
                dataTable.Add(DataType.PublicSpaceInfo, publicRoomData);
                requestDataList.Remove(DataType.PublicSpaceInfo);
                UpdateRequest();
            });
        }

        private void RetrieveSessionInvitedList(DynamicSessionData sessionData)
        {
            requestDataList.Add(DataType.SessionInvitedList);
            new SessionInvitedListHelper(sessionData, (inviteUserList) =>
            {
                dataTable.Add(DataType.SessionInvitedList, inviteUserList);
                requestDataList.Remove(DataType.SessionInvitedList);
                UpdateRequest();
            });
        }
        
        private void RetrieveBuildingMemberList(string buildingId)
        {
            requestDataList.Add(DataType.BuildingMemberList);
            new BuildingMemberDataHelper(buildingId, (memberList) =>
            {
                dataTable.Add(DataType.BuildingMemberList, memberList);
                requestDataList.Remove(DataType.BuildingMemberList);
                UpdateRequest();
            });
        }

        /// <summary>
        /// A single request, like RequestBuildingOwnerData. The building models and the owned
        /// building ids both arrive from one helper.
        /// </summary>
        public void RequestUserOrgInfoData(string orgId, System.Action<OrgMeetingAndTypeModels, List<string>> dataCallback)
        {
            Debug.Log($"[{TAG}::RequestUserOrgInfoData] orgId: {orgId}");

            callback = () =>
            {
                var buildingModels = ParseDataFromTable<OrgMeetingAndTypeModels>(DataType.BuildingModel);
                var ownedBuildingList = ParseDataFromTable<List<string>>(DataType.OwnedBuilding);
                dataCallback(buildingModels, ownedBuildingList);
            };

            RetrieveUserOrgInfoData(orgId);
        }
        
        /// <summary>
        /// Only BuildingModel is tracked as pending. OwnedBuilding is stored in the same callback
        /// before the key is removed, so it is present whenever BuildingModel is.
        /// </summary>
        private void RetrieveUserOrgInfoData(string orgId)
        {
            requestDataList.Add(DataType.BuildingModel);
            new OrgBuildingModelDataHelper(orgId, (buildingModels, ownedBuildingList) =>
            {
                dataTable.Add(DataType.OwnedBuilding, ownedBuildingList);
                dataTable.Add(DataType.BuildingModel, buildingModels);
                requestDataList.Remove(DataType.BuildingModel);
                UpdateRequest();
            });
        }
        
        /// <summary>
        /// Starts four independent lookups in one guarded batch. Any helper that returned null
        /// reaches the caller as null.
        /// </summary>
        public void RequestSwitchBuildingData(string orgId, System.Action<OrgMeetingAndTypeModels, VfbSpaceInfoBasic, VfbOrgBuildings, BuildingsSpacesCurrentCCUResponse> dataCallback)
        {
            Debug.Log($"[{TAG}::RequestSwitchBuildingData] orgId: {orgId}");
            
            callback = () =>
            {
                var buildingModels = ParseDataFromTable<OrgMeetingAndTypeModels>(DataType.BuildingModel);
                var locatedBuilding = ParseDataFromTable<VfbSpaceInfoBasic>(DataType.LocatedBuilding);
                var orgBuildings = ParseDataFromTable<VfbOrgBuildings>(DataType.BuildingInfo);
                var buildingCcu = ParseDataFromTable<BuildingsSpacesCurrentCCUResponse>(DataType.BuildingCCU);
                
                dataCallback(buildingModels, locatedBuilding, orgBuildings, buildingCcu);
            };
            
            isIssuing = true;
            RetrieveUserOrgInfoData(orgId);
            RetrieveLocatedBuilding();
            RetrieveOrgBuildingInfo(orgId);
            RetrieveOrgBuildingCcuInfo(orgId);
            EndIssuing();
        }
        
        private void RetrieveLocatedBuilding()
        {
            requestDataList.Add(DataType.LocatedBuilding);
            new LocatedBuildingDataHelper((spaceInfo) =>
            {
                dataTable.Add(DataType.LocatedBuilding, spaceInfo);
                requestDataList.Remove(DataType.LocatedBuilding);
                UpdateRequest();
            });
        }

        private void RetrieveOrgBuildingInfo(string orgId)
        {
            requestDataList.Add(DataType.BuildingInfo);
            new OrgBuildingInfoDataHelper(orgId, (orgBuildings) =>
            {
                dataTable.Add(DataType.BuildingInfo, orgBuildings);
                requestDataList.Remove(DataType.BuildingInfo);
                UpdateRequest();
            });
        }
        
        private void RetrieveOrgBuildingCcuInfo(string orgId)
        {
            requestDataList.Add(DataType.BuildingCCU);
            new BuildingCCUDataHelper(orgId, (buildingCcu) =>
            {
                dataTable.Add(DataType.BuildingCCU, buildingCcu);
                requestDataList.Remove(DataType.BuildingCCU);
                UpdateRequest();
            });
        }
        
        /// <summary>
        /// Same batch as RequestSwitchBuildingData, minus the located-building lookup.
        /// </summary>
        public void RefreshBuildingData(string orgId, System.Action<OrgMeetingAndTypeModels, VfbOrgBuildings, BuildingsSpacesCurrentCCUResponse> dataCallback)
        {
            Debug.Log($"[{TAG}::RefreshBuildingData] orgId: {orgId}");
            
            callback = () =>
            {
                var buildingModels = ParseDataFromTable<OrgMeetingAndTypeModels>(DataType.BuildingModel);
                var orgBuildings = ParseDataFromTable<VfbOrgBuildings>(DataType.BuildingInfo);
                var buildingCcu = ParseDataFromTable<BuildingsSpacesCurrentCCUResponse>(DataType.BuildingCCU);
                
                dataCallback(buildingModels, orgBuildings, buildingCcu);
            };
            
            isIssuing = true;
            RetrieveUserOrgInfoData(orgId);
            RetrieveOrgBuildingInfo(orgId);
            RetrieveOrgBuildingCcuInfo(orgId);
            EndIssuing();
        }

        #endregion

        /// <summary>
        /// Returns default, which is null for these reference types, when the key was never stored
        /// or holds null; otherwise it casts. A stored value of another type would throw
        /// InvalidCastException.
        /// </summary>
        private T ParseDataFromTable<T>(DataType type)
        {
            if (dataTable.ContainsKey(type) == false ||
                dataTable[type] == null) return default;
            
            return (T)dataTable[type];
        }
        
        /// <summary>
        /// Each completing helper calls this. With three pending keys, the first two calls do
        /// nothing and the third runs the callback, provided EndIssuing has already cleared the
        /// guard.
        /// </summary>
        private void UpdateRequest()
        {
            if (callback != null && isIssuing == false && requestDataList.Count <= 0) callback();
        }

        /// <summary>
        /// Clears the guard and re-checks. This covers batches whose helpers all answered
        /// synchronously, where no later completion would call UpdateRequest.
        /// </summary>
        private void EndIssuing()
        {
            isIssuing = false;
            UpdateRequest();
        }
    }

    /// <summary>
    /// 取得 Building Owner 資訊
    /// </summary>
    internal class BuildingOwnerDataHelper
    {
        private static readonly string TAG = $"{VfbDataRequestHelper.TAG}::BuildingOwnerDataHelper";
        
        private System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback;
        private Dictionary<string, VfbOwnerInfoBasic> ownerTable = new Dictionary<string, VfbOwnerInfoBasic>();

        /// <summary>
        /// An empty id answers synchronously inside the constructor with an empty table, before
        /// dataCallback is stored. Otherwise the building info is requested from the OMC manager,
        /// and one of the two handlers below reports back.
        /// </summary>
        public BuildingOwnerDataHelper(string buildingId, System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback)
        {
            if (string.IsNullOrEmpty(buildingId))
            {
                Debug.Log($"[{TAG}] Skip if buildingId is null or empty");
                dataCallback(ownerTable);
                return;
            }

            this.dataCallback = dataCallback;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(
                buildingId,
                OnGetBuildingOwnerComplete,
                OnGetBuildingOwnerFailed,
                true);
        }

        /// <summary>
        /// Null response parts are logged and yield an empty table. Owners with an empty acc_id are
        /// skipped, and a repeated acc_id keeps its first entry, so two records for one account
        /// give one entry.
        /// </summary>
        private void OnGetBuildingOwnerComplete(VfbBuildingInfo buildingInfo)
        {
            if (buildingInfo == null || buildingInfo.building_info == null || buildingInfo.building_info.ownerList == null) {
                Debug.LogError($"[{TAG}::OnGetBuildingOwnerComplete] Building owner data is null");
            }
            else {
                Debug.Log($"[{TAG}::OnGetBuildingOwnerComplete] Building owner count: {buildingInfo.building_info.ownerList.Count}");

                foreach (var owner in buildingInfo.building_info.ownerList)
                {
                    if (string.IsNullOrEmpty(owner.acc_id) == false && ownerTable.ContainsKey(owner.acc_id) == false) {
                        Debug.Log($"[{TAG}::OnGetBuildingOwnerComplete] Add building owner: {owner.name.GetHideString(3)}");
                        ownerTable.Add(owner.acc_id, owner);
                    }
                }
            }
            
            dataCallback(ownerTable);
        }

        /// <summary>
        /// A failure still reports the empty table, so the combining helper's pending key is
        /// cleared.
        /// </summary>
        private void OnGetBuildingOwnerFailed(ErrorResponse error)
        {
            Debug.LogError($"[{TAG}::OnGetBuildingOwnerFailed] error Code: {error.Code} Result: {error.Result} Msg: {error.Msg}");
            dataCallback(ownerTable);
        }
    }

    /// <summary>
    /// 取得 Space Owner 資訊
    /// </summary>
    internal class SpaceOwnerDataHelper
    {
        private static readonly string TAG = $"{VfbDataRequestHelper.TAG}::SpaceOwnerDataHelper";
        
        private System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback;
        private Dictionary<string, VfbOwnerInfoBasic> ownerTable = new Dictionary<string, VfbOwnerInfoBasic>();

        /// <summary>
        /// Same flow as BuildingOwnerDataHelper, but reads ownerList from the space info.
        /// </summary>
        public SpaceOwnerDataHelper(string spaceId, System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback)
        {
            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.Log($"[{TAG}] Skip if spaceId is null or empty");
                dataCallback(ownerTable);
                return;
            }

            this.dataCallback = dataCallback;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(
                spaceId,
                OnGetSpaceOwnerComplete,
                OnGetSpaceOwnerFailed,
                true);
        }

        private void OnGetSpaceOwnerComplete(VfbSpaceInfo spaceInfo)
        {
            if (spaceInfo == null || spaceInfo.space == null || spaceInfo.space.ownerList == null) {
                Debug.LogError($"[{TAG}::OnGetSpaceOwnerComplete] Space owner data is null");
            }
            else {
                Debug.Log($"[{TAG}::OnGetSpaceOwnerComplete] Space owner count: {spaceInfo.space.ownerList.Count}");

                foreach (var owner in spaceInfo.space.ownerList)
                {
                    if (string.IsNullOrEmpty(owner.acc_id) == false && ownerTable.ContainsKey(owner.acc_id) == false) {
                        Debug.Log($"[{TAG}::OnGetSpaceOwnerComplete] Add space owner: {owner.name.GetHideString(3)}");
                        ownerTable.Add(owner.acc_id, owner);
                    }
                }
            }
            
            dataCallback(ownerTable);
        }

        private void OnGetSpaceOwnerFailed(ErrorResponse error)
        {
            Debug.LogError($"[{TAG}::OnGetSpaceOwnerFailed] error Code: {error.Code} Result: {error.Result} Msg: {error.Msg}");
            dataCallback(ownerTable);
        }
    }

    /// <summary>
    /// 檢查當前是否有 Dynamic Session
    /// </summary>
    internal class DynamicSessionChecker
    {
        private static readonly string TAG = $"{VfbDataRequestHelper.TAG}::DynamicSessionChecker";
        
        private System.Action<DynamicSessionData> dataCallback;
        private DynamicSessionData sessionData;

        /// <summary>
        /// A null or empty spaceId answers synchronously with null. Otherwise it queries sessions
        /// for spaceId over a ten-minute window, from five minutes before to five minutes after the
        /// local current time.
        /// </summary>
        public DynamicSessionChecker(string spaceId, System.Action<DynamicSessionData> dataCallback)
        {
            if (string.IsNullOrEmpty(spaceId)) {
                Debug.Log($"[{TAG}] Skip if spaceId is null or empty");
                dataCallback(sessionData);
                return;
            }

            this.dataCallback = dataCallback;
            RetrieveDynamicSessionTimePreiodInputModel retrieveDynamicSessionTimePreiodInputModel = new RetrieveDynamicSessionTimePreiodInputModel();
            var nowTime = DateTime.Now.AddMinutes(-5);
            var futureTime = DateTime.Now.AddMinutes(5);
            retrieveDynamicSessionTimePreiodInputModel.startTimestamp = TimeUtils.TimeUtility.DateTimeToTimestamp(nowTime);
            retrieveDynamicSessionTimePreiodInputModel.endTimestamp = TimeUtils.TimeUtility.DateTimeToTimestamp(futureTime);
            retrieveDynamicSessionTimePreiodInputModel.token = spaceId;

            VrMeetingWebServiceHelperForVfbDynamicSession dynamicSessions = new VrMeetingWebServiceHelperForVfbDynamicSession();
            dynamicSessions.RetrieveDynamicSessionTimePeriodRequest(retrieveDynamicSessionTimePreiodInputModel, OnRetrieveDynamicSessionComplete, OnRetrieveDynamicSessionError);
        }

        private void OnRetrieveDynamicSessionComplete(string msg)
        {
            Debug.Log($"[{TAG}::OnRetrieveDynamicSessionComplete]");

            // Picks the first session in response order that is not removed and whose span
            // contains the current timestamp. Start is inclusive and end exclusive, so a session
            // ending exactly now is skipped. With no match or no sessions array, null is passed
            // on.
            var dataModel = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
            if (dataModel != null && dataModel.sessions != null)
            {
                long currentTime = TimeUtils.TimeUtility.GetCurTimeStamp();

                foreach (var session in dataModel.sessions)
                {
                    // 取得當前可用的 Session
                    if (session.removed == false && currentTime >= session.sessionStartTime && currentTime < session.sessionEndTime) {
                        sessionData = session;
                        break;
                    }
                }
            }
            
            dataCallback(sessionData);
        }

        /// <summary>
        /// An error also gives null, which RequestSpaceOwnerData treats as no live session, falling
        /// back to building owners.
        /// </summary>
        private void OnRetrieveDynamicSessionError(string msg)
        {
            Debug.LogError($"[{TAG}::OnRetrieveDynamicSessionError]: " + msg);
            dataCallback(sessionData);
        }
    }

    /// <summary>
    /// 取得 Dynamic Session Owner 資訊
    /// </summary>
    internal class SessionOwnerDataHelper
    {
        private static readonly string TAG = $"{VfbDataRequestHelper.TAG}::SessionOwnerDataHelper";
        
        private System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback;
        private Dictionary<string, VfbOwnerInfoBasic> ownerTable = new Dictionary<string, VfbOwnerInfoBasic>();

        /// <summary>
        /// A null session answers synchronously with an empty table. Otherwise it looks up user
        /// info for the creator's account id alone.
        /// </summary>
        public SessionOwnerDataHelper(DynamicSessionData sessionData, System.Action<Dictionary<string, VfbOwnerInfoBasic>> dataCallback)
        {
            if (sessionData == null)
            {
                Debug.Log($"[{TAG}] Skip if dynamic session data is null");
                dataCallback(ownerTable);
                return;
            }

            this.dataCallback = dataCallback;

            string[] accountIdList = new string[] { sessionData.creatorAccountId };
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accountIdList, OnGetHostInfoComplete, OnGetHostInfoFailed, false);
        }

        /// <summary>
        /// Copies each returned member's acc_id, name and email into a VfbOwnerInfoBasic. Unlike
        /// the building and space helpers, entries are added without checks, so a repeated or null
        /// acc_id makes Dictionary.Add throw.
        /// </summary>
        private void OnGetHostInfoComplete(VfbUserInfos vfbUserInfos)
        {
            Debug.Log($"[{TAG}::OnGetHostInfoComplete]");

            if (vfbUserInfos == null || vfbUserInfos.members == null) {
                Debug.LogError($"[{TAG}::OnGetHostInfoComplete] VfbUserInfos is null!");
            }
            else {
                foreach (var member in vfbUserInfos.members)
                {
                    Debug.Log($"[{TAG}::OnGetHostInfoComplete] Add host : {member.name.GetHideString(3)}");
                        
                    var basicInfo = new VfbOwnerInfoBasic();
                    basicInfo.acc_id = member.acc_id;
                    basicInfo.name = member.name;
                    basicInfo.email = member.email;
                    ownerTable.Add(member.acc_id, basicInfo);
                }
            }
                
            dataCallback(ownerTable);
        }

        /// <summary>
        /// A failure still reports the empty table, so the pending OwnerInfo key is cleared.
        /// </summary>
        private void OnGetHostInfoFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetHostInfoFailed] {errorRes.Msg}");
            dataCallback(ownerTable);
        }
    }
}
