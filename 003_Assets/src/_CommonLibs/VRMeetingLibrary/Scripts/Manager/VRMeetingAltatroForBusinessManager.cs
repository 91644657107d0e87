using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting
{
    // The Altatro name of the business (VFB) manager. The work and the data are VRMeetingViverseForBusinessManager's:
    // this component hands every call to that one instance, so both names see the same meetings.
    public class VRMeetingAltatroForBusinessManager : ManagerComponent<VRMeetingAltatroForBusinessManager>
    {
        private VRMeetingViverseForBusinessManager Target
        {
            get { return ManagerComponent<VRMeetingViverseForBusinessManager>.Instance; }
        }

        public string ORG_MEETING_CONTAINER { get { return Target.ORG_MEETING_CONTAINER; } }
        public string ORG_MEETING_PERSISTENT { get { return Target.ORG_MEETING_PERSISTENT; } }
        public string ORG_MEETING_DYNAMIC { get { return Target.ORG_MEETING_DYNAMIC; } }

        public Dictionary<string, OrgMeetingAndTypeModel> ContainerMeetings { get { return Target.ContainerMeetings; } }
        public Dictionary<string, OrgMeetingAndTypeModel> PersistentMeetings { get { return Target.PersistentMeetings; } }
        public Dictionary<string, OrgMeetingAndTypeModel> DynamicMeetings { get { return Target.DynamicMeetings; } }
        public Dictionary<string, VfbUserBuildingInfo> OmcBuildings { get { return Target.OmcBuildings; } }

        public bool UserAutoJoinedSelectedContainer
        {
            get { return Target.UserAutoJoinedSelectedContainer; }
            set { Target.UserAutoJoinedSelectedContainer = value; }
        }

        public bool NeedToWaitUnPublishWindowThenTransit
        {
            get { return Target.NeedToWaitUnPublishWindowThenTransit; }
            set { Target.NeedToWaitUnPublishWindowThenTransit = value; }
        }

        public void RetrieveAllMeetingsOfSelfBelongedOrgs()
        {
            Target.RetrieveAllMeetingsOfSelfBelongedOrgs();
        }

        public void RetrieveAllMeetingsOfOrg(string inOrgId, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Target.RetrieveAllMeetingsOfOrg(inOrgId, inCb, inErrCb);
        }

        public void StockOrgTypeMeetings(OrgMeetingAndTypeModels inData)
        {
            Target.StockOrgTypeMeetings(inData);
        }

        public void RetrieveOrgMeetingTypeByRoomToken(string inRoomToken, CallbackDefs.VoidDelegate inCb = null)
        {
            Target.RetrieveOrgMeetingTypeByRoomToken(inRoomToken, inCb);
        }

        public bool IsMeetingOrgTypeContainer(string inRoomToken)
        {
            return Target.IsMeetingOrgTypeContainer(inRoomToken);
        }

        public bool IsMeetingOrgTypePersistent(string inRoomToken)
        {
            return Target.IsMeetingOrgTypePersistent(inRoomToken);
        }

        public bool IsMeetingOrgTypeDynamic(string inRoomToken)
        {
            return Target.IsMeetingOrgTypeDynamic(inRoomToken);
        }

        public string GetOrgMeetingType(string inRoomToken)
        {
            return Target.GetOrgMeetingType(inRoomToken);
        }

        public OrgMeetingAndTypeModel GetOrgMeetingData(string inRoomToken)
        {
            return Target.GetOrgMeetingData(inRoomToken);
        }

        public List<OrgMeetingAndTypeModel> GetSameContainerSpaces(string inContainerToken)
        {
            return Target.GetSameContainerSpaces(inContainerToken);
        }

        public void CheckMeetingRoomLocked(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Target.CheckMeetingRoomLocked(inRoomToken, inCb, inErrCb);
        }

        public void CheckUserValidationOfCurrentDynamicSpace(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Target.CheckUserValidationOfCurrentDynamicSpace(inRoomToken, inCb, inErrCb);
        }

        public void CheckUserValidationOfContainerOrPersistentSpace(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Target.CheckUserValidationOfContainerOrPersistentSpace(inRoomToken, inCb, inErrCb);
        }

        public void CreateNewContainerSelectionUi(VfbUserInfo inUserInfo, Vector3 inPos, Vector3 inRot)
        {
            Target.CreateNewContainerSelectionUi(inUserInfo, inPos, inRot);
        }

        public void CloseNewContainerSelectionUi()
        {
            Target.CloseNewContainerSelectionUi();
        }

        public void SaveUserSelectedOrgAndContainer(string inUserSelectedOrgId, string inUserSelectedContainer)
        {
            Target.SaveUserSelectedOrgAndContainer(inUserSelectedOrgId, inUserSelectedContainer);
        }

        public bool IsGuestAndAllowBackToContainer()
        {
            return Target.IsGuestAndAllowBackToContainer();
        }

        public void CacheOmcUserBuildingInfo(VfbUserBuildingInfos inData)
        {
            Target.CacheOmcUserBuildingInfo(inData);
        }

        public bool IsSelfCurrentRoomOwner()
        {
            return Target.IsSelfCurrentRoomOwner();
        }

        public void ClearMeetingsData()
        {
            Target.ClearMeetingsData();
        }
    }
}
