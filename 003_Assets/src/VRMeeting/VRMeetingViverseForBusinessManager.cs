/*
 * Fetches organization meetings from the VR meeting server and caches them by room token in three
 * dictionaries, one each for container, persistent and dynamic meetings, plus a fourth for
 * per-room type lookups, then answers type, membership and grouping queries from those caches.
 * Each server call builds a new web service helper. JSON replies are parsed with JsonUtility and
 * filed either by StockOrgTypeMeetings or by the room-token type handler. Guest status comes
 * through the event bus: a query event is triggered, and a reply handler stores the answer in a
 * field that callers then read. Handlers subscribed in OnEnable pass show and hide requests to a
 * serialized UI handler, several methods create and replace selection UI prefabs, and
 * ClearMeetingsData empties every cache and runs on destroy.
 */
using CommonComponent;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting
{
    /// <summary>
    /// Derives from ManagerComponent, with itself as the type argument. All cached meeting and
    /// building data lives in instance dictionaries that are created with the object and never
    /// reassigned, so they are never null.
    /// </summary>
    public class VRMeetingViverseForBusinessManager : ManagerComponent<VRMeetingViverseForBusinessManager>
    {
        #region Members
        // Reference
        [SerializeField]
        private VfbUiHandler uiHandler;

        #region VFB UIs
        /// <summary>
        /// Only written through the UserAutoJoinedSelectedContainer setter and reset to false by
        /// ClearMeetingsData; nothing else in this class reads it.
        /// </summary>
        private bool userAutoJoinedSelectedContainer = false;
        /// <summary>
        /// Keyed by roomToken. It holds meetings whose orgMeetingType equals ORG_MEETING_CONTAINER.
        /// StockOrgTypeMeetings merges into it, and a newer entry with the same token replaces the
        /// older one.
        /// </summary>
        private Dictionary<string, OrgMeetingAndTypeModel> containerMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();
        private Dictionary<string, OrgMeetingAndTypeModel> persistentMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();
        private Dictionary<string, OrgMeetingAndTypeModel> dynamicMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();
        /// <summary>
        /// Keyed by building_id and filled by CacheOmcUserBuildingInfo. IsSelfCurrentRoomOwner
        /// looks it up with the current room token, so building ids and room tokens share one key
        /// space here.
        /// </summary>
        private Dictionary<string, VfbUserBuildingInfo> omcBuildings = new Dictionary<string, VfbUserBuildingInfo>();
        /// <summary>
        /// Filled only by OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete, from single-room type
        /// lookups of any type. The IsMeetingOrgType checks let it override the three type
        /// dictionaries, but GetOrgMeetingType and GetOrgMeetingData consult it last.
        /// </summary>
        private Dictionary<string, OrgMeetingAndTypeModel> joinedMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();
        /// <summary>
        /// Each controller field points at the UI instance created most recently. The matching
        /// Create method destroys the previous instance first, so at most one of each kind is
        /// tracked.
        /// </summary>
        private VfbSelectOrgUiController selectOrgUiController;
        private VfbSelectContainerUiController selectContainerUiController;
        private VfbNewSelectContainerUiController newSelectContainerUiController;
        #endregion

        #region Getter / Setter
        public Dictionary<string, OrgMeetingAndTypeModel> ContainerMeetings { get { return containerMeetings; } }
        public Dictionary<string, OrgMeetingAndTypeModel> PersistentMeetings { get { return persistentMeetings; } }
        public Dictionary<string, OrgMeetingAndTypeModel> DynamicMeetings { get { return dynamicMeetings; } }
        public Dictionary<string, VfbUserBuildingInfo> OmcBuildings { get { return omcBuildings; } }
        public bool UserAutoJoinedSelectedContainer { get { return userAutoJoinedSelectedContainer; } set { userAutoJoinedSelectedContainer = value; } }
        #endregion
        #endregion

        #region Org Meeting
        /// <summary>
        /// These strings are compared with the server's orgMeetingType by exact, case-sensitive
        /// equality. The container value is also sent as the type filter in the container retrieval
        /// requests.
        /// </summary>
        public readonly string ORG_MEETING_CONTAINER = "container";
        public readonly string ORG_MEETING_PERSISTENT = "persistent";
        public readonly string ORG_MEETING_DYNAMIC = "dynamic";

        /// <summary>
        /// Only stored here, and logged on every set; nothing in this class reads it.
        /// </summary>
        private bool needToWaitUnPublishWindowThenTransit = false;
        public bool NeedToWaitUnPublishWindowThenTransit
        {
            get { return needToWaitUnPublishWindowThenTransit; }
            set
            {
                needToWaitUnPublishWindowThenTransit = value;
                Debug.Log("[VRMeetingViverseForBusinessManager] needToWaitUnPublishWindowThenTransit : " + needToWaitUnPublishWindowThenTransit.ToString());
            }
        }
        /// <summary>
        /// Holds one pending callback for RetrieveAllMeetingsOfOrg. A second call made before the
        /// first reply overwrites it. The first reply then runs the newer callback once and clears
        /// it, and the later reply finds nothing to run.
        /// </summary>
        private CallbackDefs.VoidDelegate retrieveAllMeetingsOfOrgCb;
        /// <summary>
        /// Set true when RetrieveOrgMeetingTypeByCurrentRoomToken sends its request. Either of its
        /// handlers sets it back to false. RetrieveOrgMeetingTypeByRoomToken reuses those handlers,
        /// so its replies also clear it.
        /// </summary>
        private bool isRetrievingOrgMeetingTypeByCurrentRoomToken = false;
        #endregion // ORG_MEETING
        #region VFB_CHANGED
        /// <summary>
        /// Written only by OnVfbReturnIsGuestAndBackToContainerEvent. It keeps the last answer
        /// until another reply event arrives.
        /// </summary>
        private bool isGuestAndAllowBackToContainer = false;
        #endregion // VFB_CHANGED

        #region Mono
        /// <summary>
        /// Subscribes the eight event handlers. OnDisable removes the same eight, so a disabled
        /// manager neither receives these events nor stays registered with the bus.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VfbShowCreateSessionUiEvent>(OnVfbShowCreateSessionUiEvent);
            EventBus.StartListeningEvent<VfbHideCreateSessionUiEvent>(OnVfbHideCreateSessionUiEvent);
            EventBus.StartListeningEvent<VfbShowInviteParticipantUiEvent>(OnVfbShowInviteParticipantUiEvent);
            EventBus.StartListeningEvent<VfbHideInviteParticipantUiEvent>(OnVfbHideInviteParticipantUiEvent);
            EventBus.StartListeningEvent<VfbShowDynamicSessionInfoUiEvent>(OnVfbShowDynamicSessionInfoUiEvent);
            EventBus.StartListeningEvent<VfbHideDynamicSessionInfoUiEvent>(OnVfbHideDynamicSessionInfoUiEvent);
            EventBus.StartListeningEvent<VfbShowEditSessionUiEvent>(OnVfbShowEditSessionUiEvent);
            EventBus.StartListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VfbShowCreateSessionUiEvent>(OnVfbShowCreateSessionUiEvent);
            EventBus.StopListeningEvent<VfbHideCreateSessionUiEvent>(OnVfbHideCreateSessionUiEvent);
            EventBus.StopListeningEvent<VfbShowInviteParticipantUiEvent>(OnVfbShowInviteParticipantUiEvent);
            EventBus.StopListeningEvent<VfbHideInviteParticipantUiEvent>(OnVfbHideInviteParticipantUiEvent);
            EventBus.StopListeningEvent<VfbShowDynamicSessionInfoUiEvent>(OnVfbShowDynamicSessionInfoUiEvent);
            EventBus.StopListeningEvent<VfbHideDynamicSessionInfoUiEvent>(OnVfbHideDynamicSessionInfoUiEvent);
            EventBus.StopListeningEvent<VfbShowEditSessionUiEvent>(OnVfbShowEditSessionUiEvent);
            EventBus.StopListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);
        }
        /// <summary>
        /// Empties the caches and resets the auto-join flag when the component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            ClearMeetingsData();
        }
        #endregion

        #region Implements for the scene
        /// <summary>
        /// Call VR meeting server API to get all container type meetings.
        /// </summary>
        public void RetrieveContainerMeetings(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveContainerMeetings][Enter]");

            // Uses the org id from the user's own profile. The raw reply string goes straight to
            // the caller's callbacks and is not added to the caches here.
            RetrieveOrgMeetingsByOrgTypeInputData inputData = new RetrieveOrgMeetingsByOrgTypeInputData();
            inputData.orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            inputData.orgMeetingType = ORG_MEETING_CONTAINER;
            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            webServiceHelper.RetrieveOrgMeetingsByOrgTypeRequest(inputData, inCb, inErrCb);

            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveContainerMeetings][Leave]");
        }

        /// <summary>
        /// Call VR meeting server API to get all container type meetings of the target org.
        /// </summary>
        public void RetrieveContainerMeetingsByOrg(string inOrgId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveContainerMeetingsByOrg][Enter]");

            // Same request as RetrieveContainerMeetings, but for a caller-given org id. There is
            // no empty check, so an empty id is sent as is.
            RetrieveOrgMeetingsByOrgTypeInputData inputData = new RetrieveOrgMeetingsByOrgTypeInputData();
            inputData.orgId = inOrgId;
            inputData.orgMeetingType = ORG_MEETING_CONTAINER;
            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            webServiceHelper.RetrieveOrgMeetingsByOrgTypeRequest(inputData, inCb, inErrCb);

            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveContainerMeetingsByOrg][Leave]");
        }

        /// <summary>
        /// Shared reply handler for multi-org and single-org meeting requests. A parse exception is
        /// logged and the handler returns, and a null parse result is logged as an error. On
        /// success the meetings are merged into the caches without clearing them first, so meetings
        /// absent from a reply stay cached until ClearMeetingsData.
        /// </summary>
        private void OnRetrieveMeetingsComplete(string inStr)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingsComplete][Enter]");

            OrgMeetingAndTypeModels parseData = null;
            try
            {
                parseData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingsComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                return;
            }

            if (parseData != null)
            {
                StockOrgTypeMeetings(parseData);
            }
            else
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingsComplete] Unable to parse the string, raw data : " + inStr);
            }

            Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingsComplete][Leave]");
        }

        private void OnRetrieveMeetingsFailed(string inErr)
        {
            Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingsFailed] inErr : " + inErr);
        }

        /// <summary>
        /// Call VR meeting server API to get all container type meetings of the org that self belonged.
        /// </summary>
        public void RetrieveAllMeetingsOfSelfBelongedOrgs()
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfSelfBelongedOrgs][Enter]");

            // Needs at least one org in the user's VFB info. Otherwise it logs and returns without
            // sending a request.
            if (null == VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo || null == VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org || VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count <= 0)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfSelfBelongedOrgs][Leave] No vfb org info");
                return;
            }

            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            RetrieveMultipleOrgMeetingsInputData inputData = new RetrieveMultipleOrgMeetingsInputData();
            List<string> orgIds = new List<string>();
            // Collects org ids, skipping null entries and empty ids. If every entry is skipped, an
            // empty array is still sent.
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
            {
                if (null != VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i] && !string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id))
                {
                    orgIds.Add(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id);
                    Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfSelfBelongedOrgs] org id : " + VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id);
                }
            }
            inputData.orgIds = orgIds.ToArray();
            // The reply is cached through OnRetrieveMeetingsComplete and errors are only logged.
            // The caller gets no callback, so it must read the caches afterwards.
            webServiceHelper.RetrieveMultipleOrgMeetingsRequest(inputData, OnRetrieveMeetingsComplete, OnRetrieveMeetingsFailed);

            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfSelfBelongedOrgs][Leave]");
        }

        /// <summary>
        /// Call server API to get all meetings of a certain org.
        /// </summary>
        /// <param name="inOrgId">The target org id.</param>
        public void RetrieveAllMeetingsOfOrg(string inOrgId, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfOrg] input org id : " + inOrgId);
            // An empty org id returns without calling inCb or inErrCb.
            if (string.IsNullOrEmpty(inOrgId))
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][RetrieveAllMeetingsOfOrg] Input org id is null or empty");
                return;
            }

            // The callback is stored before the request, so the completion handler can find it
            // when the reply arrives.
            retrieveAllMeetingsOfOrgCb = inCb;
            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            RetrieveAllOrgMeetingsInputData inputData = new RetrieveAllOrgMeetingsInputData();
            inputData.orgId = inOrgId;
            webServiceHelper.RetrieveAllOrgMeetingsRequest(inputData, OnRetrieveAllMeetingsOfOrgComplete, inErrCb);
        }

        /// <summary>
        /// Merges the reply into the caches first, so the stored callback already sees the new
        /// data. Clearing the slot after the call keeps a later reply from running it again.
        /// Failures go directly to the caller's inErrCb and leave the stored callback in place.
        /// </summary>
        private void OnRetrieveAllMeetingsOfOrgComplete(string inStr)
        {
            OnRetrieveMeetingsComplete(inStr);
            if (null != retrieveAllMeetingsOfOrgCb)
            {
                retrieveAllMeetingsOfOrgCb();
                retrieveAllMeetingsOfOrgCb = null;
            }
        }

        /// <summary>
        /// Sorts each meeting into the dictionary that matches its orgMeetingType, overwriting by
        /// roomToken. Null entries are skipped, and unknown types are logged as warnings and
        /// dropped.
        /// </summary>
        public void StockOrgTypeMeetings(OrgMeetingAndTypeModels inData)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][StockOrgTypeMeetings][Enter]");
            if (null == inData)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][StockOrgTypeMeetings][Leave] inData is null");
                return;
            }

            for (int i = 0; i < inData.meetings.Length; i++)
            {
                if (null != inData.meetings[i])
                {
                    // Example: a meeting with type "persistent" and token "A" replaces any earlier
                    // "A" in persistentMeetings. If "A" was cached earlier as a container, it also
                    // stays in containerMeetings, because only the matching dictionary is touched.
                    if (inData.meetings[i].orgMeetingType == ORG_MEETING_CONTAINER)
                    {
                        // Remove the old data and put in new.
                        if (containerMeetings.ContainsKey(inData.meetings[i].roomToken))
                        {
                            containerMeetings.Remove(inData.meetings[i].roomToken);
                        }
                        containerMeetings.Add(inData.meetings[i].roomToken, inData.meetings[i]);
                    }
                    else if (inData.meetings[i].orgMeetingType == ORG_MEETING_PERSISTENT)
                    {
                        // Remove the old data and put in new.
                        if (persistentMeetings.ContainsKey(inData.meetings[i].roomToken))
                        {
                            persistentMeetings.Remove(inData.meetings[i].roomToken);
                        }
                        persistentMeetings.Add(inData.meetings[i].roomToken, inData.meetings[i]);
                    }
                    else if (inData.meetings[i].orgMeetingType == ORG_MEETING_DYNAMIC)
                    {
                        // Remove the old data and put in new.
                        if (dynamicMeetings.ContainsKey(inData.meetings[i].roomToken))
                        {
                            dynamicMeetings.Remove(inData.meetings[i].roomToken);
                        }
                        dynamicMeetings.Add(inData.meetings[i].roomToken, inData.meetings[i]);
                    }
                    else
                    {
                        Debug.LogWarning("[VRMeetingViverseForBusinessManager][StockOrgTypeMeetings] Unknown org type : " + inData.meetings[i].orgMeetingType);
                    }
                }
            }

            Debug.Log("[VRMeetingViverseForBusinessManager][StockOrgTypeMeetings][Leave]");
        }

        public bool IsRetrievingOrgMeetingTypeByCurrentRoomToken
        {
            get { return isRetrievingOrgMeetingTypeByCurrentRoomToken; }
        }

        /// <summary>
        /// Retrieve the org type of the current room.
        /// </summary>
        public void RetrieveOrgMeetingTypeByCurrentRoomToken()
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByCurrentRoomToken][Enter]");
            // Set before the request, so anything polling
            // IsRetrievingOrgMeetingTypeByCurrentRoomToken sees a pending lookup until a handler
            // clears it.
            isRetrievingOrgMeetingTypeByCurrentRoomToken = true;
            RetrieveOrgMeetingTypeByRoomTokenInputData inputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
            // Takes the token of the current room from session data.
            inputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            webServiceHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(inputData, OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete, OnRetrieveOrgMeetingTypeByCurrentRoomTokenFailed);

            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByCurrentRoomToken][Leave]");
        }

        /// <summary>
        /// Retrieve the org type of the room token.
        /// </summary>
        public void RetrieveOrgMeetingTypeByRoomToken(string inRoomToken, CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByRoomToken][Enter]");
            // inCb runs exactly once on every path: after a successful reply, after a failed
            // reply, when the token is already cached, and when the token is empty. Callers can
            // therefore always chain on it.
            if (!string.IsNullOrEmpty(inRoomToken))
            {
                // Only joinedMeetings is checked. A token already known from the container,
                // persistent or dynamic caches still triggers a server request.
                if (!joinedMeetings.ContainsKey(inRoomToken))
                {
                    Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByRoomToken] The org type of this room token is not recorded, try to get it from server.");
                    RetrieveOrgMeetingTypeByRoomTokenInputData inputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                    inputData.roomToken = inRoomToken;
                    VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
                    // The lambdas reuse the current-room handlers, so the result lands in
                    // joinedMeetings and the pending flag is cleared before inCb runs.
                    webServiceHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(inputData, (string inStr) =>
                    {
                        OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete(inStr);
                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (string inErr) =>
                    {
                        OnRetrieveOrgMeetingTypeByCurrentRoomTokenFailed(inErr);
                        if (null != inCb)
                        {
                            inCb();
                        }
                    });
                }
                else
                {
                    Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByRoomToken] input room token in joinedMeetings already");
                    if (null != inCb)
                    {
                        inCb();
                    }
                }
            }
            else
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByRoomToken] Input room token is null or empty");
                if (null != inCb)
                {
                    inCb();
                }
            }

            Debug.Log("[VRMeetingViverseForBusinessManager][RetrieveOrgMeetingTypeByRoomToken][Leave]");
        }

        /// <summary>
        /// Parses a single model rather than a list. The pending flag is cleared first, so it also
        /// ends up false on the parse-error return.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete(string inStr)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete][Enter]");
            isRetrievingOrgMeetingTypeByCurrentRoomToken = false;
            OrgMeetingAndTypeModel parseData = null;
            try
            {
                parseData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                return;
            }

            if (parseData != null)
            {
                // Overwrites any earlier entry for the same token, because Dictionary.Add would
                // throw on a duplicate.
                if (joinedMeetings.ContainsKey(parseData.roomToken))
                {
                    joinedMeetings.Remove(parseData.roomToken);
                }
                joinedMeetings.Add(parseData.roomToken, parseData);
                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete] Added room : " + parseData.roomToken + " to joinedMeetings");
            }
            else
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete] Unable to parse the string, raw data : " + inStr);
            }

            Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenComplete][Leave]");
        }

        private void OnRetrieveOrgMeetingTypeByCurrentRoomTokenFailed(string inErr)
        {
            Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenFailed][Enter] inErr : " + inErr);
            isRetrievingOrgMeetingTypeByCurrentRoomToken = false;
            Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveOrgMeetingTypeByCurrentRoomTokenFailed][Leave]");
        }


        /// <summary>
        /// The type dictionary gives a first answer, and a joinedMeetings entry then overrides it.
        /// Example: token "A" in containerMeetings with joinedMeetings["A"] typed "dynamic" returns
        /// false. A token found in neither returns false.
        /// </summary>
        public bool IsMeetingOrgTypeContainer(string inRoomToken)
        {
            bool isMeetingOrgTypeContainer = false;
            if (null != containerMeetings)
            {
                isMeetingOrgTypeContainer = containerMeetings.ContainsKey(inRoomToken);
            }

            if (null != joinedMeetings && joinedMeetings.ContainsKey(inRoomToken))
            {
                isMeetingOrgTypeContainer = (joinedMeetings[inRoomToken].orgMeetingType == ORG_MEETING_CONTAINER);
            }

            return isMeetingOrgTypeContainer;
        }

        /// <summary>
        /// Same two-step check as IsMeetingOrgTypeContainer. A joinedMeetings entry decides the
        /// result whenever one exists for the token.
        /// </summary>
        public bool IsMeetingOrgTypePersistent(string inRoomToken)
        {
            bool isMeetingOrgTypePersistent = false;
            if (null != persistentMeetings)
            {
                isMeetingOrgTypePersistent = persistentMeetings.ContainsKey(inRoomToken);
            }

            if (null != joinedMeetings && joinedMeetings.ContainsKey(inRoomToken))
            {
                isMeetingOrgTypePersistent = (joinedMeetings[inRoomToken].orgMeetingType == ORG_MEETING_PERSISTENT);
            }

            return isMeetingOrgTypePersistent;
        }

        /// <summary>
        /// Same two-step check for the dynamic type. A joinedMeetings entry overrides membership in
        /// dynamicMeetings.
        /// </summary>
        public bool IsMeetingOrgTypeDynamic(string inRoomToken)
        {
            bool isMeetingOrgTypeDynamic = false;
            if (null != dynamicMeetings)
            {
                isMeetingOrgTypeDynamic = dynamicMeetings.ContainsKey(inRoomToken);
            }

            if (null != joinedMeetings && joinedMeetings.ContainsKey(inRoomToken))
            {
                isMeetingOrgTypeDynamic = (joinedMeetings[inRoomToken].orgMeetingType == ORG_MEETING_DYNAMIC);
            }

            return isMeetingOrgTypeDynamic;
        }

        /// <summary>
        /// Checks container, then persistent, then dynamic, then joinedMeetings, and returns the
        /// first hit. Here joinedMeetings comes last, unlike the IsMeetingOrgType checks. An empty
        /// token or an unknown token returns an empty string.
        /// </summary>
        public string GetOrgMeetingType(string inRoomToken)
        {
            if (string.IsNullOrEmpty(inRoomToken))
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][GetOrgMeetingType] inRoomToken is null or empty");
                return "";
            }

            if (containerMeetings.ContainsKey(inRoomToken))
            {
                return containerMeetings[inRoomToken].orgMeetingType;
            }
            else if (persistentMeetings.ContainsKey(inRoomToken))
            {
                return persistentMeetings[inRoomToken].orgMeetingType;
            }
            else if (dynamicMeetings.ContainsKey(inRoomToken))
            {
                return dynamicMeetings[inRoomToken].orgMeetingType;
            }
            else if (joinedMeetings.ContainsKey(inRoomToken))
            {
                return joinedMeetings[inRoomToken].orgMeetingType;
            }

            return "";
        }

        /// <summary>
        /// Uses the same lookup order as GetOrgMeetingType but returns the cached model itself, or
        /// null for an empty or unknown token.
        /// </summary>
        public OrgMeetingAndTypeModel GetOrgMeetingData(string inRoomToken)
        {
            if (string.IsNullOrEmpty(inRoomToken))
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][GetOrgMeetingData] inRoomToken is null or empty");
                return null;
            }

            if (containerMeetings.ContainsKey(inRoomToken))
            {
                return containerMeetings[inRoomToken];
            }
            else if (persistentMeetings.ContainsKey(inRoomToken))
            {
                return persistentMeetings[inRoomToken];
            }
            else if (dynamicMeetings.ContainsKey(inRoomToken))
            {
                return dynamicMeetings[inRoomToken];
            }
            else if (joinedMeetings.ContainsKey(inRoomToken))
            {
                return joinedMeetings[inRoomToken];
            }

            return null;
        }

        /// <summary>
        /// Collects persistent and dynamic meetings whose belongToContainer equals the given token.
        /// Container meetings are not scanned. Persistent matches come first, each group in
        /// dictionary enumeration order. An empty token returns an empty list.
        /// </summary>
        public List<OrgMeetingAndTypeModel> GetSameContainerSpaces(string inContainerToken)
        {
            List<OrgMeetingAndTypeModel> resultList = new List<OrgMeetingAndTypeModel>();
            if (!string.IsNullOrEmpty(inContainerToken))
            {
                foreach (KeyValuePair<string, OrgMeetingAndTypeModel> eachMeeting in persistentMeetings)
                {
                    if (eachMeeting.Value.belongToContainer == inContainerToken)
                    {
                        resultList.Add(eachMeeting.Value);
                    }
                }
                foreach (KeyValuePair<string, OrgMeetingAndTypeModel> eachMeeting in dynamicMeetings)
                {
                    if (eachMeeting.Value.belongToContainer == inContainerToken)
                    {
                        resultList.Add(eachMeeting.Value);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Asks the lock-status endpoint about one room. For an empty token, inErrCb runs with a
        /// message and inCb is never invoked.
        /// </summary>
        public void CheckMeetingRoomLocked(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CheckMeetingRoomLocked][Enter]");
            if (string.IsNullOrEmpty(inRoomToken))
            {
                inCb = null;
                inErrCb?.Invoke("Input token is null or empty");
                return;
            }

            RetrieveMeetingRoomLockStatusInputData inputData = new RetrieveMeetingRoomLockStatusInputData();
            inputData.roomToken = inRoomToken;
            VrMeetingWebServiceHelperForLockStatus webServiceHelper = new VrMeetingWebServiceHelperForLockStatus();
            webServiceHelper.RetrieveMeetingRoomLockStatusRequest(inputData, (string inStr) =>
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingRoomLockStatusComplete][Enter]");

                // The reply is compared with the quoted text "lock", quotes included, as a JSON
                // string literal. Exactly that gives true; any other body, including unquoted
                // lock, gives false.
                inCb?.Invoke("\"lock\"" == inStr);

                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingRoomLockStatusComplete][Leave]");
            }, (string inErr) =>
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnRetrieveMeetingRoomLockStatusFailed] Err : " + inErr);
                inErrCb?.Invoke(inErr);
            });
            Debug.Log("[VRMeetingViverseForBusinessManager][CheckMeetingRoomLocked][Leave]");
        }

        /// <summary>
        /// Validates the user against a dynamic space. For an empty token, only the error callback
        /// runs.
        /// </summary>
        public void CheckUserValidationOfCurrentDynamicSpace(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfCurrentDynamicSpace][Enter]");
            if (string.IsNullOrEmpty(inRoomToken))
            {
                inCb = null;
                inErrCb?.Invoke("Input token is null or empty");
                return;
            }

            CheckUserValidationOfCurrentDynamicSessionInputModel inputModel = new CheckUserValidationOfCurrentDynamicSessionInputModel();
            inputModel.token = inRoomToken;
            VrMeetingWebServiceHelperForVfbDynamicSession webServiceHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            webServiceHelper.CheckUserValidationOfCurrentDynamicSpaceRequest(inputModel, (string inStr) =>
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfCurrentDynamicSpace][Complete][Enter]");

                // Only the reply body "valid", with its quotes, counts as valid; every other
                // successful reply passes false.
                inCb?.Invoke("\"valid\"" == inStr);

                Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfCurrentDynamicSpace][Complete][Leave]");
            }, (string inErr) =>
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfCurrentDynamicSpace][Failed] Err : " + inErr);
                inErrCb?.Invoke(inErr);
            });
            Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfCurrentDynamicSpace][Leave]");
        }


        /// <summary>
        /// Validates the user for a container or persistent space. An allowed guest passes without
        /// a server call.
        /// </summary>
        public void CheckUserValidationOfContainerOrPersistentSpace(string inRoomToken, Action<bool> inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfContainerOrPersistentSpace][Enter]");
            if (string.IsNullOrEmpty(inRoomToken))
            {
                inCb = null;
                inErrCb?.Invoke("Input token is null or empty");
                return;
            }

            #region VFB_CHANGED
            // Asks listeners whether the user is a guest allowed back to the container. The answer
            // arrives through OnVfbReturnIsGuestAndBackToContainerEvent, and the next line reads
            // whatever value that handler last stored.
            EventBus.TriggerEvent<VfbQueryIsGuestAndBackToContainerEvent>(new VfbQueryIsGuestAndBackToContainerEvent());
            if (isGuestAndAllowBackToContainer)
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfContainerOrPersistentSpace] isGuestAndAllowBackToContainer : " + isGuestAndAllowBackToContainer.ToString());
                // Reports the user as valid and skips the server check.
                inCb?.Invoke(true);
                return;
            }
            #endregion // VFB_CHANGED

            // Call api
            RetrieveUserValidationInOrgMeetingInputData inputData = new RetrieveUserValidationInOrgMeetingInputData();
            inputData.roomToken = inRoomToken;
            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            webServiceHelper.RetrieveUserValidationInOrgMeeting(inputData, (string inStr) =>
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveUserValidationInOrgMeetingComplete][Enter]");

                // Call back
                inCb?.Invoke("\"valid\"" == inStr);

                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveUserValidationInOrgMeetingComplete][Leave]");
            }, (string inErr) =>
            {
                Debug.Log("[VRMeetingViverseForBusinessManager][OnRetrieveUserValidationInOrgMeetingFailed] Err : " + inErr);
                inErrCb?.Invoke(inErr);
            });

            Debug.Log("[VRMeetingViverseForBusinessManager][CheckUserValidationOfContainerOrPersistentSpace][Leave]");
        }
        #endregion


        #region VFB_CHANGED
        /// <summary>
        /// Passes the event's placement, session data and failed-back flag to the UI handler's
        /// dynamic session UI.
        /// </summary>
        private void OnVfbShowCreateSessionUiEvent(VfbShowCreateSessionUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowCreateSessionUiEvent][Enter]");
            if (null == uiHandler)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnVfbShowCreateSessionUiEvent][Leave] No uiHandler");
                return;
            }

            uiHandler.ShowDynamicSessionUi(inEvent.pos, inEvent.rot, inEvent.data, inEvent.isCreateOrUpdateFailedBack);
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowCreateSessionUiEvent][Leave]");
        }
        /// <summary>
        /// Closes the dynamic session UI opened by the create or edit events.
        /// </summary>
        private void OnVfbHideCreateSessionUiEvent(VfbHideCreateSessionUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideCreateSessionUiEvent][Enter]");
            uiHandler.HideDynamicSessionUi();
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideCreateSessionUiEvent][Leave]");
        }
        private void OnVfbShowInviteParticipantUiEvent(VfbShowInviteParticipantUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowInviteParticipantUiEvent][Enter]");
            if (null == uiHandler)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnVfbShowInviteParticipantUiEvent][Leave] No uiHandler");
                return;
            }
            // Passes all event fields straight through, in the order that ShowInviteParticipantUi
            // takes them.
            uiHandler.ShowInviteParticipantUi(inEvent.orgId, inEvent.spaceId, inEvent.spaceName, inEvent.addDynamicSessionInputData, inEvent.editingSessionId, inEvent.needToSendReminderEmail, inEvent.pos, inEvent.rot);
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowInviteParticipantUiEvent][Leave]");
        }
        private void OnVfbHideInviteParticipantUiEvent(VfbHideInviteParticipantUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideInviteParticipantUiEvent][Enter]");
            uiHandler.HideInviteParticipantUi();
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideInviteParticipantUiEvent][Leave]");
        }
        private void OnVfbShowDynamicSessionInfoUiEvent(VfbShowDynamicSessionInfoUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowDynamicSessionInfoUiEvent][Enter]");
            if (null == uiHandler)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnVfbShowDynamicSessionInfoUiEvent][Leave] No uiHandler");
                return;
            }

            // Shows the dynamic session info UI with the event's session list, room id and names.
            uiHandler.ShowDynamicSessionInfoUi(inEvent.pos, inEvent.rot, inEvent.sessionDatas, inEvent.roomId, inEvent.spaceName, inEvent.customSceneName);

            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowDynamicSessionInfoUiEvent][Leave]");
        }
        private void OnVfbHideDynamicSessionInfoUiEvent(VfbHideDynamicSessionInfoUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideDynamicSessionInfoUiEvent][Enter]");
            uiHandler.HideDynamicSessionInfoUi();
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbHideDynamicSessionInfoUiEvent][Leave]");
        }
        private void OnVfbShowEditSessionUiEvent(VfbShowEditSessionUiEvent inEvent)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowEditSessionUiEvent][Enter]");
            if (null == uiHandler)
            {
                Debug.LogError("[VRMeetingViverseForBusinessManager][OnVfbShowEditSessionUiEvent][Leave] No uiHandler");
                return;
            }

            // Uses the same UI as the create event but passes the event's emails in place of the
            // failed-back flag, so the UI handler gets a different argument set for editing.
            uiHandler.ShowDynamicSessionUi(inEvent.pos, inEvent.rot, inEvent.data, inEvent.emails);

            Debug.Log("[VRMeetingViverseForBusinessManager][OnVfbShowEditSessionUiEvent][Leave]");
        }

        /// <summary>
        /// Replaces any existing org selection UI with a fresh prefab instance placed at inPos.
        /// inRot is read as Euler angles in degrees. The user info is passed on only when the
        /// prefab carries a VfbSelectOrgUiController.
        /// </summary>
        public void CreateOrgSelectionUi(VfbUserInfo inUserInfo, Vector3 inPos, Vector3 inRot)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateOrgSelectionUi][Enter]");
            if (null != selectOrgUiController)
            {
                Destroy(selectOrgUiController.gameObject);
                selectOrgUiController = null;
            }
            GameObject case0 = Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.ftuSelectOrgUiPrefab);
            if (null != case0)
            {
                case0.transform.position = inPos;
                case0.transform.rotation = Quaternion.Euler(inRot);
                selectOrgUiController = case0.GetComponent<VfbSelectOrgUiController>();
                if (null != selectOrgUiController)
                {
                    selectOrgUiController.SetUserInfo(inUserInfo);
                }
            }
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateOrgSelectionUi][Leave]");
        }

        /// <summary>
        /// Creates the container selection UI from the building selection prefab, replacing any
        /// earlier instance. inEnableBackBtn, which defaults to true, controls the back button.
        /// </summary>
        public void CreateContainerSelectionUi(VfbUserInfo inUserInfo, Vector3 inPos, Vector3 inRot, bool inEnableBackBtn = true)       
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateContainerSelectionUi][Enter]");
            if (null != selectContainerUiController)
            {
                Destroy(selectContainerUiController.gameObject);
                selectContainerUiController = null;
            }
            GameObject case0 = Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.ftuSelectBuildingUiPrefab);
            if (null != case0)
            {
                case0.transform.position = inPos;
                case0.transform.rotation = Quaternion.Euler(inRot);
                selectContainerUiController = case0.GetComponent<VfbSelectContainerUiController>();
                if (null != selectContainerUiController)
                {
                    selectContainerUiController.SetUserInfo(inUserInfo);
                    selectContainerUiController.SetBackBtnEnable(inEnableBackBtn);
                }
            }
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateContainerSelectionUi][Leave]");
        }

        /// <summary>
        /// Creates the newer container selection UI and then fetches the user's buildings
        /// asynchronously, so the list starts empty and fills in when the reply arrives.
        /// </summary>
        public void CreateNewContainerSelectionUi(VfbUserInfo inUserInfo, Vector3 inPos, Vector3 inRot)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateNewContainerSelectionUi][Enter]");
            if (null != newSelectContainerUiController)
            {
                Destroy(newSelectContainerUiController.gameObject);
                newSelectContainerUiController = null;
            }
            GameObject case0 = Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.ftuNewSelectBuildingUiPrefab);
            if (null != case0)
            {
                case0.transform.position = inPos;
                case0.transform.rotation = Quaternion.Euler(inRot);
                newSelectContainerUiController = case0.GetComponent<VfbNewSelectContainerUiController>();
                if (null != newSelectContainerUiController)
                {
                    newSelectContainerUiController.SetUserInfo(inUserInfo);
                    // The request uses the user's own profile id. On success the lambda reads the
                    // controller field rather than a local copy, so it fills whichever instance
                    // the field holds at reply time, then selects the first org. On failure it
                    // only logs, and the UI keeps an empty list.
                    VRMeetingVFBOMCManager.Instance.GetUserBuildings(VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                        (VfbUserBuildingInfos inBuildingInfo) =>
                        {
                            Debug.Log("[VRMeetingViverseForBusinessManager][CreateNewContainerSelectionUi] GetUserBuildings complete");
                            newSelectContainerUiController.ShowAllContainers(inBuildingInfo);
                            newSelectContainerUiController.SelectFirstOrg();
                        },
                        (ErrorResponse inErr) =>
                        {
                            Debug.LogError("[VRMeetingViverseForBusinessManager][CreateNewContainerSelectionUi] GetUserBuildings failed");
                        });
                }
            }
            Debug.Log("[VRMeetingViverseForBusinessManager][CreateNewContainerSelectionUi][Leave]");
        }

        /// <summary>
        /// Destroys the newer container selection UI, if one is tracked, and clears the field so a
        /// later Create starts fresh.
        /// </summary>
        public void CloseNewContainerSelectionUi()
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CloseNewContainerSelectionUi][Enter]");
            if (null != newSelectContainerUiController)
            {
                Destroy(newSelectContainerUiController.gameObject);
                newSelectContainerUiController = null;
            }
            Debug.Log("[VRMeetingViverseForBusinessManager][CloseNewContainerSelectionUi][Leave]");
        }

        /// <summary>
        /// Sends the chosen org and container token to the server. Both outcomes are only logged,
        /// and the caller gets no result.
        /// </summary>
        public void SaveUserSelectedOrgAndContainer(string inUserSelectedOrgId, string inUserSelectedContainer)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][SaveUserSelectedOrgAndContainer][Enter]");
            SetUserSelectedOrgAndContainerInputData inputData = new SetUserSelectedOrgAndContainerInputData();
            inputData.orgId = inUserSelectedOrgId;
            inputData.containerToken = inUserSelectedContainer;
            VrMeetingWebServiceHelperForVfbUserSelectedOrg webServiceHelper = new VrMeetingWebServiceHelperForVfbUserSelectedOrg();
            webServiceHelper.SetUserSelectedOrgAndContainerRequest(inputData, OnSaveUserSelectedOrgAndContainerComplete, OnSaveUserSelectedOrgAndContainerFailed);
            Debug.Log("[VRMeetingViverseForBusinessManager][SaveUserSelectedOrgAndContainer][Leave]");
        }

        private void OnSaveUserSelectedOrgAndContainerComplete(string inStr)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][OnSaveUserSelectedOrgAndContainerComplete]");
        }

        private void OnSaveUserSelectedOrgAndContainerFailed(string inErr)
        {
            Debug.LogError("[VRMeetingViverseForBusinessManager][OnSaveUserSelectedOrgAndContainerFailed] inErr : " + inErr);
        }

        /// <summary>
        /// Stores the guest answer that the query event asks for. Both readers take their value
        /// from this field.
        /// </summary>
        private void OnVfbReturnIsGuestAndBackToContainerEvent(VfbReturnIsGuestAndBackToContainerEvent inEvent)
        {
            isGuestAndAllowBackToContainer = inEvent.isGuestAndAllowToContainer;
        }

        /// <summary>
        /// Triggers the query and then returns whatever value the reply handler has most recently
        /// stored.
        /// </summary>
        public bool IsGuestAndAllowBackToContainer()
        {
            EventBus.TriggerEvent<VfbQueryIsGuestAndBackToContainerEvent>(new VfbQueryIsGuestAndBackToContainerEvent());
            return isGuestAndAllowBackToContainer;
        }
        #endregion // VFB_CHANGED

        #region VFB_CHANGED
        /// <summary>
        /// Empties all four meeting caches and the building cache and resets the auto-join flag.
        /// The guest flag, the transit flag, the pending callback and the UI controllers are left
        /// as they are.
        /// </summary>
        public void ClearMeetingsData()
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][ClearMeetingsData][Enter]");
            containerMeetings.Clear();
            persistentMeetings.Clear();
            dynamicMeetings.Clear();
            joinedMeetings.Clear();
            omcBuildings.Clear();
            userAutoJoinedSelectedContainer = false;
            Debug.Log("[VRMeetingViverseForBusinessManager][ClearMeetingsData][Leave]");
        }

        /// <summary>
        /// Merges buildings by building_id, and a newer entry replaces an older one with the same
        /// id. Buildings missing from inData stay cached.
        /// </summary>
        public void CacheOmcUserBuildingInfo(VfbUserBuildingInfos inData)
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][CacheOmcUserBuildingInfo][Enter]");
            for (int i = 0; i < inData.buildings.Count; i++)
            {
                if (omcBuildings.ContainsKey(inData.buildings[i].building_id))
                {
                    omcBuildings.Remove(inData.buildings[i].building_id);
                }
                omcBuildings.Add(inData.buildings[i].building_id, inData.buildings[i]);
            }
            Debug.Log("[VRMeetingViverseForBusinessManager][CacheOmcUserBuildingInfo][Leave]");
        }

        /// <summary>
        /// True only when session data and the current room data exist, the current room token is a
        /// key in OmcBuildings, and that entry has is_owner set; every other case returns false.
        /// </summary>
        public bool IsSelfCurrentRoomOwner()
        {
            Debug.Log("[VRMeetingViverseForBusinessManager][IsSelfCurrentRoomOwner]");
            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return false;
            }
            if (OmcBuildings.ContainsKey((VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)) && OmcBuildings[VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token].is_owner)
            {
                return true;
            }
            return false;
        }
        #endregion // VFB_CHANGED
    }
}
