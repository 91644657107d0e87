/*
 * Unity singleton component that ties the app to one business community SDK session for the
 * logged-in account. It creates and tears down that session, turns SDK notifications into EventBus
 * events, keeps a local chat list and the current user's profile, and wraps SDK calls for chats,
 * notes, users and presence. SDK delegate callbacks only enqueue CommunityNotificationData; Update
 * drains one item per frame, and the Process methods turn each item into events.
 * InitBusinessFriendGraphSession must run first, because TryGetBusinessFriendGraphSession returns
 * null while isInit is false. Paged fetches follow From + Size against Total, then fill avatar
 * head-icon URLs before reporting.
 */
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using static FriendGraph.Model.Configs;
using SEC.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.AddressBook;
using VRMeeting.BusinessCommunity;
using VRMeeting.Events;
using VRMeeting.Events.BusinessCommunity;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.FriendGraph.Business;
using VRMeeting.Events.Multiplayer;
using VRMeeting.InWorldClient;
using VRMeeting.Notification;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.Events;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRMeeting.Altatro.BusinessCommunity
{
    using FriendGraph.Business;
    using UserRelationship = FriendGraph.Model.UserRelationship;
    using Constants = FriendGraph.Constants;

    /// <summary>
    /// A MonoBehaviour singleton for VRMeeting application.
    /// </summary>
    public class VRMeetingVFBCommunityManager : MonoBehaviour, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, INotesChangedDelegate, IChatListUpdateDelegate
    {
        // static instance of VRMeetingVFBCommunityManager which allows it to be accessed by any other script
        private static VRMeetingVFBCommunityManager vrMeetingVFBCommunityManager;

        //status update frequncy
        private const int userStatusHeartbeatTimeOut = 570;

        // Retrieve data number per request
        private const int retrieveDataNumberPerRequest = 50;
        /// <summary>
        /// Service tag passed with heartbeats, status updates and org member paging. It is also the
        /// default service for SearchUsers and is written into the JSON body of the quit-time
        /// offline POST.
        /// </summary>
        public const string serviceName = "vfb";

        /// <summary>
        /// Logged-in account id, read in InitBusinessFriendGraphSession. It keys the SDK session
        /// for CreateBusinessSession, GetBusinessSession and DestoryBusinessSession, so the pause,
        /// resume and teardown paths all act on whatever value was stored here last.
        /// </summary>
        private string accountID;

        /// <summary>
        /// Cached FriendGraphManager singleton, assigned only in InitBusinessFriendGraphSession.
        /// Until then RetrieveCurrentUser and RetrieveOrgMembers return early, and
        /// TryGetBusinessFriendGraphSession returns null, which makes every wrapper fail with the
        /// synthetic session error.
        /// </summary>
        private FriendGraphManager fgm;
        /// <summary>
        /// Session created in Init. OnPlayerJoinedRoom and the note list view handlers check this
        /// field together with isInit. The SDK wrappers instead fetch the live session through
        /// TryGetBusinessFriendGraphSession, which can recreate it after a pause without writing it
        /// back here.
        /// </summary>
        private BusinessFriendGraphSession friendGraphSession;
        /// <summary>
        /// Current user's profile. RetrieveCurrentUser overwrites its fields in place from the
        /// server, and the status methods write OnlineStatus and OnlineLocation. Note ownership,
        /// toast suppression and chat membership checks all compare against its Iri, so those
        /// checks only match real data after a user fetch has succeeded.
        /// </summary>
        private FriendGraph.Model.UserRelationship me = new FriendGraph.Model.UserRelationship();

        /// <summary>
        /// Pairs a notification type with the SDK event args, boxed as object.
        /// ProcessNotificationQueue casts the notification back to the INotificationEventArgs type
        /// that belongs to notificationType, so the delegate callback that enqueues an item and the
        /// matching switch case must agree on that pairing.
        /// </summary>
        public class CommunityNotificationData {
            public VRMeetingAddressBookDataManager.NotificationType notificationType;
            public object notification;
            public CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType notificationType, object notification) {
                this.notificationType = notificationType;
                this.notification = notification;
            }
        }
        /// <summary>
        /// Hand-off point between the SDK delegate callbacks and Update. Init replaces this
        /// instance and Uninit disposes it, so each init cycle works on a newly built queue rather
        /// than the one from the field initializer.
        /// </summary>
        private MultiThreadQueue<CommunityNotificationData> multiThreadNotificationQueue = new MultiThreadQueue<CommunityNotificationData>();
        
        /// <summary>
        /// Set at the end of a successful Init and cleared in Uninit. It gates queue draining in
        /// Update, session lookup in TryGetBusinessFriendGraphSession, the pause handler, the room
        /// join and note view handlers, and the quit-time offline POST.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Handle of the running heartbeat loop, or null when none runs. Every start and stop path
        /// nulls it after StopCoroutine, so starting again always replaces the previous loop
        /// instead of adding a second one.
        /// </summary>
        private Coroutine statusHeartbeatCoroutine = null;
        /// <summary>
        /// Public access to the community vrMeetingVFBCommunityManager.
        /// </summary>
        public static VRMeetingVFBCommunityManager instance
        {
            get
            {
                // Unity's overloaded bool conversion treats a destroyed component as false, so a
                // reference left over after its GameObject was destroyed also triggers a new
                // search.
                if (!vrMeetingVFBCommunityManager)
                {
                    // FindObjectOfType only finds active objects. When none exists the field stays
                    // null, and every later access repeats the scene search and logs the warning
                    // again.
                    vrMeetingVFBCommunityManager = FindObjectOfType(typeof(VRMeetingVFBCommunityManager)) as VRMeetingVFBCommunityManager;

                    if (!vrMeetingVFBCommunityManager)
                    {
                        Debug.LogWarning("[VRMeetingVFBCommunityManager] There need to be one active VRMeetingVFBCommunityManager script on a GameObject in your scene.");
                    }
                }
                return vrMeetingVFBCommunityManager;
            }
        }

        /// <summary>
        /// Set the "IsUserAgreeUseCommunity" by SetIsUserAgreeUseCommunityService API.
        /// </summary>
        private bool bypassLegalCheck = false;

        /// <summary>
        /// Is has got user agree use community service
        /// </summary>
        private bool hasGotUserAgreeUseCommunityService = false;
        /// <summary>
        /// True once GetIsUserAgreeUseCommunityService has received an answer, whether success,
        /// failure or the bypass. It is reset to false at the start of each such request and in
        /// Uninit.
        /// </summary>
        public bool HasGotUserAgreeUseCommunityService
        {
            get
            {
                return hasGotUserAgreeUseCommunityService;
            }
        }

        /// <summary>
        /// Has user set agree use community service
        /// </summary>
        private bool userHasSetAgreeUseCommunityService = false;
        /// <summary>
        /// True after the server returned a stored agreement value or after
        /// SetIsUserAgreeUseCommunityService succeeded. Failure codes 204 and 403 set it back to
        /// false; other failure codes leave it unchanged.
        /// </summary>
        public bool UserHasSetAgreeUseCommunityService
        {
            get
            {
                return userHasSetAgreeUseCommunityService;
            }
        }

        /// <summary>
        /// Does user agree to use community service
        /// </summary>
        private bool isUserAgreeUseCommunityService = false;
        /// <summary>
        /// Stored agreement choice. It defaults to false, takes IsUsed on a successful read or
        /// write, becomes true with the bypass, and any failed read sets it to false.
        /// </summary>
        public bool IsUserAgreeUseCommunityService
        {
            get
            {
                return isUserAgreeUseCommunityService;
            }
        }

        /// <summary>
        /// Is user in supported community service region.
        /// </summary>
        private bool isUserInSupportedCommunityServiceRegion = false;
        /// <summary>
        /// Set true on a successful read, on the bypass and on failure code 204; set false on
        /// failure code 403. Other failure codes leave the previous value in place.
        /// </summary>
        public bool IsUserInSupportedCommunityServiceRegion
        {
            get
            {
                return isUserInSupportedCommunityServiceRegion;
            }
        }

        /// <summary>
        /// Is has retrieved data for current user.
        /// </summary>
        private bool isRetrievedUser = false;
        /// <summary>
        /// Lets callers poll whether RetrieveCurrentUser has finished. It becomes true on success,
        /// on failure and when fgm is null, so true only means the call ended, not that Me holds
        /// fresh data.
        /// </summary>
        public bool IsRetrievedUser
        {
            get
            {
                return isRetrievedUser;
            }
        }

        /// <summary>
        /// Is current user not found on community.
        /// </summary>
        private bool isCurrentUserNotFound = false;
        /// <summary>
        /// Set true after a user fetch fails with code 40007 or 204. It goes back to false only
        /// when a later fetch reaches the end of its success path; the early returns for a null
        /// user or empty iri leave it as it was.
        /// </summary>
        public bool IsCurrentUserNotFound
        {
            get
            {
                return isCurrentUserNotFound;
            }
        }

        /// <summary>
        /// Current user data.
        /// </summary>
        public UserRelationship Me
        {
            // Returns the live object rather than a copy, so callers see every later overwrite
            // made by RetrieveCurrentUser and by the status methods.
            get
            {
                return me;
            }
        }

        /// <summary>
        /// Current user chat list.
        /// </summary>
        private List<string> unHandleChatNotesNotificationList = new List<string>();
        /// <summary>
        /// Staging buffer for a RetrieveChats pass: cleared at the start, filled page by page,
        /// given head-icon URLs, then copied into chatsList by ApplyUpdatedChatsList. The list just
        /// above it holds target chat iris that received notes not yet read, which HasUnreadChat
        /// checks first.
        /// </summary>
        private List<IBusinessChat> updatedChatsList = new List<IBusinessChat>();
        /// <summary>
        /// Last applied chat list. Each completed RetrieveChats replaces it with a new list,
        /// HideChat removes one entry, and GetChatByIri, HasUnreadChat, the Leave branch and the
        /// chat list handler search it by TargetIri.
        /// </summary>
        private List<IBusinessChat> chatsList = new List<IBusinessChat>();
        public List<IBusinessChat> ChatsList
        {
            get
            {
                return chatsList;
            }
        }

        /// <summary>
        /// Chat whose note list view is open, set and cleared by the open and close note list view
        /// events. ProcessNoteNotification shows no toast for notes addressed to this chat.
        /// </summary>
        private IBusinessChat currentChatingChat = null;

        [SerializeField]
		private BE_HostType communityServerForMasterBuild = BE_HostType.Stage;

        private List<IBusinessUser> friendList = new List<IBusinessUser>();
        public List<IBusinessUser> FriendList
        {
            get
            {
                return friendList;
            }
        }

        /// <summary>
        /// Last retrieve chats time.
        /// </summary>
        private long lastRetrieveChatsTime = 0;
        /// <summary>
        /// Unix milliseconds of the last completed chat list pass or the last HideChat call; it
        /// stays 0 until either happens.
        /// </summary>
        public long LastRetrieveChatsTime
        {
            get
            {
                return lastRetrieveChatsTime;
            }
        }

        /// <summary>
        /// User notification setting.
        /// </summary>
        public bool MessageNotificationSetting
        {
			get
			{
                // Reads the flag stored on Me, which RetrieveCurrentUser fills from the server, so
                // before the first user fetch it returns the model's default.
                return Me.MessageNotification;
			}
			set
			{
                // Me changes immediately and the server request starts without waiting.
                // UpdateAllowMessageNotificationSetting only logs the server result and never
                // reverts the local value, so ProcessNoteNotification starts using the new setting
                // at once.
                Me.MessageNotification = value;
                UpdateAllowMessageNotificationSetting(Me.MessageNotification);
            }
        }

        private void OnEnable()
        {
            // Listeners are bound to enable and disable rather than to Init, so room join and note
            // view events can arrive before the session exists. The room join and note view
            // handlers check isInit and the session field themselves; the read-note handler only
            // edits the pending iri list.
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<BusinessCommunityOpenNoteListViewEvent>(OnBusinessCommunityOpenNoteListView);
            EventBus.StartListeningEvent<BusinessCommunityCloseNoteListViewEvent>(OnBusinessCommunityCloseNoteListView);
            EventBus.StartListeningEvent<AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteCompleteEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<BusinessCommunityOpenNoteListViewEvent>(OnBusinessCommunityOpenNoteListView);
            EventBus.StopListeningEvent<BusinessCommunityCloseNoteListViewEvent>(OnBusinessCommunityCloseNoteListView);
            EventBus.StopListeningEvent<AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteCompleteEvent);
        }

        private void Update()
        {
            // Nothing is drained while uninitialized, so items cannot be processed before Init has
            // created the queue and registered the delegates.
            if (isInit)
            {
                // Handles at most one notification per frame, so a burst of N SDK callbacks takes
                // N frames to reach the EventBus.
                ProcessNotificationQueue();
            }
        }

        private void OnDestroy()
        {
            // Tears down session state when the GameObject is destroyed. This also works when Init
            // never ran, because the session, delegate and lifecycle teardown inside Uninit is
            // guarded by isInit.
            UninitBusinessFriendGraphSession();
        }

        private void StartListeningFriendGraphManagerEvent()
        {
            if (fgm != null)
            {
                // Each cast makes the call register this one object under one of its four delegate
                // interfaces, so it receives SDK errors, presence, note and chat list callbacks.
                fgm.RegistDelegate((ISDKErrorDelegate)this);
                fgm.RegistDelegate((IUserOnlineStatusUpdateDelegate)this);
                fgm.RegistDelegate((INotesChangedDelegate)this);
                fgm.RegistDelegate((IChatListUpdateDelegate)this);
            }
            else
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][StartListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        private void StopListeningFriendGraphManagerEvent()
        {
            if (fgm != null)
            {
                // Mirrors the four registrations in StartListeningFriendGraphManagerEvent; a
                // delegate interface added to one list needs the matching line in the other.
                fgm.UnregistDelegate<ISDKErrorDelegate>(this);
                fgm.UnregistDelegate<IUserOnlineStatusUpdateDelegate>(this);
                fgm.UnregistDelegate<INotesChangedDelegate>(this);
                fgm.UnregistDelegate<IChatListUpdateDelegate>(this);
            }
            else
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][StopListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        private void OnApplicationQuitHandler()
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnApplicationQuitHandler]");
            // Runs through the quit callback registered in Init. The offline status goes out as a
            // blocking HTTP POST instead of through the SDK session, so the request is sent before
            // this handler returns.
            SetMyStatusOfflineSync();
        }

        private void OnApplicationPauseHandler(bool pauseStatus)
        {
            if (!AddressBookUtils.IsSupportBusinessCommunity)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][OnApplicationPauseHandler] Business community service is disabled.");
                return;
            }

            // Pause and resume are handled separately: pausing destroys the SDK session, resuming
            // recreates it and refreshes state.
            if (pauseStatus)
            {
                // The SDK session is destroyed on pause, but isInit stays true, so the resume
                // branch can still pass the check in TryGetBusinessFriendGraphSession and recreate
                // it.
                if (fgm != null && isInit)
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][OnApplicationPauseHandler] Destory session.");
                    fgm.DestoryBusinessSession(accountID);
                }
            }
            else
            {
                // If the manager has no session for accountID, as after the pause-time destroy,
                // this creates a new one with the current access token from SocialManager.
                var session = TryGetBusinessFriendGraphSession();
                if (session != null)
                {
                    // Resume reloads chats without callbacks, pushes the current status and
                    // location, and restarts the heartbeat with a fresh wait. Unlike
                    // OnPlayerJoinedRoom, this branch starts the heartbeat without checking
                    // whether the room is a personal office.
                    RetrieveChats(null, null);
                    UpdateMyStatusAndLocation();
                    StartUserStatusHeartbeatCoroutine();
                }
            }
        }

        /// <summary>
        /// Init.
        /// </summary>
        public void InitBusinessFriendGraphSession()
        {
            // Returns before any setup when the business community feature is off. isInit stays
            // false, so Update drains nothing and every SDK wrapper reports the synthetic session
            // error.
            if (!AddressBookUtils.IsSupportBusinessCommunity)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][InitBusinessFriendGraphSession] Business community service is disabled.");
                return;
            }

            // The host choice is written into the shared FriendGraphManager configs before the
            // session is created. GetUserIriByBRARIBEXAccount later reads CommunityHost from the
            // same configs, so both agree on the environment.
            if (PDSSettingsUtils.ForceStageServerLocationConfig)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][InitBusinessFriendGraphSession] Force to use stage server.");
                FriendGraphManager.Instance.Configs.CommunityHost = BE_HostType.Stage;
                FriendGraphManager.Instance.Configs.SyncHost = BE_HostType.Stage;
            }
            else
            {
                FriendGraphManager.Instance.Configs.CommunityHost = BE_HostType.Production;
                FriendGraphManager.Instance.Configs.SyncHost = BE_HostType.Production;
            }

            fgm = FriendGraphManager.Instance;
            if (fgm == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][Init] Null FriendGraphManager.");
                return;
            }

            // The account id stored here keys the session for every later GetBusinessSession and
            // DestoryBusinessSession call; only a masked form reaches the log.
            accountID = SocialManager.instance.GetLoggedAccountId();
            Debug.Log("[VRMeetingVFBCommunityManager][Init] Account: " + SyncStringUtils.GetHideString(accountID));
            friendGraphSession = fgm.CreateBusinessSession(accountID, SocialManager.instance.GetAccessToken());
            // On failure isInit stays false and no lifecycle callbacks or delegates are
            // registered, so a later Init call starts from the same state.
            if (friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][Init] Failed to init business friend graph session");
                return;
            }
            Debug.Log("[VRMeetingVFBCommunityManager][Init] Init business friend graph session success.");

            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                // Pause and quit callbacks are registered only here and removed only in Uninit,
                // which keeps the pair balanced across init cycles.
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.VFBCommunityManager, OnApplicationPauseHandler);
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.VFBCommunityManager, OnApplicationQuitHandler);
            }
            // A fresh queue replaces the one a previous Uninit disposed, so a second Init cycle
            // does not enqueue into a disposed queue.
            multiThreadNotificationQueue = new MultiThreadQueue<CommunityNotificationData>();
            StartListeningFriendGraphManagerEvent();
            // Set last, so Update and TryGetBusinessFriendGraphSession only act after the
            // delegates and lifecycle callbacks are in place.
            isInit = true;
        }

        public void UninitBusinessFriendGraphSession()
        {
            // Local state is reset even when Init never succeeded. The agreement flags return to
            // false, so GetIsUserAgreeUseCommunityService must run again after a new Init; me
            // keeps its last values.
            currentChatingChat = null;
            hasGotUserAgreeUseCommunityService = false;
            userHasSetAgreeUseCommunityService = false;
            isUserAgreeUseCommunityService = false;
            isUserInSupportedCommunityServiceRegion = false;
            isRetrievedUser = false;
            updatedChatsList.Clear();
            chatsList.Clear();
            unHandleChatNotesNotificationList.Clear();
            // The heartbeat loop stops regardless of isInit, since it can outlive a session that
            // was never marked initialized.
            StopUserStatusHeartbeatCoroutine();

            // Only an initialized manager unregisters delegates and lifecycle callbacks, destroys
            // the session and disposes the queue. Clearing isInit first means a second Uninit call
            // skips this block.
            if (isInit)
            {
                isInit = false;
                StopListeningFriendGraphManagerEvent();
                if (VRMeetingAppLifeCycleManager.instance != null)
                {
                    VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.VFBCommunityManager, OnApplicationPauseHandler);
                    VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.VFBCommunityManager, OnApplicationQuitHandler);
                }
                if (FriendGraphManager.Instance != null)
                {
                    FriendGraphManager.Instance.DestoryBusinessSession(accountID);
                }
                multiThreadNotificationQueue.Dispose();
            }
        }

        private BusinessFriendGraphSession TryGetBusinessFriendGraphSession() {
            // Returns the live session for accountID, creating one if the manager has none, or
            // null before Init or after Uninit. Every SDK wrapper below calls this and turns a
            // null result into CreateSessionErrorResponse passed to its failed callback.
            BusinessFriendGraphSession friendGraphSession = null;
            if (fgm != null && isInit)
            {
                // This local variable shadows the field, so a session recreated here is returned
                // to the caller but not stored in friendGraphSession.
                friendGraphSession = fgm.GetBusinessSession(accountID);
                if (friendGraphSession == null)
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][TryGetBusinessFriendGraphSession] Create business session.");
                    friendGraphSession = fgm.CreateBusinessSession(accountID, SocialManager.instance.GetAccessToken());
                }
                return friendGraphSession;
            }
            else
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][TryGetBusinessFriendGraphSession] Failed to get business session due to FriendGraphManager not init.");
                return null;
            }
        }

        private void StartUserStatusHeartbeatCoroutine()
        {
            Debug.Log("[VRMeetingVFBCommunityManager][StartUserStatusHeartbeatCoroutine]");
            // Stopping any previous loop first keeps a single loop running and restarts its
            // 570-second wait from zero.
            if (statusHeartbeatCoroutine != null)
            {
                StopCoroutine(statusHeartbeatCoroutine);
                statusHeartbeatCoroutine = null;
            }
            statusHeartbeatCoroutine = StartCoroutine(UserStatusHeartbeatCoroutine());
        }

        private void StopUserStatusHeartbeatCoroutine()
        {
            Debug.Log("[VRMeetingVFBCommunityManager][StopUserStatusHeartbeatCoroutine]");
            if (statusHeartbeatCoroutine != null)
            {
                StopCoroutine(statusHeartbeatCoroutine);
                statusHeartbeatCoroutine = null;
            }
        }

        private IEnumerator UserStatusHeartbeatCoroutine()
        {
            // The wait comes before each send, so the first heartbeat leaves 570 seconds (9.5
            // minutes) after the loop starts. The callers push status and location themselves
            // through UpdateMyStatusAndLocation just before starting the loop.
            while(true)
            {
                yield return new WaitForSeconds(userStatusHeartbeatTimeOut);

                // Each beat stamps its own request time in Unix milliseconds, which the callbacks
                // echo back for the log lines.
                long requestTimeMillisecond = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

                Debug.Log($"[VRMeetingVFBCommunityManager][UserStatusHeartbeatCoroutine] Send heartbeat at {requestTimeMillisecond}.");

                // A failed heartbeat is only logged; the loop keeps running until StopCoroutine is
                // called, and failures do not change any state.
                SendHeartBeat(serviceName, requestTimeMillisecond, (session, requestTime, userStatus) => {

                    Debug.Log($"[VRMeetingVFBCommunityManager][UserStatusHeartbeatCoroutine] Send heartbeat success. " + 
                        $"Status: {SyncStringUtils.GetHideString(userStatus.OnlineStatus)}, " + 
                        $"location: {SyncStringUtils.GetHideString(userStatus.OnlineLocation)} " + 
                        $"({requestTime}).");
                        
                }, (session, requestTime, errorResponse) => {
                    
                    Debug.Log($"[VRMeetingVFBCommunityManager][UserStatusHeartbeatCoroutine] Send heartbeat failed ({requestTime}). " +
                    $"Error: {errorResponse.Msg}");
                });
            }
        }

        /// OpenCommunitySDK API callback functions
        //ISDKErrorDelegate
        public void OnSDKError(BusinessFriendGraphSession session, ErrorResponseException exception)
        {
            // Only SDK and BE error types are logged, each with its own code enum; any other error
            // type passes without output.
            if (exception.ErrorResponse.errorType == ErrorResponse.ErrorType.SDK)
            {
                SDKErrorCodes errorCode = exception.ErrorResponse.SDKErrorCode;
                Debug.LogError($"[VRMeetingVFBCommunityManager][OnSDKError] SDK error code: {errorCode}");
            }
            if (exception.ErrorResponse.errorType == ErrorResponse.ErrorType.BE)
            {
                CSErrorCodes errorCode = exception.ErrorResponse.CSErrorCodes;
                Debug.LogError($"[VRMeetingVFBCommunityManager][OnSDKError] BE error code: {errorCode}");
            }
        }

        //IUserOnlineStatusUpdateDelegate
        public void OnUserOnlineStatusUpdate(BusinessFriendGraphSession session, INotificationEventArgs<IOnlineStatus> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnUserOnlineStatusUpdate]");
            // Like every delegate callback in this class, this only wraps the args with their type
            // and enqueues them; the actual handling happens later in Update, one item per frame.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.UserOnlineStatusUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnOtherUserOnlineStatusUpdate(BusinessFriendGraphSession session, INotificationEventArgs<IUserOnlineStatusChangeNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnOtherUserOnlineStatusUpdate]");
            // Presence changes of other users become OtherUserOnlineStatusUpdate items, handled by
            // ProcessUserOnlineStatusNotification.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.OtherUserOnlineStatusUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        //INotesChangedDelegate
        public void OnNotesChanged(BusinessFriendGraphSession session, INotificationEventArgs<INoteNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnNotesChanged]");
            // NoteUpdate items feed ProcessNoteNotification, which marks the chat as having unread
            // notes and may show a toast.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.NoteUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnMutedNotesChanged(BusinessFriendGraphSession session, INotificationEventArgs<INoteNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnMutedNotesChanged]");
            // Notes in muted chats use a separate type, so they reach the UI flagged true and
            // never produce a toast.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.MutedNoteUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnNoteReadNumUpdate(BusinessFriendGraphSession session, INotificationEventArgs<INoteReadNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnNoteReadNumUpdate]");
            // Read count changes are forwarded as-is by ProcessNoteReadNotification, without
            // touching local state.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.NoteReadNumUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        //IChatListUpdateDelegate
        public void OnChatProfileChanged(BusinessFriendGraphSession session, INotificationEventArgs<IChatProfileNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnChatProfileChanged]");
            // Profile changes carry only the chat iri; ProcessChatProfileNotification fetches the
            // full chat through GetChat before sending an update event.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.GroupChatProfileUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnChatMembersChanged(BusinessFriendGraphSession session, INotificationEventArgs<IChatNotification> notification)
        {
            Debug.Log($"[VRMeetingVFBCommunityManager][OnChatMembersChanged] operation:{notification.Operation}, chatIri:{notification.EventArgs.TargetChatIri}");
            // Member changes and join or leave events use different types but both end in
            // ProcessChatNotification, which branches on the Operation value.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.GroupChatMemberUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnJoinOrLeaveChat(BusinessFriendGraphSession session, INotificationEventArgs<IChatNotification> notification)
        {
            Debug.Log($"[VRMeetingVFBCommunityManager][OnJoinOrLeaveChat] operation:{notification.Operation}, chatIri:{notification.EventArgs.TargetChatIri}");
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.GroupChatJoinOrLeave, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        public void OnChatListChange(BusinessFriendGraphSession session, INotificationEventArgs<IUsersListNotification> notification)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnChatListChange]");
            // Chat list changes go to ProcessChatListNotification, which takes the chat iri from
            // the first ObjectUserList entry.
            var data = new CommunityNotificationData(VRMeetingAddressBookDataManager.NotificationType.ChatListUpdate, notification);
            multiThreadNotificationQueue.Enqueue(data);
        }

        /// <summary>
        /// Notification callback.
        /// </summary>
        private void ProcessNotificationQueue()
        {
            // A null result means the queue is empty. Only one item is removed per call, so the
            // queue length drops by at most one per frame.
            var data = multiThreadNotificationQueue.Dequeue();
            if (data != null)
            {
                switch(data.notificationType)
                {
                    // Each case casts back to the args type its enqueuing callback used; an object
                    // not implementing that interface would throw InvalidCastException here.
                    case VRMeetingAddressBookDataManager.NotificationType.NoteUpdate:
                        if (data.notification != null)
                        {
                            ProcessNoteNotification((INotificationEventArgs<INoteNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.GroupChatProfileUpdate:
                        if (data.notification != null)
                        {
                            ProcessChatProfileNotification((INotificationEventArgs<IChatProfileNotification>)data.notification);
                        }
                        break;
                    // GroupChatMemberUpdate and GroupChatJoinOrLeave share
                    // ProcessChatNotification; the handler looks only at Operation, not at which
                    // of these two types arrived.
                    case VRMeetingAddressBookDataManager.NotificationType.GroupChatMemberUpdate:
                        if (data.notification != null)
                        {
                            ProcessChatNotification((INotificationEventArgs<IChatNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.GroupChatJoinOrLeave:
                        if (data.notification != null)
                        {
                            ProcessChatNotification((INotificationEventArgs<IChatNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.ChatListUpdate:
                        if (data.notification != null)
                        {
                            ProcessChatListNotification((INotificationEventArgs<IUsersListNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.MutedNoteUpdate:
                        if (data.notification != null)
                        {
                            ProcessMuteNoteNotification((INotificationEventArgs<INoteNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.NoteReadNumUpdate:
                        if (data.notification != null)
                        {
                            ProcessNoteReadNotification((INotificationEventArgs<INoteReadNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.OtherUserOnlineStatusUpdate:
                        if (data.notification != null)
                        {
                            ProcessUserOnlineStatusNotification((INotificationEventArgs<IUserOnlineStatusChangeNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.UserOnlineStatusUpdate:
                        if (data.notification != null)
                        {
                            ProcessOnlineStatusNotification((INotificationEventArgs<IOnlineStatus>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.FriendGroupMemberAdd:
                        if (data.notification != null)
                        {
                            ProcessFriendGroupMemberAddNotification((INotificationEventArgs<IFriendGroupMemberChangeNotification>)data.notification);
                        }
                        break;
                    case VRMeetingAddressBookDataManager.NotificationType.FriendGroupMemberRemove:
                        if (data.notification != null)
                        {
                            ProcessFriendGroupMemberRemoveNotification((INotificationEventArgs<IFriendGroupMemberChangeNotification>)data.notification);
                        }
                        break;
                    // Any other type is logged and dropped without further effect.
                    default:
                        Debug.Log($"[VRMeetingVFBCommunityManager][ProcessNotificationQueue] Unexpected case {data.notificationType}.");
                        break;
                }
            }
        }

        private void ProcessNoteNotification(INotificationEventArgs<INoteNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteNotification]");
            // A chat iri is recorded once, and never for notes sent by this user. HasUnreadChat
            // reports true while this list is non-empty; reading the chat or the next applied chat
            // list removes the entry.
            if (!unHandleChatNotesNotificationList.Contains(notification.EventArgs.TargetChatIri) && !IsNoteSendByMe(notification.EventArgs.Note))
            {
                unHandleChatNotesNotificationList.Add(notification.EventArgs.TargetChatIri);
            }

            FriendGraph.Model.UserInfo receiver = new FriendGraph.Model.UserInfo();
            // Receiver is optional and stays a blank UserInfo when the note or its receiver is
            // missing.
            if (notification.EventArgs.Note != null && notification.EventArgs.Note.Receiver != null)
            {
                // The JSON round trip copies the SDK object's serializable fields into the model
                // type, since the SDK object and FriendGraph.Model.UserInfo are different types.
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(notification.EventArgs.Note.Receiver, true), receiver);
            }

            FriendGraph.Model.UserInfo sender = new FriendGraph.Model.UserInfo();
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(notification.EventArgs.Note.Sender, true), sender);

            // The model note is built from the SDK note's content, creation time and iri plus the
            // two copied users; the event sends it with false in the last argument, where the
            // muted path passes true.
            FriendGraph.Model.Note note = new FriendGraph.Model.Note(notification.EventArgs.Note.Content, notification.EventArgs.Note.CreateTime, receiver, sender, notification.EventArgs.Note.Iri);

            // Trigger event to VFBManager.
            EventBus.TriggerEvent(new BusinessFriendGraphNoteChanged(notification.EventArgs.TargetChatIri, note, false));

            // The note event has already gone out at this point, so the chat UI receives every
            // note even when the toast is suppressed. The toast checks run in order: setting off,
            // sent by me, sender equals receiver, chat currently open.
            if (!MessageNotificationSetting)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteNotification] Not enable notification setting. Do not show notification.");
                return;
            }

            if (sender.Iri == Me.Iri)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteNotification] Sent by self. Do not show notification.");
                return;
            }

            // A note whose sender and receiver share an iri is logged as a system message and
            // produces no toast.
            if (sender.Iri == receiver.Iri)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteNotification] System message. Do not show notification.");
                return;
            }

            // currentChatingChat comes from the open note list view event; a note for the chat on
            // screen shows no toast.
            if (currentChatingChat != null && notification.EventArgs.TargetChatIri == currentChatingChat.TargetIri)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteNotification] Currently chating. Do not show notification.");
                return;
            }

            // The localized template is read at display time and receives the sender's name as
            // format argument 0.
            string notificationMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Received_Message");
            notificationMsg = string.Format(notificationMsg, sender.Name);

            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Message, notificationMsg));
        }

        private void ProcessChatProfileNotification(INotificationEventArgs<IChatProfileNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            // Profile notifications carry only the chat iri, so the full chat is fetched by
            // scanning chat pages through GetChat; a chat that cannot be found only logs an error
            // and sends no event.
            Debug.Log("[VRMeetingVFBCommunityManager][ProcessChatProfileNotification]");
            // Trigger event to VFBManager.
            GetChat(notification.EventArgs.TargetChatIri, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatProfileNotification][onGetChatCompleted] targetIri:{notification.EventArgs.TargetChatIri}");
                EventBus.TriggerEvent(new BusinessFriendGraphChatUpdateEvent(response, requestTime));
            }, (session, requestTime, errorResponse) => {
                Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessChatProfileNotification][onGetChatFailed] targetIri:{notification.EventArgs.TargetChatIri}");
            });
        }

        private void ProcessChatNotification(INotificationEventArgs<IChatNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            // Join, Add and Remove fetch the current chat from the server before sending events;
            // Leave builds its event from the local chatsList without a request.
            if (notification.Operation == Operation.Join)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][Join] Get chat by Iri:{notification.EventArgs.TargetChatIri}");
                // Trigger event to VFBManager
                GetChat(notification.EventArgs.TargetChatIri, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) => {
                    Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatJoinCompleted] targetIri:{notification.EventArgs.TargetChatIri}");
                    // Join reports the fetched chat in the second list slot of
                    // BusinessFriendGraphChatsChanged, with the first slot null.
                    EventBus.TriggerEvent(new BusinessFriendGraphChatsChanged(null, new List<IBusinessChat>() { response }));
                }, (session, requestTime, errorResponse) => {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatJoinFailed] targetIri:{notification.EventArgs.TargetChatIri}");
                });
            }
            else if (notification.Operation == Operation.Add)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][Add] Get chat by Iri:{notification.EventArgs.TargetChatIri}");
                // Trigger event to VFBManager
                GetChat(notification.EventArgs.TargetChatIri, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) => {
                    Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatAddCompleted] targetIri:{notification.EventArgs.TargetChatIri}");
                    bool isMemberContainMe = false;
                    // The scan keeps going after a match; the flag only decides which of the two
                    // events goes out.
                    foreach (var member in response.Member.Data)
                    {
                        if (member.Iri == me.Iri)
                        {
                            isMemberContainMe = true;
                        }
                    }
                    // If Me is still a member, the chat is refreshed with an update event;
                    // otherwise it is reported in the second list slot, the same slot Join uses.
                    if (isMemberContainMe)
                    {
                        EventBus.TriggerEvent(new BusinessFriendGraphChatUpdateEvent(response, requestTime));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new BusinessFriendGraphChatsChanged(null, new List<IBusinessChat>() { response }));
                    }
                }, (session, requestTime, errorResponse) => {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatAddFailed] targetIri:{notification.EventArgs.TargetChatIri}");
                });
            }
            else if (notification.Operation == Operation.Remove)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][Remove] Get chat by Iri:{notification.EventArgs.TargetChatIri}");
                // Trigger event to VFBManager
                GetChat(notification.EventArgs.TargetChatIri, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) => {
                    Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatRemoveCompleted] targetIri:{notification.EventArgs.TargetChatIri}");
                    bool isMemberContainMe = false;
                    // Same membership test as the Add branch, comparing each member iri with
                    // me.Iri.
                    foreach (var member in response.Member.Data)
                    {
                        if (member.Iri == me.Iri)
                        {
                            isMemberContainMe = true;
                        }
                    }
                    // For Remove, a chat that still lists Me is refreshed; otherwise it goes in
                    // the first list slot, the slot the Leave branch and chat list changes use.
                    if (isMemberContainMe)
                    {
                        EventBus.TriggerEvent(new BusinessFriendGraphChatUpdateEvent(response, requestTime));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new BusinessFriendGraphChatsChanged(new List<IBusinessChat>() { response }, null));
                    }
                }, (session, requestTime, errorResponse) => {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessChatNotification][onGetChatRemoveFailed] targetIri:{notification.EventArgs.TargetChatIri}");
                });
            }
            else if (notification.Operation == Operation.Leave)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification][Leave] Get chat by Iri:{notification.EventArgs.TargetChatIri}");
                // Trigger event to VFBManager
                IBusinessChat chat = null;
                // Linear search of chatsList by TargetIri; the first match wins.
                for (int i = 0; i < chatsList.Count; i++)
                {
                    if (chatsList[i].TargetIri == notification.EventArgs.TargetChatIri)
                    {
                        chat = chatsList[i];
                        break;
                    }
                }
                if (chat == null)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][ProcessChatNotification] this chat iri doesn't in queue for leave operation. iri:{notification.EventArgs.TargetChatIri}");
                    // When the chat is not in the local list, a placeholder group chat carrying
                    // only the target iri and a zero-count ReadStatus stands in, so the event
                    // always carries that iri.
                    chat = new Chat(null, "", null, "", ChatType.Group_Chat, notification.EventArgs.TargetChatIri, new ReadStatus(0, ""));
                }

                if (chat != null)
                {
                    EventBus.TriggerEvent(new BusinessFriendGraphChatsChanged(new List<IBusinessChat>() { chat }, null));
                }
            }
        }

        private void ProcessChatListNotification(INotificationEventArgs<IUsersListNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            Debug.Log("[VRMeetingVFBCommunityManager][ProcessChatListNotification]");
            // An empty or missing ObjectUserList leaves nothing to identify the chat, so the
            // notification is dropped with an error log.
            if (notification.EventArgs.ObjectUserList == null || notification.EventArgs.ObjectUserList.Length == 0) {
                Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessChatListChangeNotificationQueue] Unexpected case.");
                return;
            }
            // Only the first entry's iri is used; any further entries are ignored.
            string targetCharIri = notification.EventArgs.ObjectUserList[0].Iri;
            HandleChatListChangeNotification(targetCharIri);
        }

        private void HandleChatListChangeNotification(string targetCharIri)
        {
            // Same lookup-or-placeholder logic as the Leave branch of ProcessChatNotification, and
            // the chat goes in the first list slot of BusinessFriendGraphChatsChanged.
            Debug.Log("[VRMeetingVFBCommunityManager][HandleChatListChangeNotification]");
            IBusinessChat chat = null;
            for (int i = 0; i < chatsList.Count; i++)
            {
                if (chatsList[i].TargetIri == targetCharIri)
                {
                    chat = chatsList[i];
                    break;
                }
            }
            if (chat == null)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][HandleChatListChangeNotification] Can't find the iri in queue, create temp chat.");
                chat = new Chat(null, "", null, "", ChatType.Group_Chat, targetCharIri, new ReadStatus(0, ""));
            }

            if (chat != null)
            {
                EventBus.TriggerEvent(new BusinessFriendGraphChatsChanged(new List<IBusinessChat>() { chat }, null));
            }
        }

        private void ProcessMuteNoteNotification(INotificationEventArgs<INoteNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            Debug.Log("[VRMeetingVFBCommunityManager][ProcessMuteNoteNotification]");
            // Muted notes are recorded as unread just like normal notes, but this path sends the
            // note event with true and never shows a toast.
            if (!unHandleChatNotesNotificationList.Contains(notification.EventArgs.TargetChatIri) && !IsNoteSendByMe(notification.EventArgs.Note))
            {
                unHandleChatNotesNotificationList.Add(notification.EventArgs.TargetChatIri);
            }

            FriendGraph.Model.UserInfo receiver = new FriendGraph.Model.UserInfo();
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(notification.EventArgs.Note.Receiver, true), receiver);

            FriendGraph.Model.UserInfo sender = new FriendGraph.Model.UserInfo();
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(notification.EventArgs.Note.Sender, true), sender);

            // The model note is assembled exactly as in ProcessNoteNotification, from the note's
            // content, creation time, copied users and iri.
            FriendGraph.Model.Note note = new FriendGraph.Model.Note(notification.EventArgs.Note.Content, notification.EventArgs.Note.CreateTime, receiver, sender, notification.EventArgs.Note.Iri);

            // Trigger event to VFBManager.
            EventBus.TriggerEvent(new BusinessFriendGraphNoteChanged(notification.EventArgs.TargetChatIri, note, true));
        }

        private void ProcessNoteReadNotification(INotificationEventArgs<INoteReadNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            // Forwards the target note iri and the note data in one event; no local state changes.
            Debug.Log("[VRMeetingVFBCommunityManager][ProcessNoteReadNotification]");
            // Trigger event to VFBManager.
            EventBus.TriggerEvent(new BusinessFriendGraphNoteReadNumberChanged(notification.EventArgs.TargetNoteIri, notification.EventArgs.Note));
        }

        private void ProcessUserOnlineStatusNotification(INotificationEventArgs<IUserOnlineStatusChangeNotification> notification)
        {
            if (notification != null)
            {
                // The raw status string is mapped to the app's status type by UserStatusUtils; the
                // event carries the user's iri, the mapped status and the reported locations.
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessUserOnlineStatusNotification] User {notification.EventArgs.Iri} status changed to {notification.EventArgs.OnlineStatus}.");
                var status = UserStatusUtils.GetStatusType(notification.EventArgs.OnlineStatus);
                EventBus.TriggerEvent(new BusinessFriendGraphOtherUserOnlineStatusChanged(notification.EventArgs.Iri, status, notification.EventArgs.Locations));
            }
        }

        private void ProcessOnlineStatusNotification(INotificationEventArgs<IOnlineStatus> notification)
        {
            if (notification != null)
            {
                // This is the current user's status as changed from another device. Both the raw
                // string and the mapped type are forwarded, and Me is not updated here.
                Debug.Log($"[VRMeetingVFBCommunityManager][ProcessOnlineStatusNotification] My status changed to {notification.EventArgs.OnlineStatus} by another device.");
                var status = UserStatusUtils.GetStatusType(notification.EventArgs.OnlineStatus);
                EventBus.TriggerEvent(new BusinessFriendGraphSelfOnlineStatusChanged(notification.EventArgs.OnlineStatus, status));
            }
        }

        private void ProcessFriendGroupMemberAddNotification(INotificationEventArgs<IFriendGroupMemberChangeNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            Debug.Log("[VRMeetingVFBCommunityManager][ProcessFriendGroupMemberAddNotification]");
            // A null or empty Members array is treated as malformed and the notification is
            // dropped with an error.
            if (notification.EventArgs.Members == null || notification.EventArgs.Members.Length == 0)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessFriendGroupMemberAddNotification] Unexpected case.");
                return;
            }
            // ToList copies the Members array into a new list for the event.
            EventBus.TriggerEvent(new BusinessFriendGraphFriendGroupMemberAdded(notification.EventArgs.Iri, notification.EventArgs.Members.ToList()));
        }

        private void ProcessFriendGroupMemberRemoveNotification(INotificationEventArgs<IFriendGroupMemberChangeNotification> notification)
        {
            if (notification == null)
            {
                return;
            }

            Debug.Log("[VRMeetingVFBCommunityManager][ProcessFriendGroupMemberRemoveNotification]");
            if (notification.EventArgs.Members == null || notification.EventArgs.Members.Length == 0)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][ProcessFriendGroupMemberRemoveNotification] Unexpected case.");
                return;
            }
            EventBus.TriggerEvent(new BusinessFriendGraphFriendGroupMemberRemoved(notification.EventArgs.Iri, notification.EventArgs.Members.ToList()));
        }

        private void OnAddressbookReadNoteCompleteEvent(AddressbookReadNoteCompleteEvent theEvent)
        {
            if (theEvent != null)
            {
                // Reading a chat removes its iri, so HasUnreadChat can return false once no
                // pending iris remain and no chat in chatsList has an unread count.
                if (unHandleChatNotesNotificationList.Contains(theEvent.chatIri))
                {
                    unHandleChatNotesNotificationList.Remove(theEvent.chatIri);
                }
            }
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][OnPlayerJoinedRoom] Update my status.");
            // Requires both isInit and the session field set in Init; before Init the join is only
            // logged and no status is sent.
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][OnPlayerJoinedRoom] Friend graph not init.");
                return;
            }

            // Status and location go out immediately; the heartbeat started below only repeats
            // them after its first wait.
            UpdateMyStatusAndLocation();
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                // The heartbeat runs only in a non-personal room. A personal office or missing
                // room data stops any running loop, matching GetCurrentLocationUrl, which returns
                // an empty location in those cases.
                if (!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    StartUserStatusHeartbeatCoroutine();
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][UserStatusHeartbeatCoroutine] In personal space. Do not send heart beat.");
                    if (statusHeartbeatCoroutine != null)
                    {
                        StopCoroutine(statusHeartbeatCoroutine);
                        statusHeartbeatCoroutine = null;
                    }
                }
            }
            else
            {
                Debug.Log("[VRMeetingVFBCommunityManager][UserStatusHeartbeatCoroutine] No current file room data. Do not send heart beat.");
                if (statusHeartbeatCoroutine != null)
                {
                    StopCoroutine(statusHeartbeatCoroutine);
                    statusHeartbeatCoroutine = null;
                }
            }
        }

        private void OnBusinessCommunityOpenNoteListView(BusinessCommunityOpenNoteListViewEvent theEvent)
        {
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][OnBusinessCommunityOpenNoteListView] Friend graph not init.");
                return;
            }

            // A null chat is accepted and has the same effect as closing the view:
            // currentChatingChat becomes null and toasts are shown again for all chats.
            if (theEvent.chat != null) {
                Debug.Log("[VRMeetingVFBCommunityManager][OnBusinessCommunityOpenNoteListView] Chat iri: " + SyncStringUtils.GetHideString(theEvent.chat.TargetIri));
            }
            currentChatingChat = theEvent.chat;
        }

        private void OnBusinessCommunityCloseNoteListView(BusinessCommunityCloseNoteListViewEvent theEvent)
        {
            if (!isInit || friendGraphSession == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][OnBusinessCommunityCloseNoteListView] Friend graph not init.");
                return;
            }
            Debug.Log("[VRMeetingVFBCommunityManager][OnBusinessCommunityCloseNoteListView]");
            // Clearing the open chat lets notes for every chat raise toasts again.
            currentChatingChat = null;
        }

        /// <summary>
        /// Retrieve current user.
        /// </summary>
        public void RetrieveCurrentUser()
        {
            // Reset first so pollers of IsRetrievedUser wait for this call; every exit path below
            // sets it back to true.
            isRetrievedUser = false;
            Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser]");
            if (fgm == null)
            {
                isRetrievedUser = true;
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser] FriendGraphManager instance is null.");
                return;
            }
 
            GetCurrentUser(System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, user) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted]");
                isRetrievedUser = true;
                // A null user or empty iri ends the success path early: IsRetrievedUser is true,
                // but Me and isCurrentUserNotFound keep their previous values.
                if (user == null)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Null user data.");
                    return;
                }
                else if (string.IsNullOrEmpty(user.Iri))
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] User iri is null.");
                    return;
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Current user name: " + SyncStringUtils.GetHideString(user.Name));
                }

                // Preferred name, name and iri are compared before the bulk overwrite, since after
                // FromJsonOverwrite the differences could no longer be seen. Example: the first
                // fetch after start changes the iri from its default, which sets both flags, so
                // chats are reloaded and the data-changed event fires.
                bool isMyInfoChanged = false;
                bool isMyIriChanged = false;
                if (me.PreferredUsername != user.PreferredUsername)
                {
                    me.PreferredUsername = user.PreferredUsername;
                    isMyInfoChanged = true;
                }
                if (me.Name != user.Name)
                {
                    me.Name = user.Name;
                    isMyInfoChanged = true;
                }
                if (me.Iri != user.Iri)
                {
                    me.Iri = user.Iri;
                    isMyInfoChanged = true;
                    isMyIriChanged = true;
                }
                // Overwrites me in place from the SDK user's serializable fields; the object
                // reference stays the same, so holders of Me see the new values.
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(user, true), me);

                Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] " +
                    $"Searchable: {Me.Searchable}, " +
                    $"show status: {Me.ShowOnlineStatus}, " +
                    $"show location: {Me.ShowOnlineLocation}, " +
                    $"allow friend see my friends: {Me.ListFriend}, " +
                    $"allow message notification: {Me.MessageNotification}");

                foreach (var orgId in user.OrgIds) {
                    Debug.Log("[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] My org id: " + orgId);
                }

                // The head icon lookup runs asynchronously; the data-changed event below can fire
                // before HeadIconDataUrl is set on me.
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { user.Iri }, () =>
                {
                    me.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.
                        GetUserAvatarHeadIconUrlByIri(user.Iri);
                    if (string.IsNullOrEmpty(me.HeadIconDataUrl))
                    {
                        Debug.Log("[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] My head icon url is null.");
                    }
                }, 
                (string errString) => {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveCurrentUser] Failed to get my head icon url");
                });

                if (isMyInfoChanged)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserCompleted] Trigger BusinessCommunityCurrentUserDataChanged.");
                    // Only an iri change reloads chats, with no callbacks; a name or
                    // preferred-name change only fires the data-changed event.
                    if (isMyIriChanged)
                    {
                        RetrieveChats(null, null);
                    }
                    EventBus.TriggerEvent(new BusinessCommunityCurrentUserDataChanged());
                }

                isCurrentUserNotFound = false;
            }, (session, requestTime, errorResponse) => {
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveCurrentUser][onGetCurrentUserFailed] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
                // Codes 40007 and 204 mark the current user as not found; any other failure code
                // leaves isCurrentUserNotFound unchanged. IsRetrievedUser becomes true either way.
                if (errorResponse.Code == "40007" || errorResponse.Code == "204")
                {
                    isCurrentUserNotFound = true;
                }
                isRetrievedUser = true;
            });
        }

		/// <summary>
		/// Get the current user's status, profile, location...
		/// </summary>
		/// <param name="requestTime">Request time.</param>
		/// <param name="onCompleted">Complete callback.</param>
		/// <param name="onFailed">Failed callback.</param>
		private void GetCurrentUser(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            // Wraps session.GetUser. With no session the failed callback receives a null session
            // and the synthetic BusinessSessionNotFound error; the wrappers further down follow
            // this same pattern.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUser(requestTime, onCompleted, onFailed);
        }

		/// <summary>
		/// Update user`s profile.
		/// </summary>
		/// <param name="newName">New name.</param>
		/// <param name="onCompleted">Completed callback.</param>
		/// <param name="onFailed">Failed callback.</param>
		public void PatchUser(string newName, string email, string summary, string title, System.Action onCompleted, Action<ErrorResponse> onFailed)
        {
            Debug.Log($"[VRMeetingVFBCommunityManager][PatchUserName]");
            // Adapts the session callbacks to plain actions and fires
            // FriendGraphCurrentUserDataChanged on success. Me is not refreshed here, so it shows
            // the new values only after a later RetrieveCurrentUser.
            PatchUser(newName, email, summary, title, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, userStatus) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][PatchUserName][onPatchUserNameCompleted]");
                EventBus.TriggerEvent(new FriendGraphCurrentUserDataChanged());
                onCompleted?.Invoke();
            }, (session, requestTime, errorResponse) => {
                Debug.LogError($"[VRMeetingVFBCommunityManager][PatchUserName][onPatchUserNameFailed]");
                onFailed?.Invoke(errorResponse);
            });
        }

        private void PatchUser(string newName, string email, string summary, string title, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            // Session-level profile update with the four fields passed through unchanged; null
            // session becomes the synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.PatchUser(newName, email, summary, title, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Retrieve ALTATRO org members.
        /// </summary>
        public void RetrieveOrgMembers(string orgId, Action<List<IBusinessUser>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Members from every page accumulate in this list, which the local completion function
            // captures across all page requests.
            var orgMembers = new List<IBusinessUser>();
            Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers] From 0, size {retrieveDataNumberPerRequest}");
            // fgm is null before Init; the caller then gets the synthetic session error instead of
            // a request.
            if (fgm == null)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers] FriendGraphManager instance is null.");
                onFailed?.Invoke(CreateSessionErrorResponse());
                return;
            }

            // Starts at offset 0 with 50 per page; the completion function requests each next page
            // itself, so the whole walk is a chain of callbacks.
            GetOrgMembers(orgId, 0, retrieveDataNumberPerRequest, serviceName, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetOrgMembersCompleted, onGetOrgMembersFailed);

            void onGetOrgMembersCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                // A null page ends the walk early and reports what was collected so far as
                // success, without head icons.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onCompleted] Null data.");
                    onCompleted?.Invoke(orgMembers);
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onCompleted] From {response.From} size {response.Size} total {response.Total} Data size {response.Data.Count}");
                foreach (IBusinessUser member in response.Data)
                {
                    FriendGraph.Model.UserRelationship userRelationship = new FriendGraph.Model.UserRelationship();
                    // Each member is copied into a UserRelationship model through a JSON round
                    // trip before it is stored.
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(member, true), userRelationship);
                    orgMembers.Add(userRelationship);
                }

                // Paging rule used by every paged call here: request again from From + Size while
                // that sum does not exceed Total. With Total 120 and size 50, pages start at 0, 50
                // and 100; after the third, 150 > 120 ends it. With Total 100, the page from 50
                // gives 100 <= 100, so one more request starts at 100.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    // The next page reuses the size the server reported and the original
                    // requestTime.
                    GetOrgMembers(orgId, response.From + response.Size, response.Size, serviceName, requestTime, onGetOrgMembersCompleted, onGetOrgMembersFailed);
                }
                else
                {
                    OnRetrieveOrgMembersCompleted(orgMembers, onCompleted);
                }
            }

            void onGetOrgMembersFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onFailed]");
                // A failed page discards the members collected so far; only the error reaches the
                // caller.
                onFailed?.Invoke(errorResponse);
            }
        }

        public void GetOrgMembers(string orgId, int from, int size, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            // Single page of org members for the given service; RetrieveOrgMembers calls it once
            // per page.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetOrgMembers(orgId, from, size, service, requestTime, onCompleted, onFailed);
        }

        private void OnRetrieveOrgMembersCompleted(List<IBusinessUser> orgMembers, Action<List<IBusinessUser>> onCompleted)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onCompleted] No more data. Retrieve head icons.");
            // The first pass fills head icons from the avatar cache and collects the iris still
            // without one; only those iris are fetched, in one batch.
            List<string> noIconUrlUserIris = new List<string>();
            foreach (var member in orgMembers)
            {
                member.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.
                    GetUserAvatarHeadIconUrlByIri(member.Iri);
                if (string.IsNullOrEmpty(member.HeadIconDataUrl))
                {
                    noIconUrlUserIris.Add(member.Iri);
                }
            }
            if (noIconUrlUserIris.Count > 0)
            {
                // After the batch fetch only the listed members are re-read; a failed fetch still
                // completes with the members, some of them without icons.
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                {
                    foreach (var member in orgMembers)
                    {
                        if (noIconUrlUserIris.Contains(member.Iri))
                        {
                            member.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.
                                GetUserAvatarHeadIconUrlByIri(member.Iri);
                        }
                    }
                    onCompleted?.Invoke(orgMembers);
                },
                (string errString) => {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveOrgMembers][onCompleted] Failed to get head icon urls");
                    onCompleted?.Invoke(orgMembers);
                });
            }
            else
            {
                onCompleted?.Invoke(orgMembers);
            }
        }

        /// <summary>
        /// Get is user agree to use community service.
        /// </summary>
        public void GetIsUserAgreeUseCommunityService(System.Action completedCallback = null)
        {
            // With the bypass set, all four agreement flags become true without a request and the
            // callback runs at once.
            if (bypassLegalCheck)
            {
                hasGotUserAgreeUseCommunityService = true;
                isUserAgreeUseCommunityService = true;
                userHasSetAgreeUseCommunityService = true;
                isUserInSupportedCommunityServiceRegion = true;
                completedCallback?.Invoke();
                return;
            }
            // Cleared before the request so the guards in both callbacks accept exactly one
            // answer; whichever of success or failure arrives second is logged and ignored.
            hasGotUserAgreeUseCommunityService = false;
            GetIsusedCommunityService(System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, user) => 
                {
                    if (!hasGotUserAgreeUseCommunityService)
                    {
                        Debug.Log($"[VRMeetingVFBCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Used community service: {user.IsUsed}");
                        hasGotUserAgreeUseCommunityService = true;
                        userHasSetAgreeUseCommunityService = true;
                        isUserInSupportedCommunityServiceRegion = true;
                        // A successful read sets the answered, set and region flags to true and
                        // takes the agreement itself from IsUsed.
                        isUserAgreeUseCommunityService = user.IsUsed;
                        completedCallback?.Invoke();
                    }
                    else
                    {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Failed callback or time out callback has been called.");
                    }
                }, 
                (session, requestTime, errorResponse) => {
                    if (!hasGotUserAgreeUseCommunityService)
                    {
                        Debug.Log($"[VRMeetingVFBCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] {errorResponse.Code} {errorResponse.Msg}");
                        hasGotUserAgreeUseCommunityService = true;
                        isUserAgreeUseCommunityService = false;
                        // Code 204 sets userHasSet false and region true; 403 sets both false. Any
                        // other code changes only the answered and agreement flags, leaving the
                        // other two from earlier calls.
                        if (errorResponse.Code == "204")
                        {
                            userHasSetAgreeUseCommunityService = false;
                            isUserInSupportedCommunityServiceRegion = true;
                        }
                        else if (errorResponse.Code == "403")
                        {
                            userHasSetAgreeUseCommunityService = false;
                            isUserInSupportedCommunityServiceRegion = false;
                        }
                        // completedCallback runs on success and on failure alike, so callers read
                        // the four flags to learn the outcome.
                        completedCallback?.Invoke();
                    }
                    else
                    {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] Completed callback or time out callback has been called.");
                    }
                }
            );
        }

        private void GetIsusedCommunityService(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            // Session-level read of the stored agreement; null session becomes the synthetic
            // error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetIsusedCommunityService(requestTime, onCompleted, onFailed);
        }

        public void SetIsUserAgreeUseCommunityService(bool use, Action<bool> successCallback, Action<int, string, string> failedCallback)
        {
            // On success the set flag becomes true and the agreement follows the server's IsUsed
            // value; the answered and region flags are left as they are.
            SetIsusedCommunityService(use, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, user) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][SetIsUserAgreeUseCommunityService][OnSetIsUseCommunityServiceCompleted] Used community service: {user.IsUsed}");
                userHasSetAgreeUseCommunityService = true;
                isUserAgreeUseCommunityService = user.IsUsed;
                successCallback?.Invoke(isUserAgreeUseCommunityService);
            }, (session, requestTime, errorResponse) => {
                Debug.LogError($"[VRMeetingVFBCommunityManager][SetIsUserAgreeUseCommunityService][OnSetIsUseCommunityServiceFailed] {errorResponse.Code} {errorResponse.Msg}");
                // Failure passes the error type as an int together with code and message; no flags
                // change.
                failedCallback?.Invoke((int)errorResponse.errorType, errorResponse.Code, errorResponse.Msg);
            });
        }

        public void SetIsusedCommunityService(bool isused, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            // Session-level write of the agreement; null session becomes the synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetIsusedCommunityService(isused, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Gets the users info list with avatar icon url. 
        /// The url data will be cached locally.
        /// </summary>
        /// <param name="users">Request user list.</param>
        /// <param name="service">Service name. E.g. "vfb".</param>
        /// <param name="onCompleted">Completed callback, called when it succeed to get user icon url list.</param>
        /// <param name="onFailed">Failed callback, called when it fail to get user icon url list.</param>
        public void GetUsersInfoListWithAvatarIconUrl(IUser[] users, string service, Action<List<FriendGraph.Model.UserProfile>> onCompleted, Action<ErrorResponse> onFailed)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][GetUsersInfoListWithAvatarIconUrl]");
            // Each returned user is copied into a UserProfile through JSON. A profile needs both a
            // head icon and a snapshot URL, so missing either one queues the iri for the batch
            // fetch.
            GetUsersInfoList(users, service, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlCompleted] Total {response.Total}");
                var usersInfoList = new List<FriendGraph.Model.UserProfile>();
                foreach (IBusinessUser user in response.Data)
                {
                    FriendGraph.Model.UserProfile communityUserStatus = new FriendGraph.Model.UserProfile();
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(user, true), communityUserStatus);
                    usersInfoList.Add(communityUserStatus);
                }

                List<string> noIconUrlUserIris = new List<string>();
                foreach (var user in usersInfoList)
                {
                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                    user.SnapshotDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(user.Iri);
                    if (string.IsNullOrEmpty(user.HeadIconDataUrl) || string.IsNullOrEmpty(user.SnapshotDataUrl))
                    {
                        noIconUrlUserIris.Add(user.Iri);
                    }
                }
                // After the batch fetch both URLs are re-read for the queued users only; a failed
                // fetch still returns the list with the URLs it had.
                if (noIconUrlUserIris.Count > 0)
                {
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                    {
                        foreach (var user in usersInfoList)
                        {
                            if (noIconUrlUserIris.Contains(user.Iri))
                            {
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                user.SnapshotDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(user.Iri);
                            }
                        }
                        onCompleted?.Invoke(usersInfoList);
                    },
                    (string errString) => {
                        Debug.LogError("[VRMeetingVFBCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(usersInfoList);
                    });
                }
                else
                {
                    onCompleted?.Invoke(usersInfoList);
                }

            }, (session, requestTime, errorResponse) => {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetUsersInfoListWithAvatarIconUrl][onGetUsersInfoListWithAvatarIconUrlFailed] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
                // Request failures reach the caller as the SDK error response; avatar failures
                // never do.
                onFailed?.Invoke(errorResponse);
            });
        }

        public void GetUsersInfoList(IUser[] users, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            // Single request for several users' info; null session becomes the synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUsersInfoList(users, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Set user notify setting.
        /// </summary>
        public void UpdateAllowMessageNotificationSetting(bool allow)
        {
            Debug.Log($"[VRMeetingVFBCommunityManager][UpdateAllowMessageNotificationSetting] Set to {allow}");
            // Both outcomes are only logged. Neither function touches Me, so the value set through
            // MessageNotificationSetting stays as it was set.
            SetMessageNotification(allow, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateAllowMessageNotificationSettingCompleted, onUpdateAllowMessageNotificationSettingFailed);

            void onUpdateAllowMessageNotificationSettingCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUserStatus resp)
            {
                Debug.Log($"[VRMeetingVFBCommunityManager][UpdateAllowMessageNotificationSetting][onUpdateAllowMessageNotificationSettingCompleted] Message notification: {resp.MessageNotification}");
            }

            void onUpdateAllowMessageNotificationSettingFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][UpdateAllowMessageNotificationSetting][onUpdateAllowMessageNotificationSettingFailed] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }

        private void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            // Session-level write of the message notification flag; null session becomes the
            // synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetMessageNotification(messageNotification, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Retrieve chats.
        /// </summary>
        public void RetrieveChats(Action<List<IBusinessChat>> onCompleted, Action<ErrorResponse> onFailed)
        {
            if (!HasGotUserAgreeUseCommunityService || !UserHasSetAgreeUseCommunityService || !IsUserAgreeUseCommunityService)
            {
                if (!HasGotUserAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveChats] Has not retrieved user agreement data of community service.");
                }
                if (!UserHasSetAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveChats] User has not set agreement data.");
                }
                if (!IsUserAgreeUseCommunityService)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][RetrieveChats] User does not agree to use Chat.");
                }
            }
            // Clearing the staging list starts a fresh pass; pages are appended until the last
            // one, then OnRetrieveChatsCompleted takes over.
            updatedChatsList.Clear();
            Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveChats] From 0, size {retrieveDataNumberPerRequest}");
            GetChats(0, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetChatsCompleted, onGetChatsFailed);

            void onGetChatsCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                // A null page fails the whole pass with the synthetic session error, and chatsList
                // keeps its previous contents.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] Null data.");
                    onFailed?.Invoke(CreateSessionErrorResponse());
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] From {response.From} size {response.Size} total {response.Total}");
                updatedChatsList.AddRange(response.Data);

                // Same From + Size <= Total paging rule as the other paged fetches; the next page
                // uses the size the server reported.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetChats(response.From + response.Size, response.Size, requestTime, onGetChatsCompleted, onGetChatsFailed);
                }
                else
                {
                    OnRetrieveChatsCompleted(onCompleted);
                }
            }

            void onGetChatsFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveChats][onFailed]");
                // A failed page also leaves chatsList untouched; the partially filled staging list
                // is cleared on the next call.
                onFailed?.Invoke(errorResponse);
            }
        }

        public void GetChats(int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            // Single page of the user's chats; both RetrieveChats and GetChat page through this
            // wrapper.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetChats(from, size, requestTime, onCompleted, onFailed);
        }

        private void OnRetrieveChatsCompleted(Action<List<IBusinessChat>> onCompleted)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] No more data.");
            // The timestamp is taken when paging ends, before head icons arrive and before
            // chatsList is replaced.
            lastRetrieveChatsTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            List<string> noIconUrlUserIris = new List<string>();
            // Member head icons come from the avatar cache; any missing iri joins a single batch
            // fetch for the whole pass.
            foreach (var chat in updatedChatsList)
            {
                foreach (var user in chat.Member.Data)
                {
                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                    if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                    {
                        noIconUrlUserIris.Add(user.Iri);
                    }
                }
            }
            if (noIconUrlUserIris.Count > 0)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] Get user head icons");
                // Success re-reads icons for all members; failure applies the list without them.
                // Either way ApplyUpdatedChatsList runs exactly once.
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                {
                    OnRetrieveHeadIconCompleted(onCompleted);
                },
                (string errString) => {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveChats][onSearchUsersCompleted] Failed to get head icon urls");
                    ApplyUpdatedChatsList(onCompleted);
                });
            }
            else
            {
                Debug.Log("[VRMeetingVFBCommunityManager][RetrieveChats][onCompleted] No need to get user head icons");
                ApplyUpdatedChatsList(onCompleted);
            }
        }

        private void OnRetrieveHeadIconCompleted(Action<List<IBusinessChat>> onCompleted)
        {
            // Re-reads every member's head icon from the now-filled cache before the list is
            // applied.
            foreach (var chat in updatedChatsList)
            {
                foreach (var user in chat.Member.Data)
                {
                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri); 
                }
            }
            ApplyUpdatedChatsList(onCompleted);
        }

        private void ApplyUpdatedChatsList(Action<List<IBusinessChat>> onCompleted)
        {
            // Diffs the old and new lists with the chats' default equality. Example: old {A, B}
            // and new {B, C} give removed {A} and new {C}.
            var removedLoneChats = chatsList.Except(updatedChatsList).ToList();
            var newLoneChats = updatedChatsList.Except(chatsList).ToList();
            // chatsList gets its own copy, so the next RetrieveChats clearing updatedChatsList
            // leaves it intact.
            chatsList = new List<IBusinessChat>(updatedChatsList);
            // The callback receives the staging list itself, which the next RetrieveChats call
            // clears.
            onCompleted?.Invoke(updatedChatsList);
            // Pending unread iris are dropped because the fresh chats carry their own unread
            // counts, which HasUnreadChat checks once the pending list is empty.
            unHandleChatNotesNotificationList.Clear();
            // Listeners receive only the diff, not the full list; an unchanged chat appears in
            // neither list.
            EventBus.TriggerEvent(new BusinessCommunityChatsChanged(removedLoneChats, newLoneChats));
        }

        /// <summary>
        /// Retrieve muted chats.
        /// </summary>
        public void RetrieveMutedChats(int from, int size, bool isRetrieveAll, long appRequestTime, Action<List<FriendGraph.Model.Chat>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Muted chats are converted to FriendGraph.Model.Chat through JSON, unlike
            // RetrieveChats, which keeps the SDK objects.
            var muteChats = new List<FriendGraph.Model.Chat>();
            Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveMutedChats] From {from}, size {size}, retrieve all {isRetrieveAll}");
            GetMutedChats(from, size, appRequestTime, onGetMutedChatsCompleted, onGetMutedChatsFailed);

            void onGetMutedChatsCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                // A null page reports what was collected so far as success, without head icons.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] Null data.");
                    onCompleted?.Invoke(muteChats);
                    return;
                }
                foreach (var chat in response.Data)
                {
                    string chatJson = JsonUtility.ToJson(chat, true);
                    FriendGraph.Model.Chat model = new FriendGraph.Model.Chat();
                    JsonUtility.FromJsonOverwrite(chatJson, model);
                    muteChats.Add(model);
                }

                // Without isRetrieveAll only the requested page is returned. With it, pages are
                // walked with the caller's size and the original appRequestTime until From + Size
                // exceeds Total.
                if (isRetrieveAll)
                {
                    if (response.From + response.Size <= response.Total)
                    {
                        Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] Should retrieve more data from {response.From + response.Size}, size {size}, total {response.Total}.");
                        GetMutedChats(response.From + response.Size, size, appRequestTime, onGetMutedChatsCompleted, onGetMutedChatsFailed);
                    }
                    else
                    {
                        Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] No more data. Total {response.Total}.");
                        onRetrieveMutedChatsFinished();
                    }
                }
                else
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] Return data from {from}, size {size}, total {response.Total}.");
                    onRetrieveMutedChatsFinished();
                }
            }

            void onRetrieveMutedChatsFinished()
            {
                // Icons are filled from the cache across all members of all muted chats; missing
                // iris are collected for one batch fetch.
                List<string> noIconUrlUserIris = new List<string>();
                foreach (var chat in muteChats)
                {
                    foreach (var user in chat.Member.Data)
                    {
                        user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                        if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                        {
                            noIconUrlUserIris.Add(user.Iri);
                        }
                    }
                }
                if (noIconUrlUserIris.Count > 0)
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] Get user head icons");
                    // Success re-reads icons for every member of every muted chat; failure still
                    // returns the chats.
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                    {
                        foreach (var chat in muteChats)
                        {
                            foreach (var user in chat.Member.Data)
                            {
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                            }
                        }
                        onCompleted?.Invoke(muteChats);
                    }, (string errString) => {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] Failed to get head icon urls");
                        onCompleted?.Invoke(muteChats);
                    });
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][RetrieveMutedChats][Completed] No need to get user head icons");
                    onCompleted?.Invoke(muteChats);
                }
            }

            void onGetMutedChatsFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][RetrieveMutedChats][Failed] Code: {errorResponse.Code}, Message: {errorResponse.Msg}");
                onFailed?.Invoke(errorResponse);
            }
        }

        public void GetMutedChats(int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            // Single page of muted chats; RetrieveMutedChats calls it once per page.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetMutedChats(from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Gets chat notes.
        /// </summary>
        public void GetChatNotes(string targetChatIri, Action<long, List<IBusinessNote>> onComplete, FailedCallback onFailed)
        {
            // Notes from all pages of one chat accumulate here; onComplete gets the requestTime
            // reported with the last page.
            var notesList = new List<IBusinessNote>();
            int from = 0;
            Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotes] From {from}, size {retrieveDataNumberPerRequest}");
            GetNotesWithIri(targetChatIri, from, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetNotesCompleted, onGetNotesFailed);

            void onGetNotesCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessNotes response)
            {
                // A null page returns without calling either callback.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][GetChatNotes][onGetNotesCompleted] Null data.");
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotes][onGetNotesCompleted] From {response.From} size {response.Size} total {response.Total}");
                notesList.AddRange(response.Data);

                // Same From + Size <= Total rule; each next page uses the size from the response.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotes][onGetNotesCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onGetNotesFailed);
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][GetChatNotes][onGetNotesCompleted] No more data.");
                    onComplete?.Invoke(requestTime, notesList);
                }
            }

            void onGetNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetChatNotes][onFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }
        }

        /// <summary>
        /// Gets chat notes with iri.
        /// </summary>
        public void GetChatNotesWithIri(string targetChatIri, string targetNoteIri, Action<long, List<IBusinessNote>> onComplete, FailedCallback onFailed)
        {
            // Pages notes until the target note iri appears in the notes collected so far, the
            // pages run out, or targetNoteIri is the empty string, which stops after the first
            // page.
            var notesList = new List<IBusinessNote>();
            int from = 0;
            bool isFindTargetNote = false;
            Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotesWithIri] From {from}, size {retrieveDataNumberPerRequest}");
            GetNotesWithIri(targetChatIri, from, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetNotesCompleted, onGetNotesFailed);

            void onGetNotesCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessNotes response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][GetChatNotesWithIri][onGetNotesCompleted] Null data.");
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotesWithIri][onGetNotesCompleted] From {response.From} size {response.Size} total {response.Total}");
                notesList.AddRange(response.Data);
                // The search covers all collected notes, so a match on any earlier page also stops
                // paging.
                IBusinessNote tmp = notesList.Find((IBusinessNote x) => { return x.Iri == targetNoteIri; });
                if (tmp != null)
                {
                    isFindTargetNote = true;
                }

                // Example with Total 200 and 50 per page: a target on the second page stops after
                // the request from offset 50. A null targetNoteIri does not equal the empty
                // string, so without a match it pages to the end.
                if (response.From + response.Size <= response.Total && isFindTargetNote == false && targetNoteIri != "")
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][GetChatNotesWithIri][onCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onGetNotesFailed);
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][GetChatNotesWithIri][onCompleted] No more data.");
                    onComplete?.Invoke(requestTime, notesList);
                }
            }

            void onGetNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetChatNotesWithIri][onFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }
        }

        public void GetNotesWithIri(string targetActorIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            // Single page of notes for an actor iri; both paged note helpers above call it
            // repeatedly.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetNotesWithIri(targetActorIri, from, size, requestTime, onCompleted, onFailed);
        }

        public void GetNotesAfterNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            // Page of notes positioned relative to targetNoteIri; no paging loop is built around
            // it in this class.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetNotesAfterNote(targetActorIri, targetNoteIri, from, size, requestTime, onCompleted, onFailed);
        }

        public void GetNotesBeforeNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {
            // Counterpart of GetNotesAfterNote for the other direction; also a single request.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetNotesBeforeNote(targetActorIri, targetNoteIri, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Hide chat.
        /// </summary>
        public void HideChat(string chatIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // The local removal and event below run right after the request is sent, without
            // waiting for the server result; onCompleted and onFailed only report the server
            // outcome.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.HideChat(chatIri, requestTime, onCompleted, onFailed);

            // If no chat matches, Find yields null, Remove does nothing and the event carries a
            // list with a null entry.
            var chat = chatsList.Find(x => x.TargetIri == chatIri);
            chatsList.Remove(chat);
            // Counts as a chat list change, so LastRetrieveChatsTime moves forward.
            lastRetrieveChatsTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            EventBus.TriggerEvent(new BusinessCommunityChatsChanged(new List<IBusinessChat>() { chat }, new List<IBusinessChat>()));
        }

        /// <summary>
        /// Mute chat.
        /// </summary>
        public void MuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Server-side mute only; no local state changes here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.MuteChat(targetActorIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Unmute chat.
        /// </summary>
        public void UnmuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Server-side unmute only; no local state changes here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.UnmuteChat(targetActorIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Delete note.
        /// </summary>
        public void DeleteNote(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Deletes a note by iri on the server; no local list changes here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.DeleteNote(targetActorIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Gets all group chat members.
        /// </summary>
        public void GetGroupChatAllMembers(IBusinessChat chat, Action<IBusinessChat, List<IBusinessUser>> onCompleted)
        {
            // Members from every page accumulate here. There is no failure callback: errors and
            // null pages both report the partial list through onCompleted.
            var userList = new List<IBusinessUser>();
            int from = 0;
            Debug.Log($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers] From {from}, size {retrieveDataNumberPerRequest}");
            GetGroupChatMembers(chat, from, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetGroupChatMembersCompleted, onGetGroupChatMembersFailed);

            void onGetGroupChatMembersCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] Null data.");
                    onCompleted?.Invoke(chat, userList);
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] From {response.From} size {response.Size} total {response.Total}");
                userList.AddRange(response.Data);

                // Same From + Size <= Total paging; the return keeps the icon step from running
                // before the last page.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetGroupChatMembers(chat, response.From + response.Size, response.Size, requestTime, onGetGroupChatMembersCompleted, onGetGroupChatMembersFailed);
                    return;
                }

                Debug.Log("[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] No more data.");
                List<string> noIconUrlUserIris = new List<string>();
                foreach (var user in userList)
                {
                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                    if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                    {
                        noIconUrlUserIris.Add(user.Iri);
                    }
                }
                if (noIconUrlUserIris.Count > 0)
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] Get user head icons");
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                    {
                        // After a batch fetch every member's icon is re-read, not only the missing
                        // ones.
                        foreach (var user in userList)
                        {
                            user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                        }
                        onCompleted?.Invoke(chat, userList);
                    }, 
                    (string errString) => {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(chat, userList);
                    });
                }
                else
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersCompleted] No need to get user head icons");
                    onCompleted?.Invoke(chat, userList);
                }
            }

            void onGetGroupChatMembersFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetGroupChatAllMembers][onGetGroupChatMembersFailed]");
                // A failed page still completes with the chat and the members collected so far.
                onCompleted?.Invoke(chat, userList);
            }
        }

        public void GetGroupChatMembers(IBusinessChat chat, int from, int size, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            // Single page of a group chat's members; GetGroupChatAllMembers calls it once per
            // page.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetGroupChatMembers(chat, from, size, requestTime, onCompleted, onFailed);
        }

        public void LeaveGroupChat(IBusinessChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // chatsList is not changed here; the Leave branch of ProcessChatNotification reports
            // the removal when that notification arrives.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.LeaveGroupChat(chat, requestTime, onCompleted, onFailed);
        }

        public void CreateGroupChat(string name, string summary, IUser[] users, string orgId, bool isSession, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            // Name, summary, members, orgId and isSession go to the SDK as given; the new chat is
            // not added to chatsList here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.CreateGroupChat(name, summary, users, orgId, isSession, requestTime, onCompleted, onFailed);
        }

        public void EditGroupChatProfile(string name, string summary, IBusinessChat chat, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            // Calls the same session.PatchChat as PatchChat below, so both methods send the same
            // request.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.PatchChat(name, summary, chat, requestTime, onCompleted, onFailed);
        }

        public void PatchChat(string name, string summary, IBusinessChat chat, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            // Profile edit for an existing chat; chatsList is not updated here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.PatchChat(name, summary, chat, requestTime, onCompleted, onFailed);
        }

        public void AddGroupChatMembers(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            // Adds members to the group iri; local chat data changes only through later
            // notifications.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.AddGroupChatMembers(targetGroupIri, users, requestTime, onCompleted, onFailed);
        }

        public void RemoveGroupChatMember(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            // Member removal goes through session.RemoveFriendGroupMembers with the group iri.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.RemoveFriendGroupMembers(targetGroupIri, users, requestTime, onCompleted, onFailed);
        }

        public void CreateNote(string targetIri, string msg, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // No local note list is kept here; new notes reach the app through the NoteUpdate
            // notification path.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.CreateNote(targetIri, msg, requestTime, onCompleted, onFailed);
        }

        public void ReadNote(string targetIri, IBusinessNote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Marks a note read on the server; the pending unread iri list is cleared separately
            // through AddressbookReadNoteCompleteEvent.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.ReadNote(targetIri, note, requestTime, onCompleted, onFailed);
        }

        public void SendHeartBeat(string service, long requestTime, CompletedCallback<IUserHeartBeatStatus> onCompleted, FailedCallback onFailed)
        {
            // Used by the heartbeat loop with serviceName; null session becomes the synthetic
            // error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SendHeartBeat(service, requestTime, onCompleted, onFailed);
        }

        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            // Batch presence lookup for several users; nothing is cached here.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUsersOnlineLocationsAndStatuses(users, service, requestTime, onCompleted, onFailed);
        }

        public void SetUserOnlineLocationAndStatus(string onlineLocation, string onlineStatus, string onlineLocationUrl, string service, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Shared by UpdateMyStatusAndLocation and SetStatusOffline; in both, the location and
            // its URL are the same room token.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetUserOnlineLocationAndStatus(onlineLocation, onlineStatus, onlineLocationUrl, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Search users.
        /// </summary>
        public void SearchUsers(string keyword, string orgId, string[] targetUserIriList, Action<List<IBusinessUser>> onCompleted, Action<ErrorResponse> onFailed, string service = serviceName)
        {
            // Results accumulate across pages. On failure or a null page, onCompleted still fires
            // with the partial list and onFailed is never called.
            var userList = new List<IBusinessUser>();
            Debug.Log("[VRMeetingVFBCommunityManager][SearchUsers]");
            // The first page request passes the service argument, which defaults to serviceName.
            SearchUsers(keyword, orgId, targetUserIriList, 0, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onSearchUsersCompleted, onSearchUsersFailed, service);

            void onSearchUsersCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersCompleted] Null data.");
                    onCompleted?.Invoke(userList);
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersCompleted] From {response.From} size {response.Size} total {response.Total}");
                userList.AddRange(response.Data);
                // Same From + Size <= Total paging; the return keeps the icon step from running
                // before the last page.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    SearchUsers(keyword, orgId, targetUserIriList, response.From + response.Size, response.Size, requestTime, onSearchUsersCompleted, onSearchUsersFailed);
                    return;
                }

                Debug.Log($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersCompleted] No more data. Retrieve head icons.");
                List<string> noIconUrlUserIris = new List<string>();
                foreach (var user in userList)
                {
                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                    if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                    {
                        noIconUrlUserIris.Add(user.Iri);
                    }
                }
                // Only the users without a cached icon are fetched and re-read; a failed fetch
                // still returns the list.
                if (noIconUrlUserIris.Count > 0)
                {
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                    {
                        foreach (var user in userList)
                        {
                            if (noIconUrlUserIris.Contains(user.Iri))
                            {
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                            }
                        }
                        onCompleted?.Invoke(userList);
                    },
                    (string errString) => {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(userList);
                    });
                }
                else
                {
                    onCompleted?.Invoke(userList);
                }
            }

            void onSearchUsersFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][SearchUsers][onSearchUsersFailed]");
                onCompleted?.Invoke(userList);
            }
        }

        /// <summary>
        /// The SDK call takes from and size before orgId and targetUserIriList, a different
        /// argument order from this method's own.
        /// </summary>
        public void SearchUsers(string keyword, string orgId, string[] targetUserIriList, int from, int size, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SearchUsers(keyword, from, size, orgId, targetUserIriList, requestTime, onCompleted, onFailed, service);
        }

        public void SearchGroupChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {

        }

        public void SearchNotesContent(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {

        }

        /// <summary>
        /// Search group chats.
        /// </summary>
        public void SearchGroupChats(string keyword, Action<List<IBusinessChat>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Same accumulate-and-page pattern as SearchUsers; icons are filled through
            // ProcessChatListHeadIconUrl, whose failure still delivers the list.
            var chatList = new List<IBusinessChat>();
            Debug.Log("[VRMeetingVFBCommunityManager][SearchGroupChats]");
            SearchGroupChats(keyword, 0, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onSearchGroupChatsCompleted, onSearchGroupChatsFailed);

            void onSearchGroupChatsCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsCompleted] Null data.");
                    onCompleted?.Invoke(chatList);
                    return;
                }

                Debug.Log($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsCompleted] From {response.From} size {response.Size} total {response.Total}");
                chatList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    SearchGroupChats(keyword, response.From + response.Size, response.Size, requestTime, onSearchGroupChatsCompleted, onSearchGroupChatsFailed);
                }
                else
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsCompleted] No more data. Retrieve head icons.");
                    ProcessChatListHeadIconUrl(chatList, () => {
                        onCompleted?.Invoke(chatList);
                    }, (string errString) => {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(chatList);
                    });
                }
            }

            void onSearchGroupChatsFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupChatsFailed]");
                // Failures report the partial list through onCompleted; onFailed is never called.
                onCompleted?.Invoke(chatList);
            }
        }

        public void SearchGroupChats(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            // Single page of group chat search results; null session becomes the synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SearchGroupChats(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Search notes
        /// </summary>
        public void SearchNotes(string keyword, Action<List<IBusinessChat>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Note search returns chats, so the result is a chat list with member icons rather
            // than notes.
            var chatList = new List<IBusinessChat>();
            Debug.Log("[VRMeetingVFBCommunityManager][SearchNotes]");
            SearchNotes(keyword, 0, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onSearchNotesCompleted, onSearchNotesFailed);

            void onSearchNotesCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesCompleted] Null data.");
                    onCompleted?.Invoke(chatList);
                    return;
                }

                Debug.Log($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesCompleted] From {response.From} size {response.Size} total {response.Total}");
                chatList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    SearchNotes(keyword, response.From + response.Size, response.Size, requestTime, onSearchNotesCompleted, onSearchNotesFailed);
                }
                else
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesCompleted] No more data. Retrieve head icons.");
                    ProcessChatListHeadIconUrl(chatList, () => {
                        onCompleted?.Invoke(chatList);
                    }, (string errString) => {
                        Debug.LogError($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(chatList);
                    });
                }
            }

            void onSearchNotesFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][SearchNotes][onSearchNotesFailed]");
                // Failures report the partial list through onCompleted; onFailed is never called.
                onCompleted?.Invoke(chatList);
            }
        }

        public void SearchNotes(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            // Single page of note search results typed as chats; null session becomes the
            // synthetic error.
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SearchNotes(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        private void ProcessChatListHeadIconUrl(List<IBusinessChat> chatList, Action onCompleted = null, Action<string> onFailed = null)
        {
            // Fills each member's head icon from the cache across all chats. Missing iris are
            // fetched in one batch; a member in several chats is queued once per appearance.
            List<string> noIconUrlUserIris = new List<string>();
            foreach (IBusinessChat chat in chatList)
            {
                foreach (IBusinessUser info in chat.Member.Data)
                {
                    info.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(info.Iri);
                    if (string.IsNullOrEmpty(info.HeadIconDataUrl))
                    {
                        noIconUrlUserIris.Add(info.Iri);
                    }
                }
            }
            if (noIconUrlUserIris.Count > 0)
            {
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                {
                    foreach (var chat in chatList)
                    {
                        foreach (var user in chat.Member.Data)
                        {
                            if (noIconUrlUserIris.Contains(user.Iri))
                            {
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                            }
                        }
                    }
                    onCompleted?.Invoke();
                },
                (string errString) => {
                    // onFailed receives the avatar manager's error string; icons stay empty for
                    // the members that were missing.
                    onFailed?.Invoke(errString);
                });
            }
            else
            {
                onCompleted?.Invoke();
            }
        }

        /// <summary>
        /// Has unread chat.
        /// </summary>
        public bool HasUnreadChat()
        {
            // Pending iris from incoming notes are checked first, since they can exist before
            // chatsList is refreshed with new unread counts.
            if (unHandleChatNotesNotificationList.Count > 0)
            {
                return true;
            }
            // Otherwise any chat in the last applied list with a positive UnreadCount makes the
            // result true.
            foreach (var chat in chatsList)
            {
                if (chat.ReadStatus.UnreadCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public IBusinessChat GetChatByIri(string targetIri)
        {
            // Searches only the local list and returns null when the chat is not there; GetChat is
            // the method that asks the server.
            foreach(var chat in chatsList) {
                if (chat.TargetIri == targetIri)
                {
                    return chat;
                }
            }
            return null;
        }

        /// <summary>
        /// Update current user`s status and location.
        /// </summary>
        private void UpdateMyStatusAndLocation()
        {
            Debug.Log("[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation]");
            // Status and location are read from the app's own data managers at call time.
            string status = GetCurrentStatus();
            string location = GetCurrentLocation();
            // Me is updated before the empty checks, so it shows the new values even when nothing
            // is sent.
            me.OnlineStatus = status;
            me.OnlineLocation = location;
            string locationUrl = GetCurrentLocationUrl();
            long requestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

            Debug.Log($"[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation] Status: {status}, location: {location}, location url: {locationUrl}, time: {requestTime}.");
            // Location comes from the room token; outside a non-personal room it is empty and no
            // update is sent.
            if (string.IsNullOrEmpty(location))
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation] location is empty. Do not update.");
                return;
            }
            if (string.IsNullOrEmpty(status))
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation] status is empty. Do not update.");
                return;
            }

            // Both outcomes are only logged; there is no retry.
            SetUserOnlineLocationAndStatus(location, status, locationUrl, serviceName, requestTime, (session, requestTime) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation] Update status success ({requestTime}).");
            }, (session, requestTime, errorResponse) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][UpdateMyStatusAndLocation]Update status failed ({requestTime}). Error: {errorResponse.Msg}");
            });
        }

        private string GetCurrentStatus()
        {
            string status = "";
            // Be-right-back mode overrides the user's own status value.
            if (VRMeetingDataManager.instance.UsersData.Me.IsBRBMode)
            {
                status = UserStatusUtils.GetStatusString(VRMeeting.Users.UserStatus.BeRightBack);
            }
            else
            {
                status = UserStatusUtils.GetStatusString(VRMeetingDataManager.instance.UsersData.Me.Status);
            }
            Debug.Log($"[VRMeetingVFBCommunityManager][GetCurrentStatus] Status string: {status}");
            return status;
        }

        private string GetCurrentLocation()
        {
            // Location and location URL are the same value, the current room token.
            return GetCurrentLocationUrl();
        }

        private string GetCurrentLocationUrl()
        {
            // Returns the room token only in a non-personal room; a personal office, missing
            // session data or no data manager all give an empty string.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                if (!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    Debug.Log("[VRMeetingVFBCommunityManager][GetCurrentLocationUrl] In space: " + SyncStringUtils.GetHideString(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token));
                    return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                }
            }
            return string.Empty;
        }

        public void SetStatusOffline()
        {
            Debug.Log("[VRMeetingVFBCommunityManager][SetStatusOffline]");
            // Unlike UpdateMyStatusAndLocation there is no empty-location check, so offline is
            // sent even from a personal office with an empty location.
            var session = TryGetBusinessFriendGraphSession();
            if (!isInit || session == null)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][SetStatusOffline] Business friend graph session is null.");
                return;
            }
            string status = UserStatusUtils.GetStatusString(VRMeeting.Users.UserStatus.Offline);
            string location = GetCurrentLocation();
            me.OnlineStatus = status;
            me.OnlineLocation = location;
            string locationUrl = GetCurrentLocationUrl();
            long requestTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

            Debug.Log($"[VRMeetingVFBCommunityManager][SetStatusOffline] Status {status}, location url: {locationUrl}, time: {requestTime}.");
            SetUserOnlineLocationAndStatus(location, status, locationUrl, serviceName, requestTime, (session, requestTime) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][SetStatusOffline] Update status success ({requestTime}).");
            }, (session, requestTime, errorResponse) => {
                Debug.Log($"[VRMeetingVFBCommunityManager][SetStatusOffline] Update status failed ({requestTime}). Error: {errorResponse.Msg}");
            });
        }

        /// <summary>
        /// Create error response.
        /// </summary>
        private ErrorResponse CreateSessionErrorResponse()
        {
            // Builds an SDK-typed error whose code and message are both the
            // BusinessSessionNotFound name; it is also reused for null chat pages and for chats
            // GetChat cannot find.
            return new ErrorResponse()
            {
                errorType = ErrorResponse.ErrorType.SDK,
                Msg = SDKErrorCodes.BusinessSessionNotFound.ToString(),
                Code = SDKErrorCodes.BusinessSessionNotFound.ToString(),
            };
        }

        public string GetUserIriByBRARIBEXAccount(string account)
        {
            if (FriendGraphManager.Instance == null)
            {
                return "";
            }

            if (FriendGraphManager.Instance.Configs == null)
            {
                return "";
            }

            // Builds the user iri from the host chosen in Init: protocol, matching host, then
            // /users/ and the account. A missing manager or configs, or any other host type,
            // returns an empty string.
            if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.Production)
            {
                return Constants.HTTPS_PROTOCAL + Constants.CBS_PRO_HOST + "/users/" + account;
            }
            else if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.Stage)
            {
                return Constants.HTTPS_PROTOCAL + Constants.CBS_STG_HOST + "/users/" + account;
            }
            else if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.DEV)
            {
                return Constants.HTTPS_PROTOCAL + "community-dev.example/users/" + account;
            }
            else
            {
                return "";
            }
        }

        public string GetBRARIBEXAccountByIri(string userIri)
        {
            try
            {
                if (!string.IsNullOrEmpty(userIri))
                {
                    // Takes the last path segment, so an iri ending in /users/abc gives abc; with
                    // a trailing slash the segment keeps it (abc/). Null or empty input gives
                    // empty, and a string that does not parse as an absolute URI throws here and
                    // also gives empty.
                    var data = new Uri(userIri);
                    return data.Segments.Last();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetBRARIBEXAccountByIri] Exception: {ex.Message}");
                return string.Empty;
            }
            return string.Empty;
        }

        public bool IsNoteSendByMe(INote theNote)
        {
            // A null note or a note with no sender counts as not sent by this user.
            if (theNote != null && theNote.Sender != null && theNote.Sender.Iri == Me.Iri)
            {
                return true;
            }
            return false;
        }

        private void DoWebRequestWait(string method, string apiUrl, string jsonPost, bool jsonRes = false)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][DoWebRequestWait] Enter");
            // Builds a request with a buffer download handler and an optional JSON body, then adds
            // the access token as an AuthKey header. The disposing block ends the request when the
            // method returns.
            using (var webReq = new UnityWebRequest(apiUrl, method))
            {
                webReq.downloadHandler = new DownloadHandlerBuffer();

                if (!string.IsNullOrEmpty(jsonPost))
                {
                    // The body goes out as raw UTF-8 bytes with a JSON Content-Type header.
                    byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonPost);
                    webReq.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    webReq.SetRequestHeader("Content-Type", "application/json");
                }
                if (jsonRes)
                {
                    // The accept header is added only when the caller asks for a JSON response.
                    webReq.SetRequestHeader("accept", "application/json");
                }
                string authKey = SocialManager.instance.GetAccessToken();
                webReq.SetRequestHeader("AuthKey", authKey);
                
                try
                {
                    UnityWebRequestAsyncOperation async = webReq.SendWebRequest();
                    float t1 = Time.realtimeSinceStartup;
                    // The loop keeps the caller on this line until the request is done or 5
                    // seconds of real time have passed; only the response code is logged
                    // afterwards.
                    do
                    {
                        
                    } while (!async.isDone && Time.realtimeSinceStartup - t1 < 5.0f);
                    Debug.Log($"[VRMeetingVFBCommunityManager][DoWebRequestWait] res code: {webReq.responseCode}");
                }
                catch (Exception ex)
                {                    
                    Debug.LogError("[VRMeetingVFBCommunityManager][DoWebRequestWait] Got exception. \nurl: " + apiUrl +
                        "\nmethod: " + method + "\nMessage: " + ex.Message + "\nStackTrace:" + ex.StackTrace);
                }
            }
        }

        private string GetCommunityHost(BE_HostType hostType)
        {
            // Maps a host type to protocol plus host constant; any other type yields an empty
            // string, which SetMyStatusOfflineSync treats as failure.
            switch (hostType)
            {
                case BE_HostType.Production:
                    return Constants.HTTPS_PROTOCAL + Constants.CBS_PRO_HOST;
                case BE_HostType.Stage:
                    return Constants.HTTPS_PROTOCAL + Constants.CBS_STG_HOST;
                case BE_HostType.DEV:
                    return Constants.HTTPS_PROTOCAL + Constants.CBS_DEV_HOST;
                default:
                    return "";
            }
        }

        private void SetMyStatusOfflineSync()
        {
            // Posts the offline status straight to the status endpoint with a blocking wait
            // instead of going through the session.
            if (!isInit)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][SetMyStatusOfflineSync] Business friend graph not init.");
                return;
            }

            string communityBEHost = "";
            // Host choice repeats Init's rule: stage when forced, production otherwise.
            if (PDSSettingsUtils.ForceStageServerLocationConfig)
            {
                Debug.Log("[VRMeetingVFBCommunityManager][SetMyStatusOfflineSync] Force to use stage server.");
                communityBEHost = GetCommunityHost(BE_HostType.Stage);
            }
            else
            {
                communityBEHost = GetCommunityHost(BE_HostType.Production);
            }

            if (string.IsNullOrEmpty(communityBEHost))
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][SetMyStatusOfflineSync] Failed to get community BE host.");
                return;
            }

            string status = UserStatusUtils.GetStatusString(VRMeeting.Users.UserStatus.Offline);
            string location = GetCurrentLocation();
            // Me is marked offline locally before the request is sent.
            me.OnlineStatus = status;
            me.OnlineLocation = location;
            string locationUrl = GetCurrentLocationUrl();
            string apiUrl = communityBEHost + "/api/community-business/v1/status";
            // Newtonsoft serializes the anonymous object, so the JSON keys are exactly these
            // property names.
            string jsonPost = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                onlineLocation = location,
                onlineLocationUrl = locationUrl,
                onlineStatus = status,
                service = serviceName
            }, Newtonsoft.Json.Formatting.Indented);

            DoWebRequestWait("POST", apiUrl, jsonPost);
        }

        public bool IsUserMyFriend(string preferredName)
        {
            return true;
        }

        internal void CreateGroupChatMember(IBusinessChat theChat, IBusinessUser[] userRelationships, long requestTime, Action<BusinessFriendGraphSession, long, IGroupChatMemberResponse> onInvteUserToGroupSuccess, Action<BusinessFriendGraphSession, long, ErrorResponse> onInvteUserToGroupFail)
        {

        }

        public void ForceRetrieveAll()
        {

        }

        public IBusinessUser GetFriendByPreferredName(string preferredName)
        {
            return null;
        }

        /// <summary>
        /// Gets a chat by its iri, searching through all chat pages.
        /// </summary>
        public void GetChat(string targetIri, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            // Finds one chat by scanning the user's chat pages from offset 0. A chat at position
            // 120 needs three requests, from offsets 0, 50 and 100.
            Debug.Log("[VRMeetingVFBCommunityManager][GetChat] Target chat iri: " + targetIri);
            GetChats(0, retrieveDataNumberPerRequest, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetChatsCompleted, onGetChatsFailed);

            void onGetChatsCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessChats response)
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] Null data.");
                    onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] From {response.From} size {response.Size} total {response.Total}");
                foreach (var chat in response.Data)
                {
                    // The first chat with a matching TargetIri wins, and the scan stops there.
                    if (chat.TargetIri == targetIri)
                    {
                        Debug.Log("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] Found target chat.");
                        List<string> noIconUrlUserIris = new List<string>();
                        foreach (var user in chat.Member.Data)
                        {
                            user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                            if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                            {
                                noIconUrlUserIris.Add(user.Iri);
                            }
                        }
                        // Only members without a cached icon are fetched; a failed fetch still
                        // completes with the chat.
                        if (noIconUrlUserIris.Count > 0)
                        {
                            Debug.Log("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] Get user head icons");
                            VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris, () =>
                            {
                                foreach (var user in chat.Member.Data)
                                {
                                    if (noIconUrlUserIris.Contains(user.Iri))
                                    {
                                        user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                    }
                                }
                                onCompleted?.Invoke(session, requestTime, chat);
                            },
                            (string errString) => {
                                Debug.LogError("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] Failed to get head icon urls");
                                onCompleted?.Invoke(session, requestTime, chat);
                            });
                        }
                        else
                        {
                            Debug.Log("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] No need to get user head icons");
                            onCompleted?.Invoke(session, requestTime, chat);
                        }
                        return;
                    }
                }

                // Same From + Size <= Total rule; the next page uses the size from the response.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetChats(response.From + response.Size, response.Size, requestTime, onGetChatsCompleted, onGetChatsFailed);
                    return;
                }

                Debug.LogError("[VRMeetingVFBCommunityManager][GetChat][onGetChatsCompleted] No more data. Can not find target chat.");
                // Running out of pages reports the synthetic session error, the same one used when
                // no session exists.
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
            }

            void onGetChatsFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingVFBCommunityManager][GetChat][onGetChatsFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }
        }

        /// <summary>
        /// Gets a user's profile with avatar icon url.
        /// </summary>
        public void GetUserProfile(IBusinessUser user, long requestTime, CompletedCallback<IUserProfile> onCompleted, FailedCallback onFailed, string service = null)
        {
            Debug.Log("[VRMeetingVFBCommunityManager][GetUserProfile]");
            // Fetches info for one user and returns it as a UserProfile with head icon and
            // snapshot URLs.
            IUser[] users = new IUser[] { user };
            var session = TryGetBusinessFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUsersInfoList(users, service, requestTime, onGetUsersInfoListCompleted, onGetUsersInfoListFailed);

            void onGetUsersInfoListCompleted(BusinessFriendGraphSession session, long requestTime, IBusinessUsers response)
            {
                // An empty result still counts as success and delivers a blank UserProfile.
                if (response == null || response.Data.Count == 0)
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][GetUserProfile][onGetUsersInfoListWithAvatarIconUrlCompleted] Response is null.");
                    onCompleted?.Invoke(session, requestTime, new FriendGraph.Model.UserProfile());
                    return;
                }
                Debug.Log($"[VRMeetingVFBCommunityManager][GetUserProfile][onGetUsersInfoListWithAvatarIconUrlCompleted] Total {response.Data.Count}");
                FriendGraph.Model.UserProfile tmpCommunityUserStatus = new FriendGraph.Model.UserProfile();
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(response.Data[0], true), tmpCommunityUserStatus);
                tmpCommunityUserStatus.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(tmpCommunityUserStatus.Iri);
                tmpCommunityUserStatus.SnapshotDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(tmpCommunityUserStatus.Iri);
                // Missing either URL triggers a fetch for this one iri; both URLs are re-read
                // afterwards, and a failed fetch still completes with what it has.
                if (string.IsNullOrEmpty(tmpCommunityUserStatus.HeadIconDataUrl) || string.IsNullOrEmpty(tmpCommunityUserStatus.SnapshotDataUrl))
                {
                    VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { tmpCommunityUserStatus.Iri }, () =>
                    {
                        tmpCommunityUserStatus.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(tmpCommunityUserStatus.Iri);
                        tmpCommunityUserStatus.SnapshotDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(tmpCommunityUserStatus.Iri);
                        onCompleted?.Invoke(session, requestTime, tmpCommunityUserStatus);
                    },
                    (string errString) => {
                        Debug.LogError("[VRMeetingVFBCommunityManager][GetUserProfile][onGetUsersInfoListWithAvatarIconUrlCompleted] Failed to get head icon urls");
                        onCompleted?.Invoke(session, requestTime, tmpCommunityUserStatus);
                    });
                    return;
                }
                onCompleted?.Invoke(session, requestTime, tmpCommunityUserStatus);
            }

            void onGetUsersInfoListFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[VRMeetingVFBCommunityManager][GetUserProfile][onGetUsersInfoListWithAvatarIconUrlFailed] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
                onFailed?.Invoke(session, requestTime, errorResponse);
            }
        }
    }
}
