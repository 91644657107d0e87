/*
 * Runs the business-space logic of a meeting room. On start it asks the backend which org meeting
 * type the current room is. From the answer it fills the scene's portal buttons with room data,
 * decides which of them stay usable and places public space bulletins. In the user's own personal
 * office it waits for the business user info instead, then sends the user onward: to a cached room
 * after a full-room error, to a deep-linked room, back to the last joined space, to a container
 * stored on the server, or to a selection UI or guest dashboard. Other components reach it through
 * EventBus query and show/close events, and it answers with inform events. Shared state lives in
 * fields: button tag to helper maps, the list of tags that received data, a dynamic session cache
 * and in-flight flags, which the asynchronous callbacks read and write in whatever order replies
 * arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using SmartLocalization;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.UI;
using VRMeeting.TimeUtils;
using VRMeeting.Dialog;
using VRMeeting.VerseHome.LoadingProgress;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.PublicSpaceDashboard;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.PublicSpaceBulletin;
using VRMeeting.Altatro.Bulletin;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Altatro.Events;
using VRMeeting.Notification;
using VRMeeting.Users;

namespace VRMeeting.Altatro
{
    /// <summary>
    /// Unity calls Awake before OnEnable, so the org type request, the helper lookup and the
    /// disabled portal buttons are all in place before OnEnable subscribes to the query events and
    /// picks its mode (personal office, dynamic space or other space).
    /// </summary>
    public class ViverseForBusinessDevice : MonoBehaviour
    {
        /// <summary>
        /// Returns the live dictionary filled by OnRetrieveDynamicSessionTimePeriodComplete, not a
        /// copy. A caller sees later refreshes as they happen, and any change a caller makes also
        /// changes what OnVfbQueryIsGuestAndBackToContainerEvent finds.
        /// </summary>
        public Dictionary<long, DynamicSessionData> CacheDynamicSessions {
            get {
                return cachedDynamicSessions;
            }
        }

        /// <summary>
        /// Stays null until the public space request succeeds. It is set back to null at the start
        /// of every fetch and after a failed fetch. Read it only once IsPublicSpaceDataReady is
        /// true, and even then expect null.
        /// </summary>
        public PublicMeetingRoomsData PublicMeetingRoomsData {
            get {
                return publicMeetingRoomsData;
            }
        }
        /// <summary>
        /// Means the public space request has finished, not that it succeeded. It becomes true
        /// after a failure, a null parse, an empty list or a filled list, so code waiting on it
        /// never waits forever.
        /// </summary>
        public bool IsPublicSpaceDataReady {
            get {
                return isPublicSpaceDataReady;
            }
        }

        /// <summary>
        /// Marker stored in currentOrgMeetingType between Awake sending the type request and the
        /// reply arriving. A VfbQueryForOrgMeetingTypeEvent received in that window is answered
        /// with this value instead of a real type.
        /// </summary>
        public const string ORG_MEETING_QUERYING = "querying";

        //Global variables

        private string[] allPortalBtnTags = { "PortalBtnAmphitheatre", "PortalBtnClassroom", "PortalBtnConference",
            "PortalBtnExhibition", "PortalBtnGallery", "PortalBtnMeeting Room", "PortalBtnTrade Show",
            "PortalBtnChill Out", "PortalBtnFitness Space", "PortalBtnMindfulness", "PortalBtnShowroom",
            "PortalBtnAmphitheatre", "PortalBtnClassroom", "PortalBtnConference", "PortalBtnExhibition",
            "PortalBtnGallery", "PortalBtnMeeting Room", "PortalBtnTrade Show", "PortalBtnChill Out",
            "PortalBtnFitness Space", "PortalBtnMindfulness", "PortalBtnShowroom" };

        /// <summary>
        /// Paired with allPortalBtnTags index by index: the scene at index i maps to the tag at
        /// index i. Both built-in arrays hold 22 entries. BuildCustomSceneVsBtnTagMap builds
        /// nothing when the lengths differ and keeps the first pairing when a scene name repeats.
        /// OnGetBtnTagVsCustomSceneMapDataComplete replaces both arrays when the server sends a
        /// non-empty list.
        /// </summary>
        private string[] allScenes = { "CityscapeAmphitheatre", "CityscapeClassroom", "CityscapeConference",
            "CityscapeExhibition", "CityscapeGallery", "CityscapeMeeting", "CityscapeTradeShow",
            "Cityscape0428T3", "Cityscape0428T4", "Cityscape0428T5", "Cityscape0428T6",
            //For China
            "CSPInternalAmphi", "CSPInternalClass", "CSPInternalConf", "CSPInternalExhib", "CSPInternalGallery",
            "CSPInternalMeeting", "CSPInternalShow", "CSPInternalChill", "CSPInternalFitness",
            "CSPInternalMindful", "CSPInternalShow" };

        // ui btn tags, ui helpers
        private Dictionary<string, ViverseDeeplinkPosterUiHelper> tagVsUiHelperMap = new Dictionary<string, ViverseDeeplinkPosterUiHelper>();

        /// <summary>
        /// Records whether OnEnable subscribed to WebRequestCheckWebRequestSuccessEvent, which it
        /// does only for the offline personal office case. OnDisable uses it so it only
        /// unsubscribes what was actually subscribed, then resets it.
        /// </summary>
        private bool isListenedWebRequestCheckWebRequestSuccessEvent = false;

        //use to check if button has been assigned meeting data
        private List<string> uiHelperTagWhichBeAssignedData = new List<string>();

        // Business container related

        private CreateViverseBulletinsHandler createViverseBulletinsHandler = null;
        /// <summary>
        /// Key is a custom scene name, value is a portal button tag. SetupOpenPortalEntries clears
        /// and rebuilds it from the two arrays every time a meeting list is processed. So it
        /// reflects whichever arrays, built-in or from the server, are in place at that moment.
        /// </summary>
        private Dictionary<string, string> allCustomSceneVsBtnTagMap = new Dictionary<string, string>();

        /// <summary>
        /// Same purpose as the web request flag: set only when the personal office branch of
        /// OnEnable subscribes to the transit-failed event, so that OnDisable unsubscribes only in
        /// that case.
        /// </summary>
        private bool isRegisteredTransitToOtherRoomFailedEvent = false;
        /// <summary>
        /// One-shot flag set by OnRefreshBuildingsEvent. The next
        /// ShowSelectOrgUiOrAutoJoinContainer call consumes it and clears it, so a refresh always
        /// ends at the container selection UI instead of auto-joining the stored container.
        /// </summary>
        private bool isRefreshingBuildings = false;
        /// <summary>
        /// Keyed by session id. Each successful GetOneDayDynamicSessionsOfCurDynamicSpace reply
        /// drops ids absent from the reply and overwrites the rest. OnDestroy empties it.
        /// </summary>
        private Dictionary<long, DynamicSessionData> cachedDynamicSessions = new Dictionary<long, DynamicSessionData> ();

        /// <summary>
        /// Holds "" for a personal office, a non-org room or a failed type request. It holds
        /// ORG_MEETING_QUERYING while the request is pending, and the server's type string after a
        /// reply.
        /// </summary>
        private string currentOrgMeetingType = "";
        /// <summary>
        /// Each of these three references holds the instance most recently created by the matching
        /// Show method. The matching Close handler and OnDestroy raise a visible-false event for
        /// it, destroy it and set the field back to null.
        /// </summary>
        private GameObject vfbPublicSpaceListUiGoRef = null;
        private GameObject vfbSinglePublicSpaceDetailInfoUiGoRef = null;
        private GameObject vfbSharePublicSpaceUiGoRef = null;

        /// <summary>
        /// Target set by QueryCurrentSession: either an ongoing dynamic session's room and part
        /// code, or the recorded last room and its password. OnResumeLastJoinedRoom uses it, and
        /// both dialog answers clear it afterwards.
        /// </summary>
        private string resumeTargetRoomToken = "";
        private string resumeTargetRoomPass = "";
        /// <summary>
        /// Buttons whose tag starts with this prefix get their data from the deep link endpoint
        /// instead of the scene-to-tag map. IsDeepLinkOpenPortalBtnExisted decides from it whether
        /// that request is needed at all.
        /// </summary>
        private readonly string deepLinkTagPrefix = "DeepLinkTag";
        private PublicMeetingRoomsData publicMeetingRoomsData = null;
        private bool isPublicSpaceDataReady = false; // default value, wait for later check

        /// <summary>
        /// Filled by the polling loop in SetupBulletin. Each bulletin helper is paired with the
        /// portal helper whose OpenedByUiTag equals the bulletin's tag.
        /// </summary>
        private ViverseBulletinUIHelper[] bulletinHelpers;
        private ViverseDeeplinkPosterUiHelper[] portalHelpers;
        /// <summary>
        /// Seconds already spent waiting in SetupBulletin's two loops, counted in 0.5 steps. The
        /// container branch of OnRetrieveOrgMeetingTypeRequestComplete resets both to zero just
        /// before it starts the coroutine.
        /// </summary>
        private float tryToGetPublicSpaceDataTime = 0;
        private float tryToGetBulletinTime = 0;

        /// <summary>
        /// In-flight flags for the three org meeting queries. A query event arriving while its flag
        /// is set is dropped, and the earlier request's inform event answers it too. Each flag is
        /// cleared before that inform event is raised.
        /// </summary>
        private bool isRetrievingContainer = false;
        private bool isRetrievingPersistent = false;
        private bool isRetrievingDynamic = false;
        /// <summary>
        /// Handle to the one running WaitVfbUserInfoReady. OnEnable, the web request success
        /// handler and the refresh handler all stop the previous run before starting a new one, so
        /// two routing flows never run at once.
        /// </summary>
        private Coroutine waitVfbUserInfoReadyCoroutine = null;
        /// <summary>
        /// Last org and container choice read from the server. OnRetrieveAllMeetingsOfOrgComplete
        /// and its nested callbacks read containerToken from it after the meetings request returns.
        /// </summary>
        private UserSelectedOrgAndContainerData userSelectedOrgAndContainerData = null;

        /// <summary>
        /// Subscribes the handlers that apply in every room, then picks exactly one mode. A
        /// personal office starts or defers the user routing flow. A dynamic space adds the session
        /// checkers. Any other room adds the public space open/close checker.
        /// </summary>
        void OnEnable()
        {
            Debug.Log("[ViverseForBusinessDevice][OnEnable][Enter]");

            EventBus.StartListeningEvent<VfbQueryForContainerMeetingsEvent>(OnVfbQueryForContainerMeetingsEvent);
            EventBus.StartListeningEvent<VfbQueryForPersistentMeetingsEvent>(OnVfbQueryForPersistentMeetingsEvent);
            EventBus.StartListeningEvent<VfbQueryForDynamicMeetingsEvent>(OnVfbQueryForDynamicMeetingsEvent);
            EventBus.StartListeningEvent<VfbQueryForOrgMeetingTypeEvent>(OnVfbQueryForOrgMeetingTypeEvent);
            EventBus.StartListeningEvent<VfbHandleGuestToContainerEvent>(OnVfbHandleGuestToContainerEvent);
            EventBus.StartListeningEvent<VfbQueryIsGuestAndBackToContainerEvent>(OnVfbQueryIsGuestAndBackToContainerEvent);

            EventBus.StartListeningEvent<RefreshBuildingsEvent>(OnRefreshBuildingsEvent);
            EventBus.StartListeningEvent<VfbShowGuestDashboardEvent>(OnVfbShowGuestDashboardEvent);

            EventBus.StartListeningEvent<VfbShowPublicSpaceListUiEvent>(OnVfbShowPublicSpaceListUiEvent);
            EventBus.StartListeningEvent<VfbClosePublicSpaceListUiEvent>(OnVfbClosePublicSpaceListUiEvent);
            EventBus.StartListeningEvent<VfbShowSinglePublicSpaceDetailInifoUiEvent>(OnVfbShowSinglePublicSpaceDetailInifoUiEvent);
            EventBus.StartListeningEvent<VfbCloseSinglePublicSpaceDetailInifoUiEvent>(OnVfbCloseSinglePublicSpaceDetailInifoUiEvent);
            EventBus.StartListeningEvent<VfbShowSharePublicSpaceUiEvent>(OnVfbShowSharePublicSpaceUiEvent);
            EventBus.StartListeningEvent<VfbCloseSharePublicSpaceUiEvent>(OnVfbCloseSharePublicSpaceUiEvent);

            // A personal office is recognised by IsInSelfPersonalOffice. Only this branch routes
            // the user to another room, so only here does it matter whether the web service is
            // online yet.
            if (IsInSelfPersonalOffice())
            {
                Debug.Log("[ViverseForBusinessDevice][OnEnable] It's personal office, web request service mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode);
                //Change from offline to online event
                if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OnlineMode)
                {
                    //make sure to have a backup to wait vfb user info
                    if (null != waitVfbUserInfoReadyCoroutine)
                    {
                        // Stops any earlier routing run first, so that only one
                        // WaitVfbUserInfoReady works on the user's destination.
                        StopCoroutine(waitVfbUserInfoReadyCoroutine);
                        waitVfbUserInfoReadyCoroutine = null;
                    }
                    waitVfbUserInfoReadyCoroutine = StartCoroutine(WaitVfbUserInfoReady());
                }
                else
                {
                    // The web service is offline, so routing is deferred.
                    // OnWebRequestCheckWebRequestSuccessEvent starts the same coroutine once a
                    // request succeeds.
                    EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
                    isListenedWebRequestCheckWebRequestSuccessEvent = true;
                }
                
                //attend another room request failed, go back to meeting room
                EventBus.StartListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent);
                // Flag set so OnDisable removes this subscription. When a portal transit fails,
                // the handler reopens the org/container choice, provided the user is still in the
                // office.
                isRegisteredTransitToOtherRoomFailedEvent = true;
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                // Both checkers get this device through SetParentDevice before their periodic
                // checks start. That gives them a way to reach public members such as
                // GetOneDayDynamicSessionsOfCurDynamicSpace and CacheDynamicSessions.
                Debug.Log("[ViverseForBusinessDevice][OnEnable] It's dynamic space, need to check upcoming dynamic sessions");
                VfbDynamicSessionPeriodicChecker sessionChecker = gameObject.AddComponent<VfbDynamicSessionPeriodicChecker>();
                sessionChecker.SetParentDevice(this);
                sessionChecker.CheckSessionsPeriodically();

                VfbDynamicSessionHostChecker sessionHostChecker = gameObject.AddComponent<VfbDynamicSessionHostChecker>();
                sessionHostChecker.SetParentDevice(this);
                sessionHostChecker.CheckSessionsPeriodically();
            }
            else
            {
                // Rooms that are neither a personal office nor a dynamic space only get
                // VfbPublicSpacePeriodicChecker. No routing flow and no session cache refresh is
                // started for them here.
                Debug.Log("[ViverseForBusinessDevice][OnEnable] Not a dynamic space, need to check public space open and close time");
                gameObject.AddComponent<VfbPublicSpacePeriodicChecker>();
            }

            Debug.Log("[ViverseForBusinessDevice][OnEnable][Leave]");
        }

        /// <summary>
        /// Mirrors OnEnable. The events always subscribed are removed unconditionally, the two
        /// conditional ones only when their flags show they were added. Components added in
        /// OnEnable are not removed here.
        /// </summary>
        void OnDisable()
        {
            Debug.Log("[ViverseForBusinessDevice][OnDisable][Enter]");

            EventBus.StopListeningEvent<VfbQueryForContainerMeetingsEvent>(OnVfbQueryForContainerMeetingsEvent);
            EventBus.StopListeningEvent<VfbQueryForPersistentMeetingsEvent>(OnVfbQueryForPersistentMeetingsEvent);
            EventBus.StopListeningEvent<VfbQueryForDynamicMeetingsEvent>(OnVfbQueryForDynamicMeetingsEvent);
            EventBus.StopListeningEvent<VfbQueryForOrgMeetingTypeEvent>(OnVfbQueryForOrgMeetingTypeEvent);
            EventBus.StopListeningEvent<VfbHandleGuestToContainerEvent>(OnVfbHandleGuestToContainerEvent);
            EventBus.StopListeningEvent<VfbQueryIsGuestAndBackToContainerEvent>(OnVfbQueryIsGuestAndBackToContainerEvent);

            EventBus.StopListeningEvent<RefreshBuildingsEvent>(OnRefreshBuildingsEvent);
            EventBus.StopListeningEvent<VfbShowGuestDashboardEvent>(OnVfbShowGuestDashboardEvent);

            EventBus.StopListeningEvent<VfbShowPublicSpaceListUiEvent>(OnVfbShowPublicSpaceListUiEvent);
            EventBus.StopListeningEvent<VfbClosePublicSpaceListUiEvent>(OnVfbClosePublicSpaceListUiEvent);
            EventBus.StopListeningEvent<VfbShowSinglePublicSpaceDetailInifoUiEvent>(OnVfbShowSinglePublicSpaceDetailInifoUiEvent);
            EventBus.StopListeningEvent<VfbCloseSinglePublicSpaceDetailInifoUiEvent>(OnVfbCloseSinglePublicSpaceDetailInifoUiEvent);
            EventBus.StopListeningEvent<VfbShowSharePublicSpaceUiEvent>(OnVfbShowSharePublicSpaceUiEvent);
            EventBus.StopListeningEvent<VfbCloseSharePublicSpaceUiEvent>(OnVfbCloseSharePublicSpaceUiEvent);

            //Unregister web request service mode changes
            if (isListenedWebRequestCheckWebRequestSuccessEvent)
            {
                // Removed only because OnEnable added it in the offline personal office case. The
                // flag is reset so a later enable can subscribe again cleanly.
                EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
                isListenedWebRequestCheckWebRequestSuccessEvent = false;
            }

            //When go back from another room
            if (isRegisteredTransitToOtherRoomFailedEvent)
            {
                EventBus.StopListeningEvent<ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent);
                isRegisteredTransitToOtherRoomFailedEvent = false;
            }

            Debug.Log("[ViverseForBusinessDevice][OnDisable][Leave]");
        }

        /// <summary>
        /// Resets the public space state, asks the server for a scene-to-tag list, and for rooms
        /// other than the own personal office finds the portal helpers, disables them and requests
        /// the room's org meeting type. OnRetrieveOrgMeetingTypeRequestComplete and the failure
        /// handler continue from there.
        /// </summary>
        void Awake()
        {
            Debug.Log("[ViverseForBusinessDevice][Awake][Enter]");
            
            // Business container related
            isPublicSpaceDataReady = false;
            // Cleared together with the ready flag, so nothing reads public space data from an
            // earlier fetch before GetAllPublicSpaceData runs.
            publicMeetingRoomsData = null;

            // Check here if need to get new custom scene vs btn tag map
            VrMeetingWebServiceHelperForBtnTagVsCustomScene tempBtnTagCsHelper = new VrMeetingWebServiceHelperForBtnTagVsCustomScene();
            // The reply replaces allScenes and allPortalBtnTags only when it holds at least one
            // entry. A failure only logs, so the built-in arrays stay. The map is rebuilt from
            // these arrays when meeting lists arrive, so the server lists apply only to lists
            // processed after this reply.
            tempBtnTagCsHelper.GetBtnTagVsCustomSceneMapDataRequest(OnGetBtnTagVsCustomSceneMapDataComplete, OnGetBtnTagVsCustomSceneMapDataFailed);

            // Starts empty, which is also the final value for a personal office, because the type
            // request below is sent only for other rooms.
            currentOrgMeetingType = "";
            //Try to get org meeting type if it's not personal office
            if (!IsInSelfPersonalOffice())
            {
                // Started before the type request is sent. The coroutine waits on the manager's
                // own retrieving flag, not on this class's request, and then records the join for
                // persistent or dynamic spaces.
                StartCoroutine(WaitOrgMtingDataThenRecordJoinedRoomToken());

                Debug.Log("[ViverseForBusinessDevice][Awake] Not in self personal office, try to get this meeting room's org meeting type");
                // A missing org is only logged. The type reply may later fill it in for guests in
                // persistent or dynamic spaces.
                if (string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
                {
                    Debug.LogError("[ViverseForBusinessDevice][Awake] No Org");
                }

                // Helpers are collected, and their normal buttons disabled, before the type
                // request goes out. So the buttons cannot be used until a reply or failure decides
                // their data. The failure path and the non-org path enable them at once; the
                // container and persistent/dynamic paths enable them once their meeting lists are
                // handled.
                FindPosterUiHelpers();
                SetAllPortalBtnUiHelpersEnable(false);

                // The query handler answers with this marker until
                // OnRetrieveOrgMeetingTypeRequestComplete or the failure handler overwrites it.
                currentOrgMeetingType = ORG_MEETING_QUERYING;
                RetrieveOrgMeetingTypeByRoomTokenInputData tempRetrieveOrgMeetingTypeInputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                tempRetrieveOrgMeetingTypeInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                VrMeetingWebServiceHelperForCustomScene tempWebServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
                tempWebServiceHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(
                    tempRetrieveOrgMeetingTypeInputData, OnRetrieveOrgMeetingTypeRequestComplete, OnRetrieveOrgMeetingTypeRequestFailed
                    );
            }

            Debug.Log("[ViverseForBusinessDevice][Awake][Leave]");
        }

        /// <summary>
        /// Empties the three maps, asks the sync backend to drop the last-joined record when
        /// leaving a persistent or dynamic space, and destroys any public space panels still open,
        /// raising their visible-false events first.
        /// </summary>
        void OnDestroy()
        {
            Debug.Log("[ViverseForBusinessDevice][OnDestroy][Enter]");

            tagVsUiHelperMap.Clear();
            allCustomSceneVsBtnTagMap.Clear();
            cachedDynamicSessions.Clear();

            // Every link to the current room data is checked, so the removal request is skipped
            // when the data manager or session has already gone.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                // Fire-and-forget request: both callbacks only log, so nothing here depends on the
                // removal succeeding.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                    || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[ViverseForBusinessDevice][OnDestroy] It's persistent or dynamic space, remove record from sync BE");

                    RemoveLastJoinedSpaceRequestInputData tempRemoveLastJoinedSpaceRequestInputData = new RemoveLastJoinedSpaceRequestInputData();
                    tempRemoveLastJoinedSpaceRequestInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                    VrMeetingWebServiceHelperForLastJoinedSpace tempWebServiceHelper = new VrMeetingWebServiceHelperForLastJoinedSpace();
                    tempWebServiceHelper.RemoveLastJoinedSpaceData(
                        tempRemoveLastJoinedSpaceRequestInputData, (inStr) =>
                        {
                            Debug.Log("[ViverseForBusinessDevice][OnDestroy] remove last joined space record complete");
                        }, (inErr) =>
                        {
                            Debug.LogError("[ViverseForBusinessDevice][OnDestroy] remove last joined space record failed, err : " + inErr);
                        });
                }
            }

            // Listeners are told the panel is hidden before it is destroyed, so they can drop
            // their reference while the object is still valid.
            if (null != vfbPublicSpaceListUiGoRef)
            {
                EventBus.TriggerEvent(new VfbPublicSpaceListUiVisibleEvent(vfbPublicSpaceListUiGoRef, false));
                Destroy(vfbPublicSpaceListUiGoRef);
                vfbPublicSpaceListUiGoRef = null;
            }

            if (null != vfbSinglePublicSpaceDetailInfoUiGoRef)
            {
                EventBus.TriggerEvent(new VfbPublicSpaceSingleDetailUiVisibleEvent(vfbSinglePublicSpaceDetailInfoUiGoRef, false));
                Destroy(vfbSinglePublicSpaceDetailInfoUiGoRef);
                vfbSinglePublicSpaceDetailInfoUiGoRef = null;
            }

            if (null != vfbSharePublicSpaceUiGoRef)
            {
                EventBus.TriggerEvent(new VfbSharePublicSpaceUiVisibleEvent(vfbSharePublicSpaceUiGoRef, false));
                Destroy(vfbSharePublicSpaceUiGoRef);
                vfbSharePublicSpaceUiGoRef = null;
            }

            Debug.Log("[ViverseForBusinessDevice][OnDestroy][Leave]");
        }

        /// <summary>
        /// Waits while the business manager is still resolving the current room's type, for at most
        /// 3 seconds of scaled time; at 60 fps that is about 180 frames. It then waits one more
        /// frame. After a timeout it goes on with whatever type the manager holds, so a room whose
        /// type is still unknown is simply not recorded.
        /// </summary>
        private IEnumerator WaitOrgMtingDataThenRecordJoinedRoomToken()
        {
            Debug.Log("[ViverseForBusinessDevice][WaitOrgMtingDataThenRecordJoinedRoomToken] Wait for RetrievingOrgMeetingTypeByCurrentRoomToken.");
            float tempTimer = 0.0f;
            while (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsRetrievingOrgMeetingTypeByCurrentRoomToken && tempTimer < 3.0f)
            {
                tempTimer += Time.deltaTime;
                yield return null;
            }

            yield return null;
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                    || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[ViverseForBusinessDevice][WaitOrgMtingDataThenRecordJoinedRoomToken] It's persistent or dynamic space, try to send record of user joined room to OMC BE");
                // Reports the join to the OMC backend with no callbacks, so its result is not
                // checked here.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.LastJoinRoom(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token, null, null);

                Debug.Log("[ViverseForBusinessDevice][WaitOrgMtingDataThenRecordJoinedRoomToken] It's persistent or dynamic space, record to sync BE");
                // The sync backend record stores both the current room's token and its password.
                // QueryLastJoinedRoom later discards a record that lacks either one.
                SetLastJoinedSpaceRequestInputData tempSetLastJoinedSpaceRequestInputData = new SetLastJoinedSpaceRequestInputData();
                tempSetLastJoinedSpaceRequestInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                tempSetLastJoinedSpaceRequestInputData.password = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.password;

                VrMeetingWebServiceHelperForLastJoinedSpace tempWebServiceHelper = new VrMeetingWebServiceHelperForLastJoinedSpace();
                tempWebServiceHelper.SetLastJoinedSpaceData(
                    tempSetLastJoinedSpaceRequestInputData, (inStr) =>
                    {
                        Debug.Log("[ViverseForBusinessDevice][WaitOrgMtingDataThenRecordJoinedRoomToken] set last joined space complete");
                    }, (inErr) =>
                    {
                        Debug.LogError("[ViverseForBusinessDevice][WaitOrgMtingDataThenRecordJoinedRoomToken] set last joined space failed, err : " + inErr);
                    });
            }
        }

        // Business container related

        private void OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete][Enter]");

            OrgMeetingAndTypeModels tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                return;
            }

            if (tempData != null && tempData.meetings.Length > 0)
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete] The user has container meeting room, create entry btn");
                CreateVfbContainerEntryBtn(
                    tempData.meetings[0]
                    );
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete] Unable to parse the string, raw data : " + inStr);
            }

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerComplete][Leave]");
        }

        /// <summary>
        /// Shared error handler for the persistent, dynamic and container list requests. It only
        /// re-enables the normal buttons and does not set CanOpenPortal, unlike the type-failure
        /// and non-org paths.
        /// </summary>
        private void OnRetrieveOrgMeetingsByOrgTypeRequestFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestFailed] Err : " + inErr);
            SetAllPortalBtnUiHelpersEnable(true);
        }

        /// <summary>
        /// Reads the room's org type and branches. A container room loads its persistent and
        /// dynamic spaces plus public spaces and bulletins. A persistent or dynamic room loads its
        /// containers. Any other type leaves the portal buttons unrestricted.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeRequestComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete][Enter]");

            // The exception is only logged, so a throwing parse and a null parse both end in the
            // same null check below, with the buttons re-enabled.
            OrgMeetingAndTypeModel tempOrgMeetingAndType = null;
            try
            {
                tempOrgMeetingAndType = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] Exception : " + e.Message + ", raw string : " + inStr);
            }
            //Error handling
            if (null == tempOrgMeetingAndType)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] tempMeetingData is null");
                SetAllPortalBtnUiHelpersEnable(true);
                return;
            }

            //Save for later use
            currentOrgMeetingType = tempOrgMeetingAndType.orgMeetingType;
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] Org meeting type : " + tempOrgMeetingAndType.orgMeetingType);


            // The type string is stored first, so a VfbQueryForOrgMeetingTypeEvent answered from
            // here on gets the real type. Types are compared against the manager's constants.
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER == tempOrgMeetingAndType.orgMeetingType)
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] it's container room, try to get persistent and dynamic rooms of this org");

                // Both list replies below append tags to the assigned list, so it is cleared once
                // before either request is sent.
                ClearBtnsAssignedDataRecord();

                // Persistent spaces of this org that belong to this container, matched by orgId
                // and by this room's token as belongToContainer.
                RetrieveOrgMeetingsByOrgTypeAndBelongInputData tempPersistentInputData = new RetrieveOrgMeetingsByOrgTypeAndBelongInputData();
                tempPersistentInputData.orgId = tempOrgMeetingAndType.orgId;
                tempPersistentInputData.orgMeetingType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT;
                tempPersistentInputData.belongToContainer = tempOrgMeetingAndType.roomToken;

                VrMeetingWebServiceHelperForCustomScene tempWebServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
                tempWebServiceHelper.RetrieveOrgMeetingsByOrgTypeAndBelongRequest(
                    tempPersistentInputData, OnRetrieveOrgMeetingsByOrgTypeRequestOfPersistentComplete, OnRetrieveOrgMeetingsByOrgTypeRequestFailed
                    );

                // The dynamic reply goes through the deep link step first. Deep link tags are
                // therefore added to the assigned list before
                // OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete decides which buttons to
                // disable, and those buttons stay usable. Nothing here orders this reply relative
                // to the persistent one.
                RetrieveOrgMeetingsByOrgTypeAndBelongInputData tempDynamicInputData = new RetrieveOrgMeetingsByOrgTypeAndBelongInputData();
                tempDynamicInputData.orgId = tempOrgMeetingAndType.orgId;
                tempDynamicInputData.orgMeetingType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC;
                tempDynamicInputData.belongToContainer = tempOrgMeetingAndType.roomToken;

                tempWebServiceHelper.RetrieveOrgMeetingsByOrgTypeAndBelongRequest(
                    tempDynamicInputData, (inReturnStr) =>
                    {
                        RetrieveDataThenSetupDeeplinkBtns(() =>
                        {
                            OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete(inReturnStr);
                        });
                    }, OnRetrieveOrgMeetingsByOrgTypeRequestFailed
                    );

                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] Try to remove last joined space info");

                // Entering a container clears the user's own last-joined record, so a later office
                // start does not offer to resume into a space the user has already left for this
                // container.
                RemoveLastJoinedSpaceRequestInputData tempRemoveLastJoinedSpaceRequestInputData = new RemoveLastJoinedSpaceRequestInputData();
                tempRemoveLastJoinedSpaceRequestInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                VrMeetingWebServiceHelperForLastJoinedSpace tempLastJoinedSpaceHelper = new VrMeetingWebServiceHelperForLastJoinedSpace();
                tempLastJoinedSpaceHelper.RemoveSelfLastJoinedSpaceData(
                    tempRemoveLastJoinedSpaceRequestInputData, (inRemoveStr) =>
                    {
                        Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] remove last joined space record complete");
                    }, (inRemoveErr) =>
                    {
                        Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] remove last joined space record failed, err : " + inRemoveErr);
                    });

                // Get public space of the org
                GetAllPublicSpaceData();
                // GetAllPublicSpaceData was just called and reset the ready flag, so SetupBulletin
                // waits for this fetch. The timers are zeroed so a second container reply gets a
                // full wait.
                tryToGetPublicSpaceDataTime = 0.0f;
                tryToGetBulletinTime = 0.0f;
                StartCoroutine(SetupBulletin());
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT == tempOrgMeetingAndType.orgMeetingType
                || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC == tempOrgMeetingAndType.orgMeetingType)
            {
                // A persistent or dynamic space offers only its parent container as a portal
                // target. The container list is fetched and then filtered in
                // OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete.
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] it's persistent or dynamic room, try to get container room of this org");

                if (string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
                {
                    // A user with no org is treated as a guest and given this room's org id, so
                    // later org-based requests work for them. Captions are reloaded from the
                    // server after the change.
                    Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] User has no org, should be a guest, assign org id of current meeting room");
                    VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = tempOrgMeetingAndType.orgId;
                    CaptionManager.instance.UpdateSwitchFromServer();
                }

                ClearBtnsAssignedDataRecord();

                // The reply is also routed through the deep link step, so deep link buttons get
                // their data before the container button is assigned and the buttons are enabled.
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveContainerMeetingsByOrg(
                    tempOrgMeetingAndType.orgId, (inReturnStr)=>
                    {
                        RetrieveDataThenSetupDeeplinkBtns(() =>
                        {
                            OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete(inReturnStr);
                        });
                    }, OnRetrieveOrgMeetingsByOrgTypeRequestFailed
                    );
            }
            else
            {
                // Any other type counts as a normal room, so the type is cleared and every portal
                // helper is both enabled and allowed to open a portal without org data.
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] Not org meeting room, do nothing, org meeting room type : " + tempOrgMeetingAndType.orgMeetingType);
                currentOrgMeetingType = "";

                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestComplete] Not org meeting room, need to enable open portal buttons");
                SetAllPortalBtnUiHelpersEnable(true);
                foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
                {
                    if (null != tempPair.Value)
                    {
                        tempPair.Value.NormalBtn.CanOpenPortal = true;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the ready flag and data, then requests public spaces from now until 365 days
        /// later. Either callback sets the ready flag back to true.
        /// </summary>
        void GetAllPublicSpaceData()
        {
            Debug.Log("[ViverseForBusinessDevice][GetAllPublicSpace]");
            isPublicSpaceDataReady = false;
            publicMeetingRoomsData = null;
            RetrievePublicSpaceByTimeInputData data = new RetrievePublicSpaceByTimeInputData();
            data.startTime = TimeUtility.GetCurTimeStamp(); //now
            // 365 * 24 * 3600 = 31,536,000 is added to the current timestamp, so the end value
            // sits that many units after the start.
            data.endTime = TimeUtility.GetCurTimeStamp() + 365 * 24 * 3600; //the next year
            VrMeetingWebServiceHelperForPublicSpace tempWebServiceHelper = new VrMeetingWebServiceHelperForPublicSpace();
            tempWebServiceHelper.RetrievePublicSpaceByTimeRequest(
                data, OnGetPublicSpacesComplete, OnGetPublicSpacesFailed
                );
        }

        /// <summary>
        /// Ready is set to true even on failure, so SetupBulletin stops waiting and builds
        /// bulletins with null data instead of timing out.
        /// </summary>
        void OnGetPublicSpacesFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnGetPublicSpacesFailed] inErr : " + inErr);
            isPublicSpaceDataReady = true;
            publicMeetingRoomsData = null;
        }

        /// <summary>
        /// Parses the reply into the field. A null result, an empty list and a filled list all end
        /// with the ready flag set; the loop only logs each room's topic and token.
        /// </summary>
        void OnGetPublicSpacesComplete(string inData)
        {
            Debug.Log("[ViverseForBusinessDevice][OnGetPublicSpacesComplete]");
            publicMeetingRoomsData = JsonUtility.FromJson<PublicMeetingRoomsData>(inData);
            if (null == publicMeetingRoomsData)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnGetPublicSpacesComplete] publicMeetingRoomsData is null");
                isPublicSpaceDataReady = true;
                return;
            }

            if (publicMeetingRoomsData.publicMeetingRooms == null || publicMeetingRoomsData.publicMeetingRooms.Length == 0)
            {
                Debug.Log("[ViverseForBusinessDevice][OnGetPublicSpacesComplete] publicMeetingRoomsData.publicMeetingRooms is null or empty");
                isPublicSpaceDataReady = true;
                return;
            }

            foreach (PublicMeetingRoomData tempData in PublicMeetingRoomsData.publicMeetingRooms)
            {
                Debug.Log("[ViverseForBusinessDevice][OnGetPublicSpacesComplete] public meeting room: topic: " + tempData.topic + " token: " + tempData.roomToken);
            }
            isPublicSpaceDataReady = true;
        }

        /// <summary>
        /// Waits for public space data, then for bulletin and portal helpers to exist in the scene.
        /// It then replaces each bulletin helper with an instantiated bulletin controller fed with
        /// the public spaces and linked to its matching portal button.
        /// </summary>
        private IEnumerator SetupBulletin()
        {
            Debug.Log("[ViverseForBusinessDevice][SetupBulletin]");
            while (!isPublicSpaceDataReady)
            {
                // The counter grows by 0.5 after each check. With data never ready, the checks see
                // 0, 0.5 … 10.0 (21 waits of 0.5 s), then 10.5 > 10 ends the coroutine, after
                // about 10.5 seconds.
                if (tryToGetPublicSpaceDataTime > 10.0f)
                {
                    Debug.LogError("[ViverseForBusinessDevice][SetupBulletin] tryToGetPublicSpaceDataTime > 10f, break the loop");
                    yield break;
                }
                tryToGetPublicSpaceDataTime += 0.5f;
                yield return new WaitForSeconds(0.5f);
            }

            // Without the bulletin template there is nothing to instantiate, so the coroutine ends
            // and the helpers keep their original state.
            GameObject uiTemplate = VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.vfbPublicSpaceBulletinTemplate;
            if (uiTemplate == null)
            {
                Debug.LogError("[ViverseForBusinessDevice][SetupBulletin] uiTemplate == null");
                yield break;
            }

            // Both arrays must be non-empty before going on; they are searched again every half
            // second under the same 10-second style budget as the first loop. FindObjectsOfType
            // only returns active objects.
            bulletinHelpers = GameObject.FindObjectsOfType<ViverseBulletinUIHelper>();
            portalHelpers = GameObject.FindObjectsOfType<ViverseDeeplinkPosterUiHelper>();
            while (bulletinHelpers == null || bulletinHelpers.Length == 0 || portalHelpers == null || portalHelpers.Length == 0)
            {
                if (tryToGetBulletinTime > 10.0f)
                {
                    Debug.LogError("[ViverseForBusinessDevice][SetupBulletin] tryToGetBulletinTime > 10f, break the loop");
                    yield break;
                }
                tryToGetBulletinTime += 0.5f;
                yield return new WaitForSeconds(0.5f);
                bulletinHelpers = GameObject.FindObjectsOfType<ViverseBulletinUIHelper>();
                portalHelpers = GameObject.FindObjectsOfType<ViverseDeeplinkPosterUiHelper>();
            }

            // Each controller is created under the helper's parent and takes its transform from
            // the helper's uiTransform. The first portal helper whose tag equals the bulletin's
            // tag supplies the portal button. The original helper object is hidden even when the
            // template has no controller.
            foreach (ViverseBulletinUIHelper helper in bulletinHelpers)
            {
                Debug.Log("[ViverseForBusinessDevice][SetupBulletin] bulletins tag: " + helper.UITag);
                ViversePublicSpaceBulletinController templateController = GameObject.Instantiate(
                    uiTemplate, helper.transform.parent).GetComponent<ViversePublicSpaceBulletinController>();
                if (templateController != null)
                {
                    Debug.Log("[ViverseForBusinessDevice][SetupBulletin] setup bulletin tag");
                    templateController.SetupAllPublicSpaceData(publicMeetingRoomsData);
                    templateController.SetupBulletinTag(helper.UITag);
                    templateController.SetupTransform(helper.uiTransform);

                    foreach (ViverseDeeplinkPosterUiHelper portalHelper in portalHelpers)
                    {
                        if (portalHelper.OpenedByUiTag == templateController.BulletinUiTag)
                        {
                            Debug.Log("[ViverseForBusinessDevice][SetupBulletin] setup portal data: " + portalHelper.OpenedByUiTag);
                            templateController.SetupPortals(portalHelper.NormalBtn);
                            break;
                        }
                    }
                }
                helper.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// A failed type request leaves the room treated like a normal room: type cleared, all
        /// normal buttons enabled and allowed to open portals.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeRequestFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeRequestFailed] Err : " + inErr);
            currentOrgMeetingType = "";
            SetAllPortalBtnUiHelpersEnable(true);
            foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
            {
                if (null != tempPair.Value)
                {
                    tempPair.Value.NormalBtn.CanOpenPortal = true;
                }
            }
        }

        /// <summary>
        /// Assigns persistent spaces to their buttons. Only a parse failure re-enables the buttons
        /// here; on success, enabling and disabling are left to the dynamic reply handled in
        /// OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete.
        /// </summary>
        private void OnRetrieveOrgMeetingsByOrgTypeRequestOfPersistentComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfPersistentComplete][Enter]");

            OrgMeetingAndTypeModels tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfPersistentComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                SetAllPortalBtnUiHelpersEnable(true);
                return;
            }

            // The map is passed by ref, but it is the same dictionary object that
            // BuildCustomSceneVsBtnTagMap clears and refills in place.
            SetupOpenPortalEntries(tempData, allScenes, allPortalBtnTags, ref allCustomSceneVsBtnTagMap);

            // setup bulletins
            SetupBulletins();

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfPersistentComplete][Leave]");
        }

        /// <summary>
        /// Assigns dynamic spaces to their buttons, then enables every normal button, and finally
        /// disables those with no assigned data, unless no button got any data at all.
        /// </summary>
        private void OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete][Enter]");

            OrgMeetingAndTypeModels tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                SetAllPortalBtnUiHelpersEnable(true);
                return;
            }

            SetupOpenPortalEntries(tempData, allScenes, allPortalBtnTags, ref allCustomSceneVsBtnTagMap);

            //Enable ui helpers after Setup
            SetAllPortalBtnUiHelpersEnable(true);

            // setup bulletins
            SetupBulletins();

            // The count covers tags from this reply, from deep links, and from the persistent
            // reply if that arrived earlier. When it is zero, every button stays enabled and
            // allowed to open a portal instead of all being disabled.
            if (uiHelperTagWhichBeAssignedData.Count <= 0)
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete] No buttons assigned data, keep all buttons enabled");
                foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
                {
                    if (null != tempPair.Value)
                    {
                        tempPair.Value.NormalBtn.CanOpenPortal = true;
                    }
                }
            }
            else
            {
                DisableUiHelperBtnsWhichNotAssignedData();
            }

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfDynamicComplete][Leave]");
        }

        /// <summary>
        /// Keeps from the org's container list only the container that the current space belongs
        /// to, and assigns that single meeting to its button before enabling all normal buttons.
        /// </summary>
        private void OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete][Enter]");

            OrgMeetingAndTypeModels tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete][Leave] e : " + e.Message + ", raw :  " + inStr);
                return;
            }

            // The current space's data comes from the manager's cache. Its belongToContainer names
            // the container whose button should lead back; when it is missing the token stays "".
            OrgMeetingAndTypeModel tempCurrentSpaceData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token
                );

            string tempTargetContainerToken = "";
            if (null != tempCurrentSpaceData)
            {
                tempTargetContainerToken = tempCurrentSpaceData.belongToContainer;
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete] tempCurrentSpaceData is null");
            }

            List<OrgMeetingAndTypeModel> containerMeetings = new List<OrgMeetingAndTypeModel>();
            // Stops at the first meeting whose token matches, so the setup data holds zero or one
            // meeting. With no match, no button gets data, but all are still enabled below.
            for (int m = 0; m < tempData.meetings.Length; m++)
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete] token : " + tempData.meetings[m].roomToken);
                if (tempData.meetings[m].roomToken == tempTargetContainerToken)
                {
                    containerMeetings.Add(tempData.meetings[m]);
                    break;
                }
            }


            OrgMeetingAndTypeModels tempSetupData = new OrgMeetingAndTypeModels();
            tempSetupData.meetings = containerMeetings.ToArray();
            SetupOpenPortalEntries(tempSetupData, allScenes, allPortalBtnTags, ref allCustomSceneVsBtnTagMap);

            //Enable ui helpers after Setup
            SetAllPortalBtnUiHelpersEnable(true);

            // setup bulletins
            SetupBulletins();

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingsByOrgTypeRequestOfContainerInPersistentComplete][Leave]");
        }

        private void CreateVfbContainerEntryBtn(OrgMeetingAndTypeModel inData)
        {
            Debug.Log("[ViverseForBusinessDevice][CreateVfbContainerEntryBtn][Enter]");
            GameObject containerEntryRef = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseVfbContainerEntryBtnDoorTemplate);
            VfbContainerDoorEntryBtnController controller = containerEntryRef.GetComponent<VfbContainerDoorEntryBtnController>();
            controller.transform.SetParent(null);
            controller.transform.localScale = Vector3.one;
            controller.SetData(inData);
            Debug.Log("[ViverseForBusinessDevice][CreateVfbContainerEntryBtn][Leave]");
        }

        /// <summary>
        /// True only when every check holds: session data exists, the room is flagged as a personal
        /// office, its custom scene is the join manager's personal office scene, and its creator is
        /// the signed-in account. Visiting someone else's office returns false.
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            return (null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice
                && ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene
                && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)
            );
        }

        /// <summary>
        /// A null list is skipped entirely, leaving the map and button data as they were. Otherwise
        /// the scene-to-tag map is rebuilt from the given arrays before the meetings are matched to
        /// buttons.
        /// </summary>
        private void SetupOpenPortalEntries(OrgMeetingAndTypeModels inData, string[] inCustomScenes, string[] inBtnTags, ref Dictionary<string, string> refCustomSceneVsBtnTagsMap)
        {
            Debug.Log("[ViverseForBusinessDevice][SetupOpenPortalEntries][Enter]");

            if (null != inData)
            {
                for (int m = 0; m < inData.meetings.Length; m++)
                {
                    Debug.Log("[ViverseForBusinessDevice][SetupOpenPortalEntries] scene name : " + inData.meetings[m].customScene);
                }

                //Mapping custom scenes and its btn tag
                BuildCustomSceneVsBtnTagMap(inCustomScenes, inBtnTags, ref refCustomSceneVsBtnTagsMap);

                //handle data and the target btns
                AssignMeetingDataToButtons(inData, refCustomSceneVsBtnTagsMap);
            }

            Debug.Log("[ViverseForBusinessDevice][SetupOpenPortalEntries][Leave]");
        }

        private void SetupBulletins()
        {
            Debug.Log("[ViverseForBusinessDevice][SetupBulletins]: early return");
        }

        /// <summary>
        /// Clears the map and fills it index by index, skipping a scene already present. With
        /// scenes ["A","B","A"] and tags ["t1","t2","t3"] the map becomes A→t1, B→t2. If the arrays
        /// differ in length the map stays empty, so no meeting finds a button.
        /// </summary>
        void BuildCustomSceneVsBtnTagMap(string[] inCustomScenes, string[] inBtnTags, ref Dictionary<string, string> refMap)
        {
            Debug.Log("[ViverseForBusinessDevice][BuildCustomSceneVsBtnTagMap][Enter]");

            refMap.Clear();
            if (inBtnTags.Length == inCustomScenes.Length)
            {
                for (int i = 0; i < inCustomScenes.Length; i++)
                {
                    if (!refMap.ContainsKey(inCustomScenes[i]))
                    {
                        refMap.Add(inCustomScenes[i], inBtnTags[i]);
                    }
                }
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][BuildCustomSceneVsBtnTagMap] inBtnTags and inCustomScenes length are not the same");
            }

            Debug.Log("[ViverseForBusinessDevice][BuildCustomSceneVsBtnTagMap][Leave]");
        }

        /// <summary>
        /// Rebuilds tagVsUiHelperMap from the poster helpers present in the scene. Helpers with an
        /// empty tag are ignored. When two helpers share a tag, the later one in the array replaces
        /// the earlier.
        /// </summary>
        void FindPosterUiHelpers()
        {
            Debug.Log("[ViverseForBusinessDevice][FindPosterUiHelpers][Enter]");
            ViverseDeeplinkPosterUiHelper[] tempUiHelpers = GameObject.FindObjectsOfType<ViverseDeeplinkPosterUiHelper>();

            tagVsUiHelperMap.Clear();
            if (tempUiHelpers != null)
            {
                for (int i = 0; i < tempUiHelpers.Length; i++)
                {
                    if (null != tempUiHelpers[i])
                    {
                        Debug.Log("[ViverseForBusinessDevice][FindPosterUiHelpers] tagVsUiHelperMap, ui btn tag : " + tempUiHelpers[i].OpenedByUiTag);
                        if (!string.IsNullOrEmpty(tempUiHelpers[i].OpenedByUiTag))
                        {
                            if (tagVsUiHelperMap.ContainsKey(tempUiHelpers[i].OpenedByUiTag))
                            {
                                tagVsUiHelperMap.Remove(tempUiHelpers[i].OpenedByUiTag);
                            }
                            tagVsUiHelperMap.Add(tempUiHelpers[i].OpenedByUiTag, tempUiHelpers[i]);
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("[ViverseForBusinessDevice][FindPosterUiHelpers] tempUiHelpers is null");
            }

            Debug.Log("[ViverseForBusinessDevice][FindPosterUiHelpers][Leave]");
        }

        /// <summary>
        /// Only the normal button of each helper is switched; pressed buttons and CanOpenPortal are
        /// left as they are.
        /// </summary>
        void SetAllPortalBtnUiHelpersEnable(bool inEnable)
        {
            foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
            {
                if (null != tempPair.Value)
                {
                    tempPair.Value.NormalBtn.SetEnable(inEnable);
                }
            }
        }

        /// <summary>
        /// Empties the list of tags that got data, so DisableUiHelperBtnsWhichNotAssignedData
        /// judges only the replies that follow.
        /// </summary>
        void ClearBtnsAssignedDataRecord()
        {
            uiHelperTagWhichBeAssignedData.Clear();
        }

        //Assign meetings to target btn
        void AssignMeetingDataToButtons(OrgMeetingAndTypeModels inData, Dictionary<string, string> inCustomSceneVsBtnTagMap)
        {
            // Each non-null meeting goes scene → button tag → helper. The normal and pressed
            // buttons both get the same model, with the meeting's partCode as the password. The
            // tag is appended to the assigned list, where it may appear more than once. Missing
            // map entries or helpers are only logged.
            Debug.Log("[ViverseForBusinessDevice][AssignMeetingDataToButtons][Enter] inData.meetings.Length : " + inData.meetings.Length);
            //Loop all org meeting data to set it to correct btn
            for (int i = 0; i < inData.meetings.Length; i++)
            {
                if (null != inData.meetings[i])
                {
                    Debug.Log("[ViverseForBusinessDevice][AssignMeetingDataToButtons] Custom scene : " + inData.meetings[i].customScene
                        + " token : " + inData.meetings[i].roomToken + ", type : " + inData.meetings[i].orgMeetingType + ", org id : " + inData.meetings[i].orgId);

                    //Original code is to check if data of current org type
                    //In the future we agreed to assign every type data to the btn for switching among all container

                    if (inCustomSceneVsBtnTagMap.ContainsKey(inData.meetings[i].customScene))
                    {
                        string tempBtnTag = inCustomSceneVsBtnTagMap[inData.meetings[i].customScene];
                        Debug.Log("[ViverseForBusinessDevice][AssignMeetingDataToButtons] Assign to btn with tag : " + tempBtnTag);
                        // A fresh model per meeting, so buttons never share an instance. When two
                        // meetings map to the same tag, the later meeting's data is the one the
                        // buttons keep.
                        ViverseSuperAppPortalModel tempModel = new ViverseSuperAppPortalModel();
                        tempModel.RoomId = inData.meetings[i].roomId;
                        tempModel.RoomToken = inData.meetings[i].roomToken;
                        tempModel.Password = inData.meetings[i].partCode;
                        tempModel.sceneKey = inData.meetings[i].customScene;
                        if (tagVsUiHelperMap.ContainsKey(tempBtnTag))
                        {
                            tagVsUiHelperMap[tempBtnTag].NormalBtn.SetupData(tempModel);
                            tagVsUiHelperMap[tempBtnTag].PressedBtn.SetupData(tempModel);
                            uiHelperTagWhichBeAssignedData.Add(tempBtnTag);
                        }
                        else
                        {
                            Debug.LogError("[ViverseForBusinessDevice][AssignMeetingDataToButtons] tempBtnTag : " + tempBtnTag + " not found related btn in the scene");
                        }
                    }
                    else
                    {
                        Debug.LogError("[ViverseForBusinessDevice][AssignMeetingDataToButtons] inCustomSceneVsBtnTagMap has no key : " + inData.meetings[i].customScene);
                    }
                }
            }

            Debug.Log("[ViverseForBusinessDevice][AssignMeetingDataToButtons][Leave]");
        }

        /// <summary>
        /// Every helper whose tag got no data receives an empty model on its normal button and is
        /// disabled. A button carrying an AltatroOpenSuperAppPortalUiHelperForArRoom component
        /// keeps the empty model but stays enabled.
        /// </summary>
        void DisableUiHelperBtnsWhichNotAssignedData()
        {
            Debug.Log("[ViverseForBusinessDevice][DisableUiHelperBtnsWhichNotAssignedData][Enter]");
            foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
            {
                if (null != tempPair.Value && !uiHelperTagWhichBeAssignedData.Contains(tempPair.Key))
                {
                    Debug.Log("[ViverseForBusinessDevice][DisableUiHelperBtnsWhichNotAssignedData] Try to disable button with tag : " + tempPair.Key);

                    //Set empty data and disable the Normal one
                    ViverseSuperAppPortalModel tempModel = new ViverseSuperAppPortalModel();
                    tempPair.Value.NormalBtn.SetupData(tempModel);
                    
                    // The AR check is on the normal button object; such buttons remain clickable
                    // even without room data.
                    AltatroOpenSuperAppPortalUiHelperForArRoom arUiHelper = tempPair.Value.NormalBtn.GetComponent<AltatroOpenSuperAppPortalUiHelperForArRoom>();
                    if (null != arUiHelper)
                    {
                        Debug.Log("[ViverseForBusinessDevice][DisableUiHelperBtnsWhichNotAssignedData] It's AR btn, no need to disable it even it has no data");
                    }
                    else
                    {
                        tempPair.Value.NormalBtn.SetEnable(false);
                    }
                }
            }
            Debug.Log("[ViverseForBusinessDevice][DisableUiHelperBtnsWhichNotAssignedData][Leave]");
        }        

        /// <summary>
        /// With no org on the profile, no request is made. The matching in-flight flag is cleared
        /// and a null inform event is raised at once, so waiting listeners still get an answer.
        /// With an org, the request uses the user's own org id, not the room's.
        /// </summary>
        void RetrieveMeetingType(string inMeetingType, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[ViverseForBusinessDevice][RetrieveMeetingType][Enter]");
            if (string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.Log("[ViverseForBusinessDevice][RetrieveMeetingType] No Org");
                if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
                {
                    isRetrievingContainer = false;
                    EventBus.TriggerEvent<VfbInformContainerMeetingsEvent>(new VfbInformContainerMeetingsEvent(null));
                }
                else if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
                {
                    isRetrievingPersistent = false;
                    EventBus.TriggerEvent(new VfbInformPersistentMeetingsEvent(null));
                }
                else if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                {
                    isRetrievingDynamic = false;
                    EventBus.TriggerEvent<VfbInformDynamicMeetingsEvent>(new VfbInformDynamicMeetingsEvent(null));
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][RetrieveMeetingType] Unknown meeting type : " + inMeetingType);
                }
            }
            else
            {
                RetrieveOrgMeetingsByOrgTypeInputData tempInputData = new RetrieveOrgMeetingsByOrgTypeInputData();
                tempInputData.orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
                tempInputData.orgMeetingType = inMeetingType;

                VrMeetingWebServiceHelperForCustomScene tempHelper = new VrMeetingWebServiceHelperForCustomScene();
                tempHelper.RetrieveOrgMeetingsByOrgTypeRequest(
                    tempInputData, inCb, inErrCb
                    );
            }
            Debug.Log("[ViverseForBusinessDevice][RetrieveMeetingType][Leave]");
        }

        /// <summary>
        /// These wrappers serve as both the success and error callback. The flag is cleared before
        /// the inform event, so a listener can send a new query from inside its handler and have it
        /// accepted.
        /// </summary>
        void InformMeetingsOfOrgTypeContainer(string inStr)
        {
            isRetrievingContainer = false;
            InformMeetingsOfOrgType(inStr, ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER);
        }

        void InformMeetingsOfOrgTypePersistent(string inStr)
        {
            isRetrievingPersistent = false;
            InformMeetingsOfOrgType(inStr, ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT);
        }

        void InformMeetingsOfOrgTypeDynamic(string inStr)
        {
            isRetrievingDynamic = false;
            InformMeetingsOfOrgType(inStr, ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC);
        }

        /// <summary>
        /// Because the error callback is the same delegate, an error text also arrives here. When
        /// parsing throws, the exception is logged and the inform event carries null, so listeners
        /// see null for both a failure and an unparsable reply.
        /// </summary>
        void InformMeetingsOfOrgType(string inStr, string inMeetingType)
        {
            Debug.Log("[ViverseForBusinessDevice][InformMeetingsOfOrgType][Enter]");

            OrgMeetingAndTypeModels tempMeetingsData = null;
            try
            {
                tempMeetingsData = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][InformMeetingsOfOrgType][Leave] e : " + e.Message + ", raw :  " + inStr);
            }

            if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                EventBus.TriggerEvent<VfbInformContainerMeetingsEvent>(new VfbInformContainerMeetingsEvent(tempMeetingsData));
            }
            else if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                EventBus.TriggerEvent<VfbInformPersistentMeetingsEvent>(new VfbInformPersistentMeetingsEvent(tempMeetingsData));
            }
            else if (inMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                EventBus.TriggerEvent<VfbInformDynamicMeetingsEvent>(new VfbInformDynamicMeetingsEvent(tempMeetingsData));
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][InformMeetingsOfOrgType] Unknown meeting type : " + inMeetingType);
            }

            Debug.Log("[ViverseForBusinessDevice][InformMeetingsOfOrgType][Leave]");
        }

        /// <summary>
        /// The event itself carries nothing that is read. It only starts a container query when
        /// none is in flight; repeated events while one is pending are ignored.
        /// </summary>
        void OnVfbQueryForContainerMeetingsEvent(VfbQueryForContainerMeetingsEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForContainerMeetingsEvent][Enter]");
            if (!isRetrievingContainer)
            {
                isRetrievingContainer = true;
                RetrieveMeetingType(ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER, InformMeetingsOfOrgTypeContainer, InformMeetingsOfOrgTypeContainer);
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForContainerMeetingsEvent][Leave]");
        }

        /// <summary>
        /// Same de-duplication as the container query, using the persistent flag.
        /// </summary>
        void OnVfbQueryForPersistentMeetingsEvent(VfbQueryForPersistentMeetingsEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForPersistentMeetingsEvent][Enter]");
            if (!isRetrievingPersistent)
            {
                isRetrievingPersistent = true;
                RetrieveMeetingType(ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT, InformMeetingsOfOrgTypePersistent, InformMeetingsOfOrgTypePersistent);
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForPersistentMeetingsEvent][Leave]");
        }

        /// <summary>
        /// Same de-duplication as the container query, using the dynamic flag.
        /// </summary>
        void OnVfbQueryForDynamicMeetingsEvent(VfbQueryForDynamicMeetingsEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForDynamicMeetingsEvent][Enter]");
            if (!isRetrievingDynamic)
            {
                isRetrievingDynamic = true;
                RetrieveMeetingType(ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC, InformMeetingsOfOrgTypeDynamic, InformMeetingsOfOrgTypeDynamic);
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForDynamicMeetingsEvent][Leave]");
        }

        /// <summary>
        /// Answers at once with the stored type: "", the querying marker, or the server's type
        /// string, depending on how far the type request has progressed.
        /// </summary>
        void OnVfbQueryForOrgMeetingTypeEvent(VfbQueryForOrgMeetingTypeEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForOrgMeetingTypeEvent][Enter]");
            EventBus.TriggerEvent<VfbInformOrgMeetingTypeEvent>(new VfbInformOrgMeetingTypeEvent(currentOrgMeetingType));
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryForOrgMeetingTypeEvent][Leave]");
        }

        /// <summary>
        /// Copies each server entry's btnTag and customScene into two lists of equal length, so the
        /// replacement arrays always pass BuildCustomSceneVsBtnTagMap's length check. One entry
        /// {btnTag "t", customScene "s"} becomes tags ["t"] and scenes ["s"]. An empty list keeps
        /// the built-in arrays.
        /// </summary>
        private void OnGetBtnTagVsCustomSceneMapDataComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete][Enter]");
            OpenPortalBtnTagVsCustomSceneDatas tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<OpenPortalBtnTagVsCustomSceneDatas>(inStr);
            }
            catch(System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete][Leave] Exception when parse data, raw : " + inStr + ", e : " + e.Message);
                return;
            }

            if (null != tempData)
            {
                Debug.Log("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete] Assign data about btn tags and custom scene");
                List<string> tempNewBtnTags = new List<string>();
                List<string> tempNewCustomScenes = new List<string>();
                for (int i = 0; i < tempData.btnTagMap.Length; i++)
                {
                    tempNewBtnTags.Add(tempData.btnTagMap[i].btnTag);
                    tempNewCustomScenes.Add(tempData.btnTagMap[i].customScene);
                }

                if (tempNewBtnTags.Count > 0)
                {
                    Debug.Log("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete] Got data from server about persistent custom scene vs btn tag data, replace the original array");
                    // The old arrays are zeroed before the fields are pointed at the new arrays;
                    // only the fields are used afterwards.
                    Array.Clear(allPortalBtnTags, 0, allPortalBtnTags.Length);
                    Array.Clear(allScenes, 0, allScenes.Length);

                    allPortalBtnTags = tempNewBtnTags.ToArray();
                    allScenes = tempNewCustomScenes.ToArray();
                }
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete] Return data is null");
            }            
            Debug.Log("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataComplete][Leave]");
        }

        /// <summary>
        /// Failure only logs, so the portal mapping falls back to the built-in scene and tag
        /// arrays.
        /// </summary>
        private void OnGetBtnTagVsCustomSceneMapDataFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataFailed][Enter] Err : " + inErr);
            Debug.Log("[ViverseForBusinessDevice][OnGetBtnTagVsCustomSceneMapDataFailed][Leave]");
        }

        /// <summary>
        /// Routes a user in their own personal office. It first waits for the version manager, ends
        /// quietly if the major version is invalid, and waits for online mode and the business user
        /// info. It then takes the first applicable path: full-room fallback, deep link room,
        /// resume of the last joined space, or org/container selection.
        /// </summary>
        private IEnumerator WaitVfbUserInfoReady()
        {
            Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady]");
            
            while (null == VRMeetingVersionControlManager.instance)
            {
                yield return null;
            }
            while (!VRMeetingVersionControlManager.instance.IsGotVersion)
            {
                yield return null;
            }
            if (!VRMeetingVersionControlManager.instance.IsMajorVersionValid)
            {
                yield break;
            }

            //Wait web request mode to be online
            float tempTimer = 0.0f;
            // Waits at most 10 seconds of unscaled time for online mode. On timeout it logs and
            // carries on anyway, so the user info wait below still runs.
            while (ManagerComponent<WebRequestManager>.Instance.ServiceMode != WebRequestManager.Mode.OnlineMode && tempTimer < 10.0f)
            {
                tempTimer += Time.unscaledDeltaTime;
                if (tempTimer >= 10.0f)
                {
                    Debug.LogError("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Wait WebRequestManager back to online mode timeout");
                }
                yield return null;
            }

            //Wait for ViverseUserCreatedEvent
            tempTimer = 0.0f;
            // User info gets its own 10-second unscaled budget. If it never arrives, the guest
            // dashboard is shown and routing stops, since every later path needs the user's org
            // list.
            while (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null && tempTimer < 10.0f)
            {
                tempTimer += Time.unscaledDeltaTime;
                if (tempTimer >= 10.0f)
                {
                    Debug.LogWarning("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Wait vfb user info timeout");
                    //guest dashboard
                    ShowGuestDashboard();
                    yield break;
                }
                yield return null;
            }

            // A full-room error moves the user to the last room they joined normally instead of
            // offering any choice; both error flags are cleared at the end.
            if (VRMeetingErrorHandlingManager.instance.IsGameRoomFull)
            {
                //Check if it's own personal office
                Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] IsGameRoomFull is true, go to last joined meeting room directly");

                float tempWaitTimer = 0.0f;
                AltatroSuperAppPortalDevice tempPortalDevice = null;
                // The portal device is searched for up to 2 seconds of scaled time, once per
                // frame. The transit below depends on it being present.
                while (null == tempPortalDevice && tempWaitTimer < 2.0f)
                {
                    tempPortalDevice = GameObject.FindObjectOfType<AltatroSuperAppPortalDevice>();
                    tempWaitTimer += Time.deltaTime;
                    yield return null;
                }

                if (null != tempPortalDevice)
                {
                    //Going to the cached last joined room, need to checking whether it's own personal office or not
                    if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice
                        && VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData != null
                        && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token == VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData.token
                        )
                    {
                        //Back to the last joined own office room
                        Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] The last joined meeting room is self personal office, need to clear last joined room info and join personal office again");

                        //Back to the personal office, need to pass this flag for assigning UI state infomation when join lobby
                        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;

                        //Make sure to clear room to room flag
                        ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                        EventBus.TriggerEvent<LeaveRoomCauseEvent>(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                        EventBus.TriggerEvent<StateToChangeEvent>(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                    }
                    else
                    {
                        // transit immediately
                        ViverseSuperAppPortalModel model = new ViverseSuperAppPortalModel();
                        // Transit to the cached room using its id, token, password and custom
                        // scene.
                        model.RoomId = VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData.roomId;
                        model.RoomToken = VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData.token;
                        model.Password = VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData.password;
                        model.sceneKey = VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData.customScene;

                        // Opens the portal far below the scene (y = -1000), so the transit happens
                        // without a visible portal in front of the user.
                        model.OpenOnPosition = new Vector3(0.0f, -1000.0f, 0.0f);
                        model.OpenOnRotation = new Vector3(0.0f, 0.0f, 0.0f);

                        Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Try to transit to room : " + model.RoomId + ", custom scene : " + model.sceneKey);
                        EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(model));
                    }
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Unable to find AltatroSuperAppPortalDevice");
                }

                // Cleared on every path, including when no portal device was found, so the
                // full-room fallback runs only once.
                VRMeetingErrorHandlingManager.instance.IsGameRoomFull = false;
                VRMeetingErrorHandlingManager.instance.CachedLastJoinedNormallyRoomData = null;
            }
            else
            {
                //Check if it's from Argus
                if (ExtendArgumentUtils.BParseRoomInfo && !string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.SearchKey))
                {
                    // The deep link path needs a search key plus a guest or host code. The room's
                    // type is resolved first; OnRetrieveOrgMeetingTypeComplete then checks the
                    // user's rights before transiting.
                    if (!string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.GuestCode) || !string.IsNullOrEmpty(ExtendArgumentUtils.LoginRoom.HostCode))
                    {
                        Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] BParseRoomInfo is true, found deeplink args");
                        //There's intent data, should join room by argus related data
                        RetrieveOrgMeetingTypeByRoomTokenInputData tempInputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                        tempInputData.roomToken = ExtendArgumentUtils.LoginRoom.SearchKey;

                        VrMeetingWebServiceHelperForCustomScene tempHelper = new VrMeetingWebServiceHelperForCustomScene();
                        tempHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(
                            tempInputData, OnRetrieveOrgMeetingTypeComplete, OnRetrieveOrgMeetingTypeFailed
                            );
                        // Ends the coroutine so the normal last-joined flow does not also run
                        // while the deep link is handled.
                        yield break;
                    }
                }

                //Normal case, join container
                //Check last joined, check org and container
                QueryLastJoinedRoom((LastJoinedSpaceData inLastJoinedRoomData) =>
                {
                    // User has last joined room or not
                    if (null != inLastJoinedRoomData)
                    {
                        Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] User has last joined room data, check if over 24 hours, last joined space time : " + inLastJoinedRoomData.joinedTimeStamp);
                        // The record counts as stale when more than 24 * 3600 = 86,400 has passed
                        // since it was written. One written 90,000 ago leads to the selection
                        // flow; one written 3,600 ago goes on to the resume check.
                        if (TimeUtility.GetCurTimeStamp() - inLastJoinedRoomData.joinedTimeStamp > 24 * 3600)
                        {
                            Debug.LogError("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Last joined space over 24 hours, go to last joined container");
                            //Regarded as no last joined room, join to the last joined container
                            ShowSelectOrgUiOrAutoJoinContainer();
                        }
                        else
                        {
                            Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] User has last joined room data, need to assign user's org data first");
                            // The manager's cache may not know the recorded room yet. In that case
                            // its type is fetched first, and the session check runs in that call's
                            // completion callback.
                            OrgMeetingAndTypeModel tempLastJoinedOrgMeeting = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(
                                inLastJoinedRoomData.roomToken
                                );

                            if (null == tempLastJoinedOrgMeeting)
                            {
                                Debug.LogError("[ViverseForBusinessDevice][WaitVfbUserInfoReady] tempLastJoinedOrgMeeting is null, room token : " + inLastJoinedRoomData.roomToken);
                                //Try to retrieve org data
                                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveOrgMeetingTypeByRoomToken(inLastJoinedRoomData.roomToken, ()=>
                                {
                                    Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] User has last joined room data, check if session is ongoing");
                                    QueryCurrentSession(inLastJoinedRoomData);
                                });
                            }
                            else
                            { 
                                Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] Has tempLastJoinedOrgMeeting data");
                                // The profile's org is switched to the user's org that owns the
                                // recorded room. If none of the user's orgs matches, the profile
                                // stays as it was.
                                foreach (VfbOrgInfoBasic tempOrg in VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org)
                                {
                                    if (tempOrg.org_id == tempLastJoinedOrgMeeting.orgId)
                                    {
                                        VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = tempOrg.org_id;
                                        VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = tempOrg.name;
                                        break;
                                    }
                                }
                                Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] User has last joined room data, check if session is ongoing");
                                QueryCurrentSession(inLastJoinedRoomData);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("[ViverseForBusinessDevice][WaitVfbUserInfoReady] User has no last joined room data, check last joined container");
                        //User has no last joined data, go to normal org container list specified by user or auto join the only one
                        ShowSelectOrgUiOrAutoJoinContainer();
                    }
                });
            }
        }

        //Decide to show multiple org ui or just join container of the only org
        private void ShowSelectOrgUiOrAutoJoinContainer()
        {
            // Order of choice: a pending refresh shows the selection UI and clears its flag. A
            // container already auto-joined this run also shows the UI, so it is not joined again.
            // Otherwise the server-stored choice is fetched.
            if (isRefreshingBuildings)
            {
                isRefreshingBuildings = false;
                Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUiOrAutoJoinContainer] RefreshingBuildings");
                ShowNewSelectContainerUi();
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer)
            {
                Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUiOrAutoJoinContainer] UserAutoJoinedSelectedContainer is true");
                //Avoid this function be called multiple times
                ShowNewSelectContainerUi();
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUiOrAutoJoinContainer] UserAutoJoinedSelectedContainer is false");
                RetrieveUserSelectedOrgIdAndContainer();
            }
        }

        //Connect to svr backend
        private void QueryLastJoinedRoom(Action<LastJoinedSpaceData> inCb)
        {
            Debug.Log("[ViverseForBusinessDevice][QueryLastJoinedRoom][Enter]");

            // The callback gets the parsed record, or null when the request fails, the parse gives
            // null, or the record lacks a token or password. So callers only need a null check.
            VrMeetingWebServiceHelperForLastJoinedSpace tempWebServiceHelper = new VrMeetingWebServiceHelperForLastJoinedSpace();
            tempWebServiceHelper.RetrieveLastJoinedSpaceData((inStr) =>
            {
                Debug.Log("[ViverseForBusinessDevice][QueryLastJoinedRoom] RetrieveLastJoinedSpaceData complete");

                LastJoinedSpaceData tempLastJoinedSpaceData = JsonUtility.FromJson<LastJoinedSpaceData>(inStr);
                if (null != tempLastJoinedSpaceData)
                {
                    Debug.Log("[ViverseForBusinessDevice][QueryLastJoinedRoom] Last joined room token : " + tempLastJoinedSpaceData.roomToken);

                    // A record without both token and password cannot be rejoined, so it is
                    // treated as no record at all.
                    if (string.IsNullOrEmpty(tempLastJoinedSpaceData.roomToken) || string.IsNullOrEmpty(tempLastJoinedSpaceData.password))
                    {
                        tempLastJoinedSpaceData = null;
                    }
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][QueryLastJoinedRoom] lastJoinedSpaceData is null");
                }

                if (null != inCb)
                {
                    inCb(tempLastJoinedSpaceData);
                }
            }, (inErr) =>
            {
                Debug.LogError("[ViverseForBusinessDevice][QueryLastJoinedRoom] RetrieveLastJoinedSpaceData failed : " + inErr);
                if (null != inCb)
                {
                    inCb(null);
                }
            });
            Debug.Log("[ViverseForBusinessDevice][QueryLastJoinedRoom][Leave]");
        }

        /// <summary>
        /// Looks for sessions of the recorded room within 5 minutes either side of now, limited to
        /// sessions the user is invited to. It then fills the resume target and shows the resume
        /// dialog either way; only a failed request skips the dialog.
        /// </summary>
        private void QueryCurrentSession(LastJoinedSpaceData inLastJoinedSpaceData)
        {
            Debug.Log("[ViverseForBusinessDevice][QueryCurrentSession][Enter]");

            RetrieveDynamicSessionTimePreiodInputModel tempInputData = new RetrieveDynamicSessionTimePreiodInputModel();
            tempInputData.token = inLastJoinedSpaceData.roomToken;
            tempInputData.startTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.Now.AddMinutes(-5));
            tempInputData.endTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.Now.AddMinutes(5));
            tempInputData.isFilterUserInvited = true;
            VrMeetingWebServiceHelperForVfbDynamicSession tempWebServiceHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            tempWebServiceHelper.RetrieveDynamicSessionTimePeriodRequest(tempInputData, (inStr) =>
            {
                Debug.Log("[ViverseForBusinessDevice][QueryCurrentSession] RetrieveDynamicSessionTimePeriodRequest complete");
                DynamicSessionDataArray tempDynamicSessionDataArrayData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);

                if (null != tempDynamicSessionDataArrayData && null != tempDynamicSessionDataArrayData.sessions && tempDynamicSessionDataArrayData.sessions.Length > 0)
                {
                    // An ongoing session takes priority: the first session's dynamic room token
                    // and part code become the resume target, and its spaceName is shown as the
                    // last position.
                    Debug.Log("[ViverseForBusinessDevice][QueryCurrentSession] Found ongoing session of the meeting room");
                    //Ongoing session, pass it to portal
                    resumeTargetRoomToken = tempDynamicSessionDataArrayData.sessions[0].dynamicRoomToken;
                    resumeTargetRoomPass = tempDynamicSessionDataArrayData.sessions[0].dynamicRoomPartCode;

                    DateTime tempDateTime = TimeUtility.GetDateTimeFromTimeStamp(inLastJoinedSpaceData.joinedTimeStamp);
                    tempDateTime = tempDateTime.ToLocalTime();
                    // The join time is shown in local time as year/month/day with a 12-hour clock
                    // and an AM/PM designator.
                    string tempLastJoinTime = tempDateTime.ToString("yyyy/M/d h:mm:ss tt");
                    string tempLastJoinPos = tempDynamicSessionDataArrayData.sessions[0].spaceName;
                    ShowResumeActivityDialogue(tempLastJoinTime, tempLastJoinPos);
                }
                else
                {
                    Debug.Log("[ViverseForBusinessDevice][QueryCurrentSession] no ongoing session");
                    //No ongoing session, join normally
                    resumeTargetRoomToken = inLastJoinedSpaceData.roomToken;
                    resumeTargetRoomPass = inLastJoinedSpaceData.password;

                    DateTime tempDateTime = TimeUtility.GetDateTimeFromTimeStamp(inLastJoinedSpaceData.joinedTimeStamp);
                    tempDateTime = tempDateTime.ToLocalTime();
                    string tempLastJoinTime = tempDateTime.ToString("yyyy/M/d h:mm:ss tt");
                    OrgMeetingAndTypeModel tempOrgMeeting = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(
                        inLastJoinedSpaceData.roomToken
                        );
                    string tempLastJoinPos = (null == tempOrgMeeting) ? "" : tempOrgMeeting.name;
                    ShowResumeActivityDialogue(tempLastJoinTime, tempLastJoinPos);
                }
            }, (inErr) =>
            {
                // A failed session lookup skips the dialog and falls back to the normal selection
                // flow.
                Debug.LogError("[ViverseForBusinessDevice][QueryCurrentSession] RetrieveDynamicSessionTimePeriodRequest failed : " + inErr);
                //Normal join
                ShowSelectOrgUiOrAutoJoinContainer();
            });

            Debug.Log("[ViverseForBusinessDevice][QueryCurrentSession][Leave]");
        }

        /// <summary>
        /// Builds two "{0}: {1}" lines for the dialog. Each pairs a string key, flagged true, with
        /// a raw value, flagged false: the last activity time and the last position. Then opens a
        /// confirm/cancel dialog wired to the two resume handlers.
        /// </summary>
        private void ShowResumeActivityDialogue(string lastJoinTime = "", string lastJoinPos = "")
        {
            Debug.Log("[ViverseForBusinessDevice][ShowResumeActivityDialogue][Enter]");

            List<VRMeetingDialogManager.CommonMessageAdditionString> tempAdditionTexts = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
            tempAdditionTexts.Add(DialogUtils.GenerateCommonAdditionText(
                "{0}: {1}",
                new string[]{ "STRING_Business_Menu_Message_LastActivity", lastJoinTime },
                new bool[]{ true, false }
                ));
            tempAdditionTexts.Add(DialogUtils.GenerateCommonAdditionText(
                "{0}: {1}",
                new string[] { "STRING_Business_Menu_Message_LastPosition", lastJoinPos },
                new bool[] { true, false }
                ));

            // The confirm button runs OnResumeLastJoinedRoom and the cancel button runs
            // OnNotResume. Both handlers clear the stored resume target.
            VRMeetingDialogManager.instance.OpenDialog(
                "ResumeToJoinLastRoomDialog",
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirmCancel,
                "STRING_Business_Menu_Title_ResumeAct",
                "STRING_Business_Menu_Desc_ResumeAct",
                "STRING_Business_Menu_LastPos_Btn",
                "STRING_MessageMenu_Btn_No",
                OnResumeLastJoinedRoom, OnNotResume,
                true, false, null, VRMeetingDialogManager.DialogIconType.None, null, tempAdditionTexts.ToArray()
            );

            Debug.Log("[ViverseForBusinessDevice][ShowResumeActivityDialogue][Leave]");
        }

        /// <summary>
        /// Transits with only the stored token and password set, opening the portal at (-1000,
        /// -1000, -1000) so it is out of view. The target is cleared after the event is raised.
        /// </summary>
        private void OnResumeLastJoinedRoom()
        {
            Debug.Log("[ViverseForBusinessDevice][OnResumeLastJoinedRoom][Enter]");
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(new ViverseSuperAppPortalModel() {
                RoomToken = resumeTargetRoomToken,
                Password = resumeTargetRoomPass,
                OpenOnPosition = new Vector3(-1000.0f, -1000.0f, -1000.0f)
                }));

            resumeTargetRoomToken = "";
            resumeTargetRoomPass = "";
            Debug.Log("[ViverseForBusinessDevice][OnResumeLastJoinedRoom][Leave]");
        }

        /// <summary>
        /// Clearing UserAutoJoinedSelectedContainer makes the next call fetch the server-stored
        /// container unless a refresh is pending, instead of going straight to the selection UI.
        /// </summary>
        private void OnNotResume()
        {
            Debug.Log("[ViverseForBusinessDevice][OnNotResume][Enter]");

            //User want to use normal mode to search where to jion, clear this flag
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer = false;

            ShowSelectOrgUiOrAutoJoinContainer();

            resumeTargetRoomToken = "";
            resumeTargetRoomPass = "";

            Debug.Log("[ViverseForBusinessDevice][OnNotResume][Leave]");
        }

        /// <summary>
        /// Deep link path: the room's type decides which validation to run. The literal strings
        /// "container" and "persistent" use the container/persistent check; every other type uses
        /// the dynamic space check. Both report to the same callbacks.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeComplete][Enter]");

            OrgMeetingAndTypeModel tempMeetingData = null;
            try
            {
                tempMeetingData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeComplete] Exception : " + e.Message + ", raw string : " + inStr);
            }
            //Error handling
            if (null == tempMeetingData)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeComplete] tempMeetingData is null");
                ShowSelectOrgUiOrAutoJoinContainer();
                // The deep link cache is cleared on every exit from this flow, so a failed or used
                // link is not tried again on a later run.
                ExtendArgumentUtils.ClearRoomInfoCache();
                return;
            }
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeComplete] Org meeting room type : " + tempMeetingData.orgMeetingType);

            if (tempMeetingData.orgMeetingType == "container" || tempMeetingData.orgMeetingType == "persistent")
            {
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(
                tempMeetingData.roomToken, OnRetrieveUserValidationInOrgMeetingComplete, OnRetrieveUserValidationInOrgMeetingFailed
                );
            }
            else
            {
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(
                tempMeetingData.roomToken, OnRetrieveUserValidationInOrgMeetingComplete, OnRetrieveUserValidationInOrgMeetingFailed
                );
            }

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveOrgMeetingTypeComplete][Leave]");
        }

        /// <summary>
        /// A failed type lookup drops the deep link and falls back to the normal selection flow.
        /// The deep link cache is not cleared on this path.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeFailed(string inErr)
        {
            Debug.LogError("[ViverseOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeFailed] Err : " + inErr);
            ShowSelectOrgUiOrAutoJoinContainer();
        }

        /// <summary>
        /// A valid user transits to the deep-linked room, using the search key as token and the
        /// guest code as password. An invalid user falls back to selection. The cache is cleared
        /// either way.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingComplete(bool inValid)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserValidationInOrgMeetingComplete][Enter] inValid : " + inValid);
            if (inValid)
            {
                EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(new ViverseSuperAppPortalModel()
                {
                    RoomToken = ExtendArgumentUtils.LoginRoom.SearchKey,
                    Password = ExtendArgumentUtils.LoginRoom.GuestCode,
                }));
                ExtendArgumentUtils.ClearRoomInfoCache();
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveUserValidationInOrgMeetingComplete] This account is not valid");
                ShowSelectOrgUiOrAutoJoinContainer();
                ExtendArgumentUtils.ClearRoomInfoCache();
            }
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserValidationInOrgMeetingComplete][Leave]");
        }

        /// <summary>
        /// A failed validation request is handled like an invalid user: selection flow and cleared
        /// cache.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveUserValidationInOrgMeetingFailed] Err : " + inErr);
            ShowSelectOrgUiOrAutoJoinContainer();
            ExtendArgumentUtils.ClearRoomInfoCache();
        }

        /// <summary>
        /// Places the container selection UI near the login menu for a user with any org, or shows
        /// the guest dashboard for a user with none. ViverseBusinessOrgLoadedEvent is raised on
        /// every path, including missing user info.
        /// </summary>
        private void ShowNewSelectContainerUi()
        {
            Debug.Log("[ViverseForBusinessDevice][ShowNewSelectContainerUi][Enter]");

            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null)
            {
                Debug.LogError("[ViverseForBusinessDevice][ShowNewSelectContainerUi] no vfb user info");
                EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count > 0)
            {
                Debug.Log("[ViverseForBusinessDevice][ShowNewSelectContainerUi] User has orgs, show select container UI");

                Vector3 tempLoginMenuPos = VRMeetingUserLoginManager.instance.GetLoginMenuTransform().position;
                Vector3 tempHeadCameraPos = VRSystem.instance.CameraRigRoot.transform.position;
                // Keeps the menu's x and y and puts z halfway between the menu and the camera rig.
                // A menu at z 2.0 and a rig at z 0.0 give z 1.0.
                Vector3 tempTargetPos = new Vector3(tempLoginMenuPos.x, tempLoginMenuPos.y, (tempLoginMenuPos.z + tempHeadCameraPos.z) / 2.0f);

                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateNewContainerSelectionUi(
                VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo, tempTargetPos,
                VRMeetingUserLoginManager.instance.GetLoginMenuTransform().rotation.eulerAngles
                );
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][ShowNewSelectContainerUi] User has no orgs, show guest board");
                ShowGuestDashboard();
            }
            // Raised in both branches after the UI or dashboard is created, so listeners learn
            // that org loading has finished whatever the outcome.
            EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
            Debug.Log("[ViverseForBusinessDevice][ShowNewSelectContainerUi][Leave]");
        }

        //To check if user has org in vfb user info, if there's only one org, directly join the container of the org
        private void ShowSelectOrgUi()
        {
            Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUi][Enter]");

            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null)
            {
                Debug.LogError("[ViverseForBusinessDevice][ShowSelectOrgUi] no vfb user info");
                EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
                return;
            }

            Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUi] org.Count : " + VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count);
            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count > 1)
            {
                //Multiple org, show all containers of orgs
                Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUi] User has multiple orgs");
                Vector3 tempCameraFront = new Vector3(0, CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0);
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateOrgSelectionUi(
                VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo, VRMeetingUserLoginManager.instance.GetLoginMenuTransform().position, VRMeetingUserLoginManager.instance.GetLoginMenuTransform().rotation.eulerAngles
                );
            }
            else if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count == 1)
            {
                Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUi] User has only one org");
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[0].org_id;
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[0].name;
                //Only one org, show containers of the org
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateContainerSelectionUi(
                VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo, VRMeetingUserLoginManager.instance.GetLoginMenuTransform().position,
                VRMeetingUserLoginManager.instance.GetLoginMenuTransform().rotation.eulerAngles, false
                );
            }
            else
            {
                Debug.LogError("[ViverseForBusinessDevice][ShowSelectOrgUi] No handled org number");
                ShowGuestDashboard();
            }
            EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
            Debug.Log("[ViverseForBusinessDevice][ShowSelectOrgUi][Leave]");
        }

        //Connect to svr backend
        private void RetrieveUserSelectedOrgIdAndContainer()
        {
            // Asks the server for the org and container the user chose earlier; both callbacks
            // continue the routing.
            Debug.Log("[ViverseForBusinessDevice][RetrieveUserSelectedOrgIdAndContainer][Enter]");

            VrMeetingWebServiceHelperForVfbUserSelectedOrg tempWebServiceHelper = new VrMeetingWebServiceHelperForVfbUserSelectedOrg();
            tempWebServiceHelper.RetrieveUserSelectedOrgIdAndContainerRequest(
                OnRetrieveUserSelectedOrgIdAndContainerComplete, OnRetrieveUserSelectedOrgIdAndContainerFailed
                );
            Debug.Log("[ViverseForBusinessDevice][RetrieveUserSelectedOrgIdAndContainer][Leave]");
        }

        /// <summary>
        /// Parses the stored choice. Without a complete and valid choice it shows the selection UI.
        /// Otherwise it sets the profile org to the chosen one and loads all meetings of that org
        /// before checking the container.
        /// </summary>
        private void OnRetrieveUserSelectedOrgIdAndContainerComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete][Enter]");

            try
            {
                userSelectedOrgAndContainerData = JsonUtility.FromJson<UserSelectedOrgAndContainerData>(inStr);
            }
            catch(System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete] Exception : " + e.Message);
            }

            // An unknown org, an empty org or container, or an org no longer in the user's list
            // all lead to the selection UI instead of auto-joining.
            if (null == userSelectedOrgAndContainerData || string.IsNullOrEmpty(userSelectedOrgAndContainerData.orgId)
                || string.IsNullOrEmpty(userSelectedOrgAndContainerData.containerToken) || !IsSelectOrgValid(userSelectedOrgAndContainerData.orgId))
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete] No user selected data or selected org invalid, show select org UI");
                ShowNewSelectContainerUi();
                return;
            }

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete] User selected org id : " + userSelectedOrgAndContainerData.orgId);

            bool tempFound = false;
            //Set org data, and retrieve all org space data
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
            {
                if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id == userSelectedOrgAndContainerData.orgId)
                {
                    tempFound = true;
                    VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id;
                    VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].name;
                    break;
                }
            }
            if (!tempFound)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete] No match org found in MyVfbUserInfo, it should not happen! org id : " + userSelectedOrgAndContainerData.orgId);
            }
            // Uses the profile org just set. If no org matched, the profile keeps its earlier org
            // and the meetings of that org are loaded.
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfOrg(
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId, OnRetrieveAllMeetingsOfOrgComplete, OnRetrieveAllMeetingsOfOrgFailed
                );

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerComplete][Leave]");
        }

        private void OnRetrieveUserSelectedOrgIdAndContainerFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveUserSelectedOrgIdAndContainerFailed] inErr : " + inErr);
            ShowNewSelectContainerUi();
        }

        /// <summary>
        /// Auto-joins the stored container only if the user still belongs to that building and it
        /// is not at its user limit. Otherwise it shows the selection UI. An error in the building
        /// query also leads to the UI.
        /// </summary>
        private void OnRetrieveAllMeetingsOfOrgComplete()
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete][Enter] user selected container : " + userSelectedOrgAndContainerData.containerToken);

            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                (VfbUserBuildingInfos inVfbUserBuildingInfos) =>
                {
                    bool tempIsInBuilding = false;
                    if (inVfbUserBuildingInfos != null)
                    {
                        // The stored container token is compared with each building_id, so a
                        // building's id and a container's room token are expected to share one
                        // value.
                        for (int i = 0; i < inVfbUserBuildingInfos.buildings.Count; i++)
                        {
                            if (inVfbUserBuildingInfos.buildings[i].building_id == userSelectedOrgAndContainerData.containerToken)
                            {
                                tempIsInBuilding = true;
                                break;
                            }
                        }
                    }

                    if (tempIsInBuilding)
                    {
                        Debug.Log("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] User selected container is valid, auto join the room");
                        OrgMeetingAndTypeModel tempContainerData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings[userSelectedOrgAndContainerData.containerToken];
                        if (tempContainerData != null)
                        {
                            // A full building shows an error notification and the selection UI. If
                            // the fullness query itself fails, the user is sent in anyway.
                            ManagerComponent<VRMeetingVFBOMCManager>.Instance.IsBuildingCCUFull(tempContainerData.roomToken, (bool isBuildingCcuFull) =>
                            {
                                Debug.Log(
                                    "[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] Query building CCU is full complete, isBuildingCcuFull : " +
                                    isBuildingCcuFull);
                                if (isBuildingCcuFull)
                                {
                                    EventBus.TriggerEvent<CreateOmniCommonNotificationEvent>(new CreateOmniCommonNotificationEvent(
                                        OmniCommonNotificationView.NotificationIcon.Error,
                                        LanguageManager.Instance.GetTextValue("STRING_Building_Full_CCU_Nofitication")));
                                    ShowNewSelectContainerUi();
                                }
                                else
                                {
                                    CreateContainerDoorEntryAndEnter(tempContainerData);
                                }
                            }, (ErrorResponse inErr) =>
                            {
                                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] Query building CCU is full failed, err : " + inErr.Msg);
                                CreateContainerDoorEntryAndEnter(tempContainerData);
                            });

                        }
                        else
                        {
                            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] tempContainerData is null");
                            ShowNewSelectContainerUi();
                        }
                    }
                    else
                    {
                        Debug.LogError("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] User selected container is invalid, show select org UI");
                        ShowNewSelectContainerUi();
                    }
                }, (errorRes) =>
                {
                    Debug.LogError("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete] Err : " + errorRes.Msg);
                    ShowNewSelectContainerUi();
                });
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgComplete][Leave]");
        }

        private void OnRetrieveAllMeetingsOfOrgFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveAllMeetingsOfOrgFailed] Err : " + inErr);
            ShowNewSelectContainerUi();
        }

        /// <summary>
        /// Raises the org-loaded event, creates a door entry for the container at world root with
        /// unit scale, and has it click itself once clickable. The auto-join flag is set so later
        /// routing shows the selection UI instead of joining again.
        /// </summary>
        private void CreateContainerDoorEntryAndEnter(OrgMeetingAndTypeModel inContainerData)
        {
            EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
            GameObject containerEntryRef = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseVfbContainerEntryBtnDoorTemplate);
            VfbContainerDoorEntryBtnController controller = containerEntryRef.GetComponent<VfbContainerDoorEntryBtnController>();
            controller.transform.SetParent(null);
            controller.transform.localScale = Vector3.one;
            controller.SetData(inContainerData);
            controller.WaitCanClickThenOnDoorBtnClick();
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer = true;
        }

        /// <summary>
        /// Online again: restarts the routing coroutine, stopping any run still waiting, so the
        /// office flow resumes with fresh state.
        /// </summary>
        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            //make sure to have a backup to wait vfb user info
            if (null != waitVfbUserInfoReadyCoroutine)
            {
                StopCoroutine(waitVfbUserInfoReadyCoroutine);
                waitVfbUserInfoReadyCoroutine = null;
            }
            waitVfbUserInfoReadyCoroutine = StartCoroutine(WaitVfbUserInfoReady());
            Debug.Log("[ViverseForBusinessDevice][OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// A failed transit leaves the user in place. If that is still their own office, the
        /// org/container choice is offered again and their last-joined record is removed so the
        /// next start does not try the same room.
        /// </summary>
        private void OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent(ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent][Enter]");

            //Check if it's still in personal office
            if (IsInSelfPersonalOffice())
            {
                ShowSelectOrgUiOrAutoJoinContainer();

                Debug.Log("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent] Try to remove last joined space info");

                RemoveLastJoinedSpaceRequestInputData tempRemoveLastJoinedSpaceRequestInputData = new RemoveLastJoinedSpaceRequestInputData();
                tempRemoveLastJoinedSpaceRequestInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                VrMeetingWebServiceHelperForLastJoinedSpace tempWebServiceHelper = new VrMeetingWebServiceHelperForLastJoinedSpace();
                tempWebServiceHelper.RemoveSelfLastJoinedSpaceData(
                    tempRemoveLastJoinedSpaceRequestInputData, (inStr) =>
                    {
                        Debug.Log("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent] remove last joined space record complete");
                    }, (inErr) =>
                    {
                        Debug.LogError("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent] remove last joined space record failed, err : " + inErr);
                    });
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent] Not in self personal office");
            }
            Debug.Log("[ViverseForBusinessDevice][OnViverseUseSuperAppPortalTransitToOtherRoomFailedEvent][Leave]");
        }

        /// <summary>
        /// Linear scan of the user's org list. Returns true on the first equal org_id and false for
        /// an empty list.
        /// </summary>
        private bool IsSelectOrgValid(string inSelectedOrgId)
        {
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
            {
                if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id == inSelectedOrgId)
                {
                    Debug.Log("[ViverseForBusinessDevice][IsSelectOrgValid] inSelectedOrgId : " + inSelectedOrgId + " valid");
                    return true;
                }
            }
            Debug.Log("[ViverseForBusinessDevice][IsSelectOrgValid] inSelectedOrgId : " + inSelectedOrgId + " invalid");
            return false;
        }

        /// <summary>
        /// China builds show the public space dashboard through an event. Others clear existing
        /// dashboards, stop the loading progress, and create the guest dashboard 1.0 in front of
        /// the player, facing along the head's yaw.
        /// </summary>
        private void ShowGuestDashboard()
        {
            Debug.Log("[ViverseForBusinessDevice][ShowGuestDashboard]");
            if (Version.IsChinaSku)
            {
                Debug.Log("[ViverseForBusinessDevice][ShowGuestDashboard] Show public space dashboard");
                EventBus.TriggerEvent(new CreatePublicSpaceDashboardEvent());
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][ShowGuestDashboard] Show non public space dashboard");
                EventBus.TriggerEvent(new DestroyDashboardEvent());
                EventBus.TriggerEvent(new StopLoadingProgressEvent());

                GameObject tempVfbGuestDashboardGO = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.vfbDashboardTemplate);
                if (null != tempVfbGuestDashboardGO)
                {
                    Vector3 tempPos = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1.0f);
                    // Only the head's yaw is used, minus 5 degrees, so the dashboard stays upright
                    // whatever the head's pitch or roll.
                    Vector3 tempRot = new Vector3(0, CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y - 5.0f, 0);
                    tempVfbGuestDashboardGO.transform.position = tempPos;
                    tempVfbGuestDashboardGO.transform.rotation = Quaternion.Euler(tempRot);

                    VRMeeting.Altatro.Dashboard.AltatroDashboardController tempDashboardController = tempVfbGuestDashboardGO.GetComponent<VRMeeting.Altatro.Dashboard.AltatroDashboardController>();
                    if (null != tempDashboardController)
                    {
                        tempDashboardController.SetDashboard();
                        EventBus.TriggerEvent(new VfbDashboardUiVisibleEvent(tempVfbGuestDashboardGO, true));
                    }
                }
            }
        }

        //show public space list Ui
        private void ShowPublicSpaceListUi(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inOpenFromUi, Vector3 inPos, Vector3 inRot)
        {
            Debug.Log("[ViverseForBusinessDevice][ShowPublicSpaceListUi][Enter]");
            // Creates the list panel at the given pose and records which UI opened it. The
            // reference is kept so the close event and OnDestroy can remove it.
            GameObject tempGO = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.vfbPublicSpaceListUiTemplate);
            if (null != tempGO)
            {
                PublicSpaceUiController tempController = tempGO.GetComponent<PublicSpaceUiController>();
                if (null != tempController)
                {
                    tempController.SetOpenFromUi(inOpenFromUi);
                }

                vfbPublicSpaceListUiGoRef = tempGO;
                tempGO.transform.position = inPos;
                tempGO.transform.eulerAngles = inRot;
                EventBus.TriggerEvent(new VfbPublicSpaceListUiVisibleEvent(tempGO, true));
            }
            Debug.Log("[ViverseForBusinessDevice][ShowPublicSpaceListUi][Leave]");
        }

        /// <summary>
        /// Opens the detail panel 1.0 in front of the player, turned to the head's yaw minus 5
        /// degrees. When the prefab lacks its controller, the instance is destroyed and no visible
        /// event is raised.
        /// </summary>
        private void ShowSinglePublicSpaceDetailInfoUi(PublicMeetingRoomData inData,PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi,bool isFromPublicSpaceListUi)
        {
            Debug.Log("[ViverseForBusinessDevice][ShowSinglePublicSpaceDetailInfoUi][Enter]");
            GameObject tempGO = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.vfbPublicSpaceDetailInfoUiTemplate);
            if (null != tempGO)
            {
                vfbSinglePublicSpaceDetailInfoUiGoRef = tempGO;
                tempGO.transform.position = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1.0f);
                tempGO.transform.rotation = Quaternion.Euler(0, CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y - 5.0f, 0);

                SinglePublicSpaceDetailInfoController tempController = tempGO.GetComponent<SinglePublicSpaceDetailInfoController>();
                if (null != tempController)
                {
                    tempController.SetData(inData, inFromUi, isFromPublicSpaceListUi);
                    EventBus.TriggerEvent(new VfbPublicSpaceSingleDetailUiVisibleEvent(vfbSinglePublicSpaceDetailInfoUiGoRef, true));
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][ShowSinglePublicSpaceDetailInfoUi] Unable to get SinglePublicSpaceDetailInfoController, please check the prefab");
                    Destroy(tempGO);
                }
            }
            Debug.Log("[ViverseForBusinessDevice][ShowSinglePublicSpaceDetailInfoUi][Leave]");
        }

        /// <summary>
        /// Creates the share panel at the given position and rotation, then hands it the room data,
        /// the opening UI and the org. When the controller is missing, the instance is destroyed
        /// and no visible event is raised.
        /// </summary>
        public void ShowSharePublicSpaceUi(string orgId, string spaceId, Vector3 inPos, Vector3 inRot, PublicMeetingRoomData data, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi)
        {
            Debug.Log("[ViverseForBusinessDevice][ShowSharePublicSpaceUi][Enter]");
            GameObject tempGO = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.vfbSharePublicSpaceUiTemplate);
            if (null != tempGO)
            {
                vfbSharePublicSpaceUiGoRef = tempGO;
                VfbPublicSpaceSharePanelController tempController = tempGO.GetComponent<VfbPublicSpaceSharePanelController>();
                if (null != tempController)
                {
                    tempController.SetData(data, inFromUi);
                    tempController.SetOrg(orgId);
                    tempController.transform.position = inPos;
                    tempController.transform.rotation = Quaternion.Euler(inRot);
                    EventBus.TriggerEvent(new VfbSharePublicSpaceUiVisibleEvent(tempGO, true));
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][ShowSinglePublicSpaceDetailInfoUi] Unable to get VfbPublicSpaceSharePanelController, please check the prefab");
                    Destroy(tempGO);
                }
            }
            Debug.Log("[ViverseForBusinessDevice][ShowSharePublicSpaceUi][Leave]");
        }

        /// <summary>
        /// Refreshes the session cache of the current dynamic space.
        /// OnVfbQueryIsGuestAndBackToContainerEvent later reads that cache to find the current
        /// session.
        /// </summary>
        private void OnVfbHandleGuestToContainerEvent(VfbHandleGuestToContainerEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][VfbHandleGuestToContainerEvent][Enter] User is guest, get current user joined dynamic session, check if allowGuestToContainer");
            GetOneDayDynamicSessionsOfCurDynamicSpace();
            Debug.Log("[ViverseForBusinessDevice][VfbHandleGuestToContainerEvent][Leave]");
        }

        /// <summary>
        /// Does nothing outside a dynamic space, and then inCb is never called. Otherwise it
        /// requests sessions from 5 minutes ago to one day ahead, in UTC, updates the cache, and
        /// calls inCb after either success or failure.
        /// </summary>
        public void GetOneDayDynamicSessionsOfCurDynamicSpace(CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[ViverseForBusinessDevice][GetOneDayDynamicSessionsOfCurDynamicSpace][Enter]");

            if (!ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[ViverseForBusinessDevice][GetOneDayDynamicSessionsOfCurDynamicSpace][Leave] Not dynamic space");
                return;
            }

            RetrieveDynamicSessionTimePreiodInputModel tempInputData = new RetrieveDynamicSessionTimePreiodInputModel();
            tempInputData.startTimestamp = TimeUtility.DateTimeToTimestamp(System.DateTime.UtcNow.AddMinutes(-5.0f));
            tempInputData.endTimestamp = TimeUtility.DateTimeToTimestamp(System.DateTime.UtcNow.AddDays(1));
            tempInputData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VrMeetingWebServiceHelperForVfbDynamicSession tempWebServiceHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            tempWebServiceHelper.RetrieveDynamicSessionTimePeriodRequest(
                tempInputData, (inStr) =>
                {
                    OnRetrieveDynamicSessionTimePeriodComplete(inStr);
                    if (null != inCb)
                    {
                        inCb();
                    }
                }, (inErr) =>
                {
                    OnRetrieveDynamicSessionTimePeriodRequestFailed(inErr);
                    if (null != inCb)
                    {
                        inCb();
                    }
                });
            Debug.Log("[ViverseForBusinessDevice][GetOneDayDynamicSessionsOfCurDynamicSpace][Leave]");
        }

        /// <summary>
        /// Syncs the cache with the reply: ids missing from the reply are removed first, then every
        /// returned session is stored, replacing any entry with the same id. A throwing parse or a
        /// null result leaves the cache untouched.
        /// </summary>
        private void OnRetrieveDynamicSessionTimePeriodComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete][Enter]");

            DynamicSessionDataArray tempSessionsData = null;
            try
            {
                tempSessionsData = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
            }
            catch(System.Exception e)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete] Exception : " + e.Message + ", raw return data : " + inStr);
                return;
            }

            if (null == tempSessionsData)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete] tempSessionsData is null, raw data : " + inStr);
                return;
            }

            //Remove none exist cached session data
            List<long> tempRemoveCandidate = new List<long>();
            // The flag stays true only when no returned session has this cached id. Ids are
            // collected first and removed afterwards, because a dictionary cannot be changed while
            // it is being enumerated.
            foreach (KeyValuePair<long,DynamicSessionData> tempPair in cachedDynamicSessions)
            {
                bool tempSessionStillExist = true;
                for (int i = 0; i < tempSessionsData.sessions.Length; i++)
                {
                    if (tempSessionsData.sessions[i].id == tempPair.Key)
                    {
                        tempSessionStillExist = false;
                        break;
                    }
                }

                if (tempSessionStillExist)
                {
                    tempRemoveCandidate.Add(tempPair.Key);
                }
            }

            for (int i = 0; i < tempRemoveCandidate.Count; i++)
            {
                Debug.Log("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete] Session id : " +
                    tempRemoveCandidate[i] + " not existed, remove it from cache");
                cachedDynamicSessions.Remove(tempRemoveCandidate[i]);
            }

            //Cache session and able to check
            for (int i = 0; i < tempSessionsData.sessions.Length; i++)
            {
                // Any existing entry is removed before Add, so a repeated id replaces the old data
                // instead of throwing.
                if (cachedDynamicSessions.ContainsKey(tempSessionsData.sessions[i].id))
                {
                    cachedDynamicSessions.Remove(tempSessionsData.sessions[i].id);
                }
                cachedDynamicSessions.Add(tempSessionsData.sessions[i].id, tempSessionsData.sessions[i]);

                Debug.Log("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete] cache session : " + tempSessionsData.sessions[i].id);
            }

            Debug.Log("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodComplete][Leave]");
        }

        private void OnRetrieveDynamicSessionTimePeriodRequestFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveDynamicSessionTimePeriodRequestFailed] inErr : " + inErr);
        }


        /// <summary>
        /// Answers whether the user is a guest allowed back to the container. The current session
        /// is the first cached session for this room whose start and end times include now; with no
        /// such session the answer is false.
        /// </summary>
        private void OnVfbQueryIsGuestAndBackToContainerEvent(VfbQueryIsGuestAndBackToContainerEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent][Enter]");
            bool tempIsGuestAndAllowBackToContainer = false;

            DynamicSessionData tempCurSessionData = null;

            //Get current dynamic space session
            long tempCurTimestamp = TimeUtility.GetCurTimeStamp();
            if (null != cachedDynamicSessions)
            {
                foreach (KeyValuePair<long, DynamicSessionData> tempSessionData in cachedDynamicSessions)
                {
                    // Both bounds are inclusive. A session from 100 to 200 matches at exactly 100
                    // and at exactly 200.
                    if (tempSessionData.Value.dynamicRoomToken == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token
                        && tempCurTimestamp >= tempSessionData.Value.sessionStartTime && tempCurTimestamp <= tempSessionData.Value.sessionEndTime)
                    {
                        tempCurSessionData = tempSessionData.Value;
                        Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] Cur session : " + tempCurSessionData.id
                            + ", start time : " + tempCurSessionData.sessionStartTime + ", end time : " + tempSessionData.Value.sessionEndTime + ", cur time : " + tempCurTimestamp);
                        break;
                    }
                }
            }

            if (null != tempCurSessionData)
            {
                tempIsGuestAndAllowBackToContainer = tempCurSessionData.allowGuestToContainer;
                Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] current session allowGuestToContainer : " + tempCurSessionData.allowGuestToContainer);
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] No current session");
            }

            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] self is or not guest : " + VRMeetingDataManager.instance.UsersData.Me.IsGuest);

            // Non-guests always get false, whatever the session allows, so only guests are offered
            // the way back.
            if (!VRMeetingDataManager.instance.UsersData.Me.IsGuest)
            {
                tempIsGuestAndAllowBackToContainer = false;
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] tempIsGuestAndAllowBackToContainer : " + tempIsGuestAndAllowBackToContainer);
            EventBus.TriggerEvent(new VfbReturnIsGuestAndBackToContainerEvent(tempIsGuestAndAllowBackToContainer));
        }

        /// <summary>
        /// True as soon as any helper tag starts with the deep link prefix; an empty map gives
        /// false.
        /// </summary>
        private bool IsDeepLinkOpenPortalBtnExisted()
        {
            foreach (KeyValuePair<string, ViverseDeeplinkPosterUiHelper> tempPair in tagVsUiHelperMap)
            {
                Debug.Log("[ViverseForBusinessDevice][IsDeepLinkOpenPortalBtnExisted] btn tag : " + tempPair.Key);
                if (tempPair.Key.StartsWith(deepLinkTagPrefix))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches deep link data only when a deep link button exists. In every case inCb runs
        /// exactly once, after the data is handled or the error logged, so the list handler it
        /// wraps always runs.
        /// </summary>
        void RetrieveDataThenSetupDeeplinkBtns(CallbackDefs.VoidDelegate inCb)
        {
            if (IsDeepLinkOpenPortalBtnExisted())
            {
                Debug.Log("[ViverseForBusinessDevice][RetrieveDataThenSetupDeeplinkBtns] Found btn has tag start with " + deepLinkTagPrefix + ", try to get deep link data from server");
                RetrieveDeepLinkInputData tempInputData = new RetrieveDeepLinkInputData();
                tempInputData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                VrMeetingWebServiceHelperForVfbOrgDeepLink tempWebHelper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
                tempWebHelper.RetrieveDeepLinkRequest(tempInputData,
                    (inStr) => {
                        OnRetrieveDeepLinkRequestComplete(inStr);
                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (inErr)=> {
                        OnRetrieveDeepLinkRequestFailed(inErr);
                        if (null != inCb)
                        {
                            inCb();
                        }
                    });
            }
            else
            {
                Debug.Log("[ViverseForBusinessDevice][RetrieveDataThenSetupDeeplinkBtns] No btn has tag start with " + deepLinkTagPrefix);
                if (null != inCb)
                {
                    inCb();
                }
            }
        }

        /// <summary>
        /// Matches each returned deep link tag to a helper. It gives the button intent and uri
        /// data, enables it, sets its titles and optionally downloads its image, then records the
        /// tag as assigned. Tags with no helper are only logged.
        /// </summary>
        void OnRetrieveDeepLinkRequestComplete(string inStr)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent][Enter]");

            OrgMeetingDeepLinkDatas tempDeepLinkDatas = JsonUtility.FromJson<OrgMeetingDeepLinkDatas>(inStr);
            if (null == tempDeepLinkDatas || null == tempDeepLinkDatas.deepLinks)
            {
                Debug.LogError("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] tempDeepLinkDatas is null");
                return;
            }                
            
            for (int i = 0; i < tempDeepLinkDatas.deepLinks.Length; i++)
            {
                Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] Deep link tag : " + tempDeepLinkDatas.deepLinks[i].deepLinkTag);
                if (tagVsUiHelperMap.ContainsKey(tempDeepLinkDatas.deepLinks[i].deepLinkTag))
                {
                    Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] Found btn tag : " 
                        + tempDeepLinkDatas.deepLinks[i].deepLinkTag + ", try to assign data, IntentPackage : " 
                        + tempDeepLinkDatas.deepLinks[i].intentPackage + ", uri : " + tempDeepLinkDatas.deepLinks[i].uri);

                    ViverseSuperAppPortalModel tempModel = new ViverseSuperAppPortalModel();
                    tempModel.IntentPackage = tempDeepLinkDatas.deepLinks[i].intentPackage;
                    tempModel.IntentActivity = tempDeepLinkDatas.deepLinks[i].intentActivity;
                    tempModel.IntentExtraKey = tempDeepLinkDatas.deepLinks[i].intentExtraKey;
                    tempModel.IntentExtraMsg = tempDeepLinkDatas.deepLinks[i].intentExtraMsg;
                    tempModel.Uri = tempDeepLinkDatas.deepLinks[i].uri;
                    tempModel.OpenByUi = tempDeepLinkDatas.deepLinks[i].deepLinkTag;
                    // Only the normal button gets the deep link model, and it is enabled at once.
                    // The pressed button keeps whatever data it had.
                    tagVsUiHelperMap[tempDeepLinkDatas.deepLinks[i].deepLinkTag].NormalBtn.SetupData(tempModel);
                    tagVsUiHelperMap[tempDeepLinkDatas.deepLinks[i].deepLinkTag].NormalBtn.SetEnable(true);
                    tagVsUiHelperMap[tempDeepLinkDatas.deepLinks[i].deepLinkTag].UpdateTitles(tempDeepLinkDatas.deepLinks[i].displayName);
                    if (!string.IsNullOrEmpty(tempDeepLinkDatas.deepLinks[i].imgS3Key))
                    {
                        //The flow would check asset id at first, so no need to add asset id here
                        tagVsUiHelperMap[tempDeepLinkDatas.deepLinks[i].deepLinkTag].GetUrlThenDownloadDeeplinkImg(tempDeepLinkDatas.deepLinks[i].imgS3Key);
                    }
                    // Recording the tag keeps this button out of
                    // DisableUiHelperBtnsWhichNotAssignedData, which runs after this in the list
                    // handlers.
                    uiHelperTagWhichBeAssignedData.Add(tempDeepLinkDatas.deepLinks[i].deepLinkTag);
                }
                else
                {
                    Debug.LogError("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent] Deep link tag : " + tempDeepLinkDatas.deepLinks[i].deepLinkTag + " not found in the scene");
                }                
            }

            Debug.Log("[ViverseForBusinessDevice][OnVfbQueryIsGuestAndBackToContainerEvent][Leave]");
        }

        void OnRetrieveDeepLinkRequestFailed(string inErr)
        {
            Debug.LogError("[ViverseForBusinessDevice][OnRetrieveDeepLinkRequestFailed] inErr : " + inErr);
        }

        /// <summary>
        /// Restarts routing with the refresh flag set, so once user info is ready the flow ends at
        /// the container selection UI.
        /// </summary>
        private void OnRefreshBuildingsEvent(RefreshBuildingsEvent evt)
        {
            Debug.Log("[ViverseForBusinessDevice][OnRefreshBuildingsEvent]");
            if (null != waitVfbUserInfoReadyCoroutine)
            {
                StopCoroutine(waitVfbUserInfoReadyCoroutine);
                waitVfbUserInfoReadyCoroutine = null;
            }

            isRefreshingBuildings = true;
            waitVfbUserInfoReadyCoroutine = StartCoroutine(WaitVfbUserInfoReady());
        }

        /// <summary>
        /// Lets other components bring up the same guest dashboard used when user info times out or
        /// the user has no org.
        /// </summary>
        private void OnVfbShowGuestDashboardEvent(VfbShowGuestDashboardEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowGuestDashboardEvent][Enter]");
            ShowGuestDashboard();
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowGuestDashboardEvent][Leave]");
        }

        /// <summary>
        /// Forwards the event's opening UI and pose to ShowPublicSpaceListUi.
        /// </summary>
        private void OnVfbShowPublicSpaceListUiEvent(VfbShowPublicSpaceListUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowPublicSpaceListUiEvent][Enter]");
            ShowPublicSpaceListUi(inEvent.openFromUi, inEvent.position, inEvent.rotation);
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowPublicSpaceListUiEvent][Leave]");
        }

        /// <summary>
        /// Only the panel recorded by the last show is closed. A second close finds null and does
        /// nothing.
        /// </summary>
        private void OnVfbClosePublicSpaceListUiEvent(VfbClosePublicSpaceListUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbClosePublicSpaceListUiEvent][Enter]");
            if (null != vfbPublicSpaceListUiGoRef)
            {
                EventBus.TriggerEvent(new VfbPublicSpaceListUiVisibleEvent(vfbPublicSpaceListUiGoRef, false));
                Destroy(vfbPublicSpaceListUiGoRef);
                vfbPublicSpaceListUiGoRef = null;
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbClosePublicSpaceListUiEvent][Leave]");
        }

        /// <summary>
        /// Forwards the event's room data, opening UI and list-origin flag to
        /// ShowSinglePublicSpaceDetailInfoUi.
        /// </summary>
        private void OnVfbShowSinglePublicSpaceDetailInifoUiEvent(VfbShowSinglePublicSpaceDetailInifoUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowSinglePublicSpaceDetailInifoUiEvent][Enter]");
            ShowSinglePublicSpaceDetailInfoUi(inEvent.data,inEvent.fromUi,inEvent.isFromPublicSpaceListUi);
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowSinglePublicSpaceDetailInifoUiEvent][Leave]");
        }

        /// <summary>
        /// Same pattern as the list panel: visible-false event, destroy, clear the reference.
        /// </summary>
        private void OnVfbCloseSinglePublicSpaceDetailInifoUiEvent(VfbCloseSinglePublicSpaceDetailInifoUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbCloseSinglePublicSpaceDetailInifoUiEvent][Enter]");
            if (null != vfbSinglePublicSpaceDetailInfoUiGoRef)
            {
                EventBus.TriggerEvent(new VfbPublicSpaceSingleDetailUiVisibleEvent(vfbSinglePublicSpaceDetailInfoUiGoRef, false));
                Destroy(vfbSinglePublicSpaceDetailInfoUiGoRef);
                vfbSinglePublicSpaceDetailInfoUiGoRef = null;
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbCloseSinglePublicSpaceDetailInifoUiEvent][Leave]");
        }

        /// <summary>
        /// Forwards every field of the event to ShowSharePublicSpaceUi.
        /// </summary>
        private void OnVfbShowSharePublicSpaceUiEvent(VfbShowSharePublicSpaceUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowSharePublicSpaceUiEvent][Enter]");
            ShowSharePublicSpaceUi(inEvent.orgId, inEvent.spaceId, inEvent.pos, inEvent.rot, inEvent.data, inEvent.fromUi);
            Debug.Log("[ViverseForBusinessDevice][OnVfbShowSharePublicSpaceUiEvent][Leave]");
        }

        /// <summary>
        /// Same pattern as the other close handlers, so repeated close events are harmless.
        /// </summary>
        private void OnVfbCloseSharePublicSpaceUiEvent(VfbCloseSharePublicSpaceUiEvent inEvent)
        {
            Debug.Log("[ViverseForBusinessDevice][OnVfbCloseSharePublicSpaceUiEvent][Enter]");
            if (null != vfbSharePublicSpaceUiGoRef)
            {
                EventBus.TriggerEvent(new VfbSharePublicSpaceUiVisibleEvent(vfbSharePublicSpaceUiGoRef, false));
                Destroy(vfbSharePublicSpaceUiGoRef);
                vfbSharePublicSpaceUiGoRef = null;
            }
            Debug.Log("[ViverseForBusinessDevice][OnVfbCloseSharePublicSpaceUiEvent][Leave]");
        }
    }
}
