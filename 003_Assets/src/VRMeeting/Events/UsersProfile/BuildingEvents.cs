/*
 * Message objects for the avatar web panel, the building switcher, the user profile panel and
 * organization building data. Each class only carries data: its fields are readonly and set once
 * in a constructor with no validation, so null or empty values pass straight through to whoever
 * reads them. Payload-free classes act as bare signals, and the open and close classes hand over
 * the panel controller instance. The Request classes carry at most a string id, while the Response
 * classes carry model objects.
 */
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.UsersProfile;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Events.UsersProfile
{
    /// <summary>
    /// Open/close panel UI
    /// </summary>
    public class OpenOrCloseAvatarWebPanelEvent { }

    /// <summary>
    ///Avatar webpanel is opened
    /// </summary>
    public class AvatarWebPanelOpenEvent
    {
        /// <summary>
        /// Readonly fixes only which controller this event points to; any subscriber that receives
        /// the controller object can still change it.
        /// </summary>
        public readonly AvatarWebPanelController panelController;
        public AvatarWebPanelOpenEvent(AvatarWebPanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    /// <summary>
    /// Mirrors the open event with the same payload type, so subscribers receive the controller
    /// instance that closed.
    /// </summary>
    public class AvatarWebPanelCloseEvent
    {
        public readonly AvatarWebPanelController panelController;
        public AvatarWebPanelCloseEvent(AvatarWebPanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    /// <summary>
    /// Open/close panel UI
    /// </summary>
    public class OpenOrCloseSwitchBuildingPanelEvent
    {
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        /// <summary>
        /// This initializer runs before either constructor body, so the parameterless form keeps
        /// NONE and the other constructor overwrites it with the value passed in.
        /// </summary>
        public readonly VRMeeting.Altatro.VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI openFromUi = VRMeeting.Altatro.VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE;

        /// <summary>
        /// Leaves position at Vector3.zero and rotation at default Quaternion, whose four
        /// components are all zero rather than Quaternion.identity (0,0,0,1), so this rotation is
        /// not a valid orientation.
        /// </summary>
        public OpenOrCloseSwitchBuildingPanelEvent() { }

        public OpenOrCloseSwitchBuildingPanelEvent(VRMeeting.Altatro.VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inOpenFromUi, Vector3 inPos, Quaternion inRot)
        {
            openFromUi = inOpenFromUi;
            position = inPos;
            rotation = inRot;
        }
    }

    /// <summary>
    ///SwitchBuildingPanel is opened
    /// </summary>
    public class SwitchBuildingPanelOpenEvent
    {
        public readonly SwitchBuildingPanelController panelController;
        public SwitchBuildingPanelOpenEvent(SwitchBuildingPanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    public class SwitchBuildingPanelCloseEvent
    {
        public readonly SwitchBuildingPanelController panelController;
        public SwitchBuildingPanelCloseEvent(SwitchBuildingPanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    /// <summary>
    /// Open/close user profile panel
    /// </summary>
    public class OpenOrCloseUserProfilePanelEvent { }

    /// <summary>
    /// The wanted state is explicit in isVisible, whereas the open-or-close event above carries no
    /// state at all.
    /// </summary>
    public class ShowHideUserProfilePanelEvent
    {
        public readonly bool isVisible;
        public ShowHideUserProfilePanelEvent(bool isVisible)
        {
            this.isVisible = isVisible;
        }
    }

    /// <summary>
    /// user profile panel is opened
    /// </summary>
    public class UserProfilePanelOpenEvent
    {
        public readonly UserProfilePanelController panelController;
        public UserProfilePanelOpenEvent(UserProfilePanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    public class UserProfilePanelCloseEvent
    {
        public readonly UserProfilePanelController panelController;
        public UserProfilePanelCloseEvent(UserProfilePanelController panelController)
        {
            this.panelController = panelController;
        }
    }

    /// <summary>
    /// Request UserProfilePanel fetching organization's information data
    /// </summary>
    public class RequestUserOrgInfoDataEvent { }
    public class ResponseUserOrgInfoDataEvent
    {
        public readonly OrgMeetingAndTypeModels orgBuildings;
        /// <summary>
        /// Readonly protects only the list reference; the sender or any reader can still add or
        /// remove entries after the event is built.
        /// </summary>
        public readonly System.Collections.Generic.List<string> ownedBuildingList;
        public ResponseUserOrgInfoDataEvent(OrgMeetingAndTypeModels orgBuildings, System.Collections.Generic.List<string> ownedBuildingList)
        {
            this.orgBuildings = orgBuildings;
            this.ownedBuildingList = ownedBuildingList;
        }
    }

    /// <summary>
    /// Request org's all buildings datad
    /// </summary>
    public class RequestOrgBuildingDataEvent { }
    /// <summary>
    /// Request org's all buildings datad
    /// </summary>
    public class RequestRefreshOrgBuildingDataEvent
    {
        public readonly string orgId;
        /// <summary>
        /// The id is stored as given; null or empty strings are not rejected.
        /// </summary>
        public RequestRefreshOrgBuildingDataEvent(string orgId)
        {
            this.orgId = orgId;
        }
    }
    /// <summary>
    /// Response with org's buildings data
    /// </summary>
    public class ResponseOrgBuildingDataEvent
    {
        public readonly string orgId;
        public readonly OrgMeetingAndTypeModels orgBuildingModels;
        public readonly VfbSpaceInfoBasic locatedBuilding;
        public readonly VfbOrgBuildings orgBuildingInfos;
        public readonly BuildingsSpacesCurrentCCUResponse currentCCUResponse;
        /// <summary>
        /// All five references are stored without checks, so any of them, such as locatedBuilding
        /// or currentCCUResponse, may arrive null if the sender passed null.
        /// </summary>
        public ResponseOrgBuildingDataEvent(string orgId, OrgMeetingAndTypeModels orgBuildingModels, VfbSpaceInfoBasic locatedBuilding, VfbOrgBuildings orgBuildingInfos, BuildingsSpacesCurrentCCUResponse currentCCUResponse)
        {
            this.orgId = orgId;
            this.orgBuildingModels = orgBuildingModels;
            this.locatedBuilding = locatedBuilding;
            this.orgBuildingInfos = orgBuildingInfos;
            this.currentCCUResponse = currentCCUResponse;
        }
    }

    /// <summary>
    /// Open org's shared container door
    /// </summary>
    public class OpenContainerDoorEntryEvent
    {
        /// <summary>
        /// Carries one building model, the singular type, not the collection type held by the
        /// response events.
        /// </summary>
        public readonly OrgMeetingAndTypeModel orgBuilding;
        public OpenContainerDoorEntryEvent(OrgMeetingAndTypeModel orgBuilding)
        {
            this.orgBuilding = orgBuilding;
        }
    }
}
