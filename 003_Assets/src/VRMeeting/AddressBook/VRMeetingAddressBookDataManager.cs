/*
 * Caches the signed-in user's friend-graph data for the scene and keeps it in step with the
 * friend-graph SDK: own profile, friends, favorites, sent and received requests, chats and privacy
 * settings. InitFriendGraphSession opens an SDK session keyed by the logged-in account id, builds
 * the cross-thread queues, registers this object as an SDK delegate and hooks app pause.
 * UninitFriendGraphSession goes offline, clears every cache and, only after a successful init,
 * reverses those steps. Queued notifications are drained on the main thread: Update handles the
 * general notification queue each frame, and ProcessFriendListChangeCoroutine applies friend
 * additions and removals, then raises FriendGraphFriendListChanged. Setting a privacy property
 * stores it locally and pushes it to the server.
 */
namespace VRMeeting.AddressBook
{
    using System.Collections;
    using System.Collections.Generic;
    using CommonComponent;
    using UnityEngine;
    using FriendGraph;
    using FriendGraph.Model;
    using static FriendGraph.Model.Configs;
    using VRPrototype.VoiceRecognition.Utilities;
    using VRMeeting.Events;
    using VRMeeting.Events.FriendGraph;
    using VRMeeting.Events.UerLoginEvent;
    using VRMeeting.Events.Multiplayer;
    using VRMeeting.NewLobby.Events;

    /// <summary>
    /// This class is used to manage address books.
    /// </summary>
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate,
    ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        #region Constant
        public const string serviceName = @"vvh";
        public const string userIriUrlPrefixProd = @"https://www.userhub.example/users/";
        public const string userIriUrlPrefixStage = @"https://www-stage.userhub.example/users/";
        public const string userIriUrlPrefixDev = @"https://dev.userhub.example/users/";

        private const int friendGraphAPITimeOut = 5;
        /// <summary>
        /// In seconds, so 570 is nine and a half minutes.
        /// </summary>
        private const int userStatusHeartbeatTimeOut = 570; // (second)
        #endregion Constant

        #region Instances
        /// <summary>
        /// Lazily filled by the instance getter and searched for again whenever it is null or the
        /// object it held has been destroyed.
        /// </summary>
        private static VRMeetingAddressBookDataManager vRMeetingAddressBookDataManager;
        /// <summary>
        /// Captured once in InitFriendGraphSession and used as the key for GetSession,
        /// CreateSession and DestorySession, so it must not change between init and uninit.
        /// </summary>
        private string accountID;
        private FriendGraphManager fgm;
        private FriendGraphSession friendGraphSession;
        private bool isCurrentUserNotFound;
        private bool amISearchable;
        private bool showOnlineStatusSetting;
        private bool showLocationSetting;
        private bool allowFriendSeeMyFriend;
        private bool messageNotificationSetting;
        private bool acceptUploadPhoto;
        private long lastForceRefreshDataTime;
        // Defend multiple retrieve together.
        private long lastRetrieveFriendListDataTime;
        /// <summary>
        /// The friend-list timestamp is stored in Unix milliseconds by
        /// ProcessFriendListChangeCoroutine; these are exposed read-only through the matching
        /// Last... properties.
        /// </summary>
        private long lastRetrieveSentFriendRequestDataTime;
        private long lastRetrieveReceivedFriendRequestDataTime;
        private long lastRetrieveChatsTime;
        // Support user agree use this service.
        private bool hasGotUserAgreeUseCommunityService;
        /// <summary>
        /// These three flags and the region flag are all reset to false by
        /// UninitFriendGraphSession.
        /// </summary>
        private bool userHasSetAgreeUseCommunityService;
        private bool isUserAgreeUseCommunityService;
        private bool isUserInSupportedCommunityServiceRegion;
        // To know if my account valid or not.
        private bool isRetrievedUser;
        private bool isRetrievedFriendList;

        /// <summary>
        /// Each flag goes true when its coroutine starts and false when it leaves its loop; Uninit
        /// stops a coroutine only while both its flag and its handle are set.
        /// </summary>
        private bool isProcessFriendListChangeCoroutineExecuting;
        private bool isProcessSentRequestChangeCoroutineExecuting;
        private bool isProcessReceivedRequestChangeCoroutineExecuting;
        private Coroutine processFriendListChangeCoroutine;
        private Coroutine processSentRequestChangeCoroutine;
        private Coroutine processReceivedRequestChangeCoroutine;
        /// <summary> sent the request to get support user agree use community service on a specified regions timer </summary>
        private Coroutine getIsUseCommunityServiceTimerCoroutine;
        /// <summary> sent the status and location heartbeat timer </summary>
        private Coroutine statusHeartbeatCoroutine;

        private long lastReadReceivedRequestCreateTime;
        /// <summary>
        /// True only after InitFriendGraphSession gets through every step; it gates session lookup,
        /// the pause-time session teardown and Uninit's teardown, so the queues are never disposed
        /// before they exist.
        /// </summary>
        private bool isInit;
        private bool bypassLegalCheck;
        #endregion Instances

        #region Public Properties
        /// <summary>
        /// Return if the current user account not found in FriendGraph server.
        /// </summary>
        public bool IsCurrentUserNotFound { get { return isCurrentUserNotFound; } }
        /// <summary>
        /// Uninit replaces the backing field with an empty UserRelationship, so after a logout this
        /// stays non-null.
        /// </summary>
        public UserRelationship Me { get { return me; } }
        /// <summary>
        /// Can make friend search for you.
        /// </summary>
        public bool AmISearchable
        {
            get { return amISearchable; }
            // Each assignment is sent to the server, even when the value is unchanged.
            set
            {
                amISearchable = value;
                UpdateUserSearchable (amISearchable);
            }
        }
        /// <summary>
        /// Online status visible.
        /// </summary>
        public bool ShowOnlineStatusSetting
        {
            get { return showOnlineStatusSetting; }
            // The heartbeat runs while either the status or the location setting is on. Turning
            // this one on sends an immediate update before the heartbeat starts, so friends see
            // the change without waiting for the first beat.
            set
            {
                showOnlineStatusSetting = value;
                UpdateUserOnlineStatusSetting (showOnlineStatusSetting);
                if (showOnlineStatusSetting)
                {
                    UpdateMyStatusAndLocation ();
                    StartUserStatusHeartbeatCoroutine ();
                }
                else
                {
                    // With status off but location still on, the heartbeat keeps running because
                    // location updates still need it.
                    if (!showLocationSetting)
                    {
                        StopUserStatusHeartbeatCoroutine ();
                    }
                }
            }
        }
        /// <summary>
        /// Send notification to friend when you join a room.
        /// </summary>
        public bool ShowLocationSetting
        {
            get { return showLocationSetting; }
            // Mirrors ShowOnlineStatusSetting: turning location off stops the heartbeat only if
            // the status setting is also off.
            set
            {
                showLocationSetting = value;
                UpdateUserLocationSetting (showLocationSetting);
                if (showLocationSetting)
                {
                    UpdateMyStatusAndLocation ();
                    StartUserStatusHeartbeatCoroutine ();
                }
                else
                {
                    if (!showOnlineStatusSetting)
                    {
                        StopUserStatusHeartbeatCoroutine ();
                    }
                }
            }
        }
        /// <summary>
        /// Display your friend in your friend list.
        /// </summary>
        public bool AllowFriendSeeMyFriend
        {
            get { return allowFriendSeeMyFriend; }
            // Like the other setting setters, this stores the local value first and then pushes it
            // to the server.
            set
            {
                allowFriendSeeMyFriend = value;
                UpdateAllowFriendSeeMyFriendSetting (allowFriendSeeMyFriend);
            }
        }
        /// <summary>
        /// To receive notification to let you know if the friend you chatted with has unread message.
        /// </summary>
        public bool MessageNotificationSetting
        {
            get { return messageNotificationSetting; }
            set
            {
                messageNotificationSetting = value;
                UpdateAllowMessageNotificationSetting (messageNotificationSetting);
            }
        }

        public bool AcceptUploadPhoto
        {
            get => acceptUploadPhoto;
            set
            {
                acceptUploadPhoto = value;
                UpdateAcceptUploadPhotoSetting (value);
            }
        }

        /// <summary>
        /// Reads through Me, which Uninit keeps non-null by assigning an empty record.
        /// </summary>
        public string MyPreferredName { get { return Me.PreferredUsername; } }
        public long LastForceRefreshDataTime { get { return lastForceRefreshDataTime; } }
        public long LastRetrieveFriendListDataTime { get { return lastRetrieveFriendListDataTime; } }
        public long LastRetrieveSentFriendRequestDataTime { get { return lastRetrieveSentFriendRequestDataTime; } }
        public long LastRetrieveReceivedFriendRequestDataTime { get { return lastRetrieveReceivedFriendRequestDataTime; } }
        public long LastRetrieveChatsTime { get { return lastRetrieveChatsTime; } }
        /// <summary> friends in FriendGraph Server </summary>
        public List<IUserRelationship> FriendList { get { return friendList; } }
        /// <summary>
        /// These getters hand out the cached list objects themselves, so anything a caller adds or
        /// removes changes the manager's cache.
        /// </summary>
        public List<IUserRelationship> FavoriteList { get { return favoriteList; } }
        public List<IUserRelationship> SentFriendRequestList { get { return sentFriendRequestList; } }
        public List<IUserRelationship> ReceivedFriendRequestList { get { return receivedFriendRequestList; } }
        public List<IChat> ChatsList { get { return chatsList; } }

        public bool HasGotUserAgreeUseCommunityService => hasGotUserAgreeUseCommunityService;
        public bool UserHasSetAgreeUseCommunityService => userHasSetAgreeUseCommunityService;
        public bool IsUserAgreeUseCommunityService => isUserAgreeUseCommunityService;
        public bool IsUserInSupportedCommunityServiceRegion => isUserInSupportedCommunityServiceRegion;
        public bool IsRetrievedUser => isRetrievedUser;
        public bool IsRetrievedFriendList => isRetrievedFriendList;
        #endregion Public Properties

        #region Properties
        /// <summary>
        /// Returns null, after logging a warning, when no active instance is in the scene, so
        /// callers must check the result.
        /// </summary>
        public static VRMeetingAddressBookDataManager instance
        {
            get
            {
                if (!vRMeetingAddressBookDataManager)
                {
                    vRMeetingAddressBookDataManager = FindObjectOfType (typeof (VRMeetingAddressBookDataManager)) as VRMeetingAddressBookDataManager;
                    if (!vRMeetingAddressBookDataManager)
                    {
                        Debug.LogWarning ("[VRMeetingAddressBookDataManager] There need to be one active VRMeetingAddressBookDataManager script on a GameObject in your scene.");
                    }
                }

                return vRMeetingAddressBookDataManager;
            }
        }
        #endregion Properties

        #region MonoBehavior
        /// <summary>
        /// Uninit tears down the SDK session only if init succeeded, so this is harmless when init
        /// never ran.
        /// </summary>
        void OnDestroy ()
        {
            UninitFriendGraphSession ();
        }

        /// <summary>
        /// Subscriptions depend on IsSupportFriendGraph, and OnDisable checks the same flag, so
        /// they stay balanced only if that flag does not change while enabled.
        /// </summary>
        private void OnEnable ()
        {
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                EventBus.StartListeningEvent<RefreshTokenSuccessEvent> (OnRefreshTokenSuccess);
                EventBus.StartListeningEvent<AddressbookReadNoteCompleteEvent> (OnAddressbookReadNoteCompleteEvent);
                EventBus.StartListeningEvent<ActivateAvatarChangedEvent> (OnActivateAvatarChanged);
                EventBus.StartListeningEvent<PlayerJoinedRoomEvent> (OnPlayerJoinedRoom);
                EventBus.StartListeningEvent<VRMeeting.Events.BRB.OnLocalBRBModeChangedEvent> (OnLocalBRBModeChanged);
                EventBus.StartListeningEvent<LocalUserStatusChangedEvent> (OnLocalUserStatusChanged);
            }
        }

        private void OnDisable ()
        {
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                EventBus.StopListeningEvent<RefreshTokenSuccessEvent> (OnRefreshTokenSuccess);
                EventBus.StopListeningEvent<AddressbookReadNoteCompleteEvent> (OnAddressbookReadNoteCompleteEvent);
                EventBus.StopListeningEvent<ActivateAvatarChangedEvent> (OnActivateAvatarChanged);
                EventBus.StopListeningEvent<PlayerJoinedRoomEvent> (OnPlayerJoinedRoom);
                EventBus.StopListeningEvent<VRMeeting.Events.BRB.OnLocalBRBModeChangedEvent> (OnLocalBRBModeChanged);
                EventBus.StopListeningEvent<LocalUserStatusChangedEvent> (OnLocalUserStatusChanged);
            }
        }

        /// <summary>
        /// Pulls queued notifications onto the main thread once per frame.
        /// </summary>
        private void Update ()
        {
            if (AddressBookUtils.IsSupportFriendGraph)
            {
                ProcessNotificationQueue ();
            }
        }
        #endregion MonoBehavior

        #region Interface
        /// <summary>
        /// Registers this object for SDK callbacks. The notes and chat delegates are added only
        /// when chat functions are supported, and StopListeningFriendGraphManagerEvent tests the
        /// same flag so the registrations stay paired.
        /// </summary>
        private void StartListeningFriendGraphManagerEvent ()
        {
            if (fgm != null)
            {
                fgm.RegistFriendListChangedDelegate (this);
                fgm.RegistFriendRequestsChangedDelegate (this);
                fgm.RegistSDKErrorDelegate (this);
                fgm.RegistUserOnlineStatusUpdateDelegate (this);
                fgm.RegistDelegate<IFriendGroupMemberUpdateDelegate> (this);

                if (AddressBookUtils.isSupportChatFuncs)
                {
                    fgm.RegistNotesChangedDelegate (this);
                    fgm.RegistChatListUpdateDelegate (this);
                }
            }
            else
            {
                // Reached if this runs before InitFriendGraphSession has assigned the manager.
                Debug.LogError ($"[VRMeetingAddressBookDataManager][StartListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        private void StopListeningFriendGraphManagerEvent ()
        {
            if (fgm != null)
            {
                fgm.UnregistFriendListChangedDelegate (this);
                fgm.UnregistFriendRequestsChangedDelegate (this);
                fgm.UnregistSDKErrorDelegate (this);
                fgm.UnregistUserOnlineStatusUpdateDelegate (this);
                fgm.UnregistDelegate<IFriendGroupMemberUpdateDelegate> (this);

                if (AddressBookUtils.isSupportChatFuncs)
                {
                    fgm.UnregistNotesChangedDelegate (this);
                    fgm.UnregistChatListUpdateDelegate (this);
                }
            }
            else
            {
                Debug.LogError ($"[VRMeetingAddressBookDataManager][StopListeningFriendGraphManagerEvent] Unexpect case.");
            }
        }

        /// <summary>
        /// On pause, the SDK session is destroyed but the cached lists are kept. On resume, the
        /// session is fetched or recreated, all data is re-retrieved, and the status/location
        /// heartbeat restarts only if at least one of those settings is on.
        /// </summary>
        private void OnApplicationPauseHandler (bool pauseStatus)
        {
            Debug.Log ($"[VRMeetingAddressBookDataManager][OnApplicationPauseHandler] Pause status {pauseStatus}");

            if (!AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.Log ($"[VRMeetingAddressBookDataManager][OnApplicationPauseHandler] Firend service is disabled.");
                return;
            }

            if (pauseStatus)
            {
                //Leave app
                if (fgm != null)
                {
                    if (isInit)
                    {
                        Debug.Log ($"[VRMeetingAddressBookDataManager][OnApplicationPauseHandler] Destory session.");
                        // isInit is left true here so that TryGetFriendGraphSession can create a
                        // new session on resume.
                        fgm.DestorySession (accountID);
                    }
                }
            }
            else
            {
                //Re-enter app and start friend with server.
                // Just retrieve data. no not enter for create account case.
                if (TryGetFriendGraphSession () != null)
                {
                    // The full refresh catches up on changes missed while the session was down.
                    ForceRetrieveAll ();
                    if (!showLocationSetting && !showOnlineStatusSetting)
                    {
                        Debug.Log ($"[VRMeetingAddressBookDataManager][OnApplicationPauseHandler] Both settings of showing location and status are off. Do not update status and location.");
                    }
                    else
                    {
                        UpdateMyStatusAndLocation ();
                        StartUserStatusHeartbeatCoroutine ();
                    }
                }
            }
        }

        /// <summary>
        /// The account counts as valid only once Me carries a non-empty Iri; a null Me also returns
        /// false.
        /// </summary>
        public bool IsCurrentFriendGraphAccountValid ()
        {
            if (Me == null || string.IsNullOrEmpty (Me.Iri))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Init FriendGraph Session
        /// </summary>
        public void InitFriendGraphSession ()
        {
            if (!AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.Log ($"[VRMeetingAddressBookDataManager][Init] Firend service is disabled.");
                return;
            }
            // Both host types are set on the shared manager's configuration before any session is
            // created from it.
            Singleton<FriendGraphManager>.Instance.Configs.CommunityHost = BE_HostType.CUSTOM;
            Singleton<FriendGraphManager>.Instance.Configs.SyncHost = BE_HostType.CUSTOM;
            fgm = Singleton<FriendGraphManager>.Instance;

            if (fgm == null)
            {
                Debug.LogError ($"[VRMeetingAddressBookDataManager][Init] Null FriendGraphManager.");
                return;
            }

            // The account id and access token both come from SocialManager; the id is logged only
            // in masked form.
            accountID = SocialManager.instance.GetLoggedAccountId ();
            Debug.Log ($"[VRMeetingAddressBookDataManager][Init] Account: {SyncStringUtils.GetHideString (accountID, 3)}");

            friendGraphSession = fgm.CreateSession (accountID, SocialManager.instance.GetAccessToken ());

            // Returning here skips the pause callback, the queues and the delegate registration,
            // and leaves isInit false, so a later Uninit skips the teardown.
            if (friendGraphSession == null)
            {
                Debug.LogError ($"[VRMeetingAddressBookDataManager][Init] Failed to init friend graph session");
                return;
            }

            Debug.Log ($"[VRMeetingAddressBookDataManager][Init] Init friend graph session success.");

            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback (VRMeetingAppLifeCyclePriority.AddressBookDataManager, OnApplicationPauseHandler);
            }

            // Fresh queues are built on every successful init, and Uninit disposes them, so they
            // exist only between the two calls.
            multiThreadNotificationQueue = new MultiThreadQueue<CommunityNotificationData> ();
            multiThreadFriendListChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> ();
            multiThreadSentRequestChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> ();
            multiThreadReceivedRequestChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> ();

            StartListeningFriendGraphManagerEvent ();
            // Set last, so isInit is true only when every earlier step has completed.
            isInit = true;
        }

        /// <summary>
        /// UnInit FriendGraph Session.
        /// </summary>
        public void UninitFriendGraphSession ()
        {
            if (!AddressBookUtils.IsSupportFriendGraph)
            {
                Debug.Log ($"[VRMeetingAddressBookDataManager][Uninit] Firend service is disabled.");
                return;
            }

            // Going offline comes first, while the session still exists to send the status.
            SetStatusOffline ();
            // Replaced rather than nulled, so Me and MyPreferredName keep working after logout.
            me = new UserRelationship ();
            amISearchable = false;
            lastForceRefreshDataTime = 0;
            updatedFriendList.Clear ();
            friendList.Clear ();
            updatedSentFriendRequestList.Clear ();
            sentFriendRequestList.Clear ();
            updatedReceivedFriendRequestList.Clear ();
            receivedFriendRequestList.Clear ();
            searchFriendList.Clear ();
            searchReceivedFriendRequestList.Clear ();
            searchSentFriendRequestList.Clear ();
            updatedChatsList.Clear ();
            chatsList.Clear ();
            unHandleChatNotesNotificationList.Clear ();
            isRetrievedUser = false;
            isRetrievedFriendList = false;
            hasGotUserAgreeUseCommunityService = false;
            userHasSetAgreeUseCommunityService = false;
            isUserAgreeUseCommunityService = false;
            isUserInSupportedCommunityServiceRegion = false;

            // The running flags are checked so that StopCoroutine is called only on handles that
            // are still running.
            if (isProcessFriendListChangeCoroutineExecuting && processFriendListChangeCoroutine != null)
            {
                StopCoroutine (processFriendListChangeCoroutine);
            }

            if (isProcessSentRequestChangeCoroutineExecuting && processSentRequestChangeCoroutine != null)
            {
                StopCoroutine (processSentRequestChangeCoroutine);
            }

            if (isProcessReceivedRequestChangeCoroutineExecuting && processReceivedRequestChangeCoroutine != null)
            {
                StopCoroutine (processReceivedRequestChangeCoroutine);
            }

            // Stopped unconditionally, since the heartbeat can run independently of the change
            // coroutines.
            StopUserStatusHeartbeatCoroutine ();

            // isInit is cleared before teardown, so a second call, such as OnDestroy after an
            // explicit uninit, skips this block.
            if (isInit)
            {
                isInit = false;
                StopListeningFriendGraphManagerEvent ();

                if (VRMeetingAppLifeCycleManager.instance != null)
                {
                    VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback (VRMeetingAppLifeCyclePriority.AddressBookDataManager, OnApplicationPauseHandler);
                }

                if (Singleton<FriendGraphManager>.Instance != null)
                {
                    // Destroys the session under the same account id it was created with.
                    Singleton<FriendGraphManager>.Instance.DestorySession (accountID);
                }

                multiThreadNotificationQueue.Dispose ();
                multiThreadFriendListChangeQueue.Dispose ();
                multiThreadSentRequestChangeQueue.Dispose ();
                multiThreadReceivedRequestChangeQueue.Dispose ();
            }
        }

        /// <summary>
        /// Returns the existing session for accountID or creates one with the current access token,
        /// as happens on resume after a pause destroyed it. Returns null and logs an error if the
        /// manager is missing or init did not succeed.
        /// </summary>
        private FriendGraphSession TryGetFriendGraphSession ()
        {
            FriendGraphSession outputFriendGraphSession = null;
            if (fgm != null && isInit)
            {
                outputFriendGraphSession = fgm.GetSession (accountID);
                if (outputFriendGraphSession == null)
                {
                    Debug.Log ($"[VRMeetingAddressBookDataManager][TryGetFriendGraphSession] Create session.");
                    outputFriendGraphSession = fgm.CreateSession (accountID, SocialManager.instance.GetAccessToken ());
                }
                return outputFriendGraphSession;
            }

            Debug.LogError ($"[VRMeetingAddressBookDataManager][TryGetFriendGraphSession] Failed to get session due to FriendGraphManager not init.");
            return outputFriendGraphSession;
        }

        /// <summary>
        /// Drains the friend-list queue one notification per frame and exits when Dequeue returns
        /// null. Add batches wait for avatar data before their records are built. Add appends to
        /// friendList, Remove deletes from both friendList and favoriteList, and any other
        /// operation builds records but changes no list and raises no event.
        /// </summary>
        private IEnumerator ProcessFriendListChangeCoroutine ()
        {
            Debug.Log ($"[VRMeetingAddressBookDataManager][ProcessFriendListChangeCoroutine] Start coroutine.");
            isProcessFriendListChangeCoroutineExecuting = true;

            while (true)
            {
                // Yielding first means even the first queued item is handled no earlier than the
                // next frame.
                yield return null;

                INotificationEventArgs<IUsersListNotification> notification = multiThreadFriendListChangeQueue.Dequeue ();
                if (notification == null)
                {
                    break;
                }
                else if (notification.Operation == Operation.Add)
                {
                    // Set by the avatar request and cleared by either its success or its error
                    // callback; the loop below waits on it.
                    bool waitForUrl = false;
                    List<string> tempUserAccountIds = new List<string> ();
                    foreach (IUser user in notification.EventArgs.ObjectUserList)
                    {
                        // Deduplicates the derived account ids, so two entries with the same Iri
                        // produce one avatar request id.
                        if (!tempUserAccountIds.Contains (GetBRARIBEXAccountByIri (user.Iri)))
                        {
                            tempUserAccountIds.Add (GetBRARIBEXAccountByIri (user.Iri));
                        }
                    }

                    if (tempUserAccountIds.Count > 0)
                    {
                        waitForUrl = true;
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData (tempUserAccountIds.ToArray (), () =>
                        {
                            waitForUrl = false;
                        }, (errString) =>
                        {
                            waitForUrl = false;
                        });
                    }

                    // Waits one frame at a time until a callback clears the flag. On error the
                    // records are still built, just with whatever head icon URL the avatar cache
                    // returns.
                    while (waitForUrl)
                    {
                        yield return null;
                    }
                }

                List<IUserRelationship> friendRelationList = new List<IUserRelationship> ();
                foreach (IUserRelationship user in notification.EventArgs.ObjectUserList)
                {
                    // Status is set to Friend for both additions and removals; the head icon URL
                    // is looked up from the avatar cache by the account id derived from the Iri.
                    UserRelationship userRelationship = new UserRelationship
                    {
                        Name = user.Name,
                        PreferredUsername = user.PreferredUsername,
                        NickName = user.NickName,
                        Iri = user.Iri,
                        Status = FriendshipStatus.Friend,
                        HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrl (GetBRARIBEXAccountByIri (user.Iri)),
                        OnlineStatus = user.OnlineStatus,
                        OnlineLocation = user.OnlineLocation,
                        OnlineLocationUrl = user.OnlineLocationUrl
                    };

                    friendRelationList.Add (userRelationship);

                    // Update Data here. FG is separate add and remove.
                    if (notification.Operation == Operation.Add)
                    {
                        Debug.Log ($"[VRMeetingAddressBookDataManager][ProcessFriendListChangeQueue] Add {SyncStringUtils.GetHideString (userRelationship.PreferredUsername, 3)}");
                        friendList.Add (userRelationship);
                    }
                    else if (notification.Operation == Operation.Remove)
                    {
                        Debug.Log ($"[VRMeetingAddressBookDataManager][ProcessFriendListChangeQueue] Remove {SyncStringUtils.GetHideString (userRelationship.PreferredUsername, 3)}");
                        // Removal matches on PreferredUsername, not Iri, and also drops the user
                        // from favorites.
                        friendList.RemoveAll (a => a.PreferredUsername == user.PreferredUsername);
                        favoriteList.RemoveAll (a => a.PreferredUsername == user.PreferredUsername);
                    }
                }
                // Updated for every dequeued notification, whatever its operation.
                lastRetrieveFriendListDataTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds ();

                if (notification.Operation == Operation.Add)
                {
                    // The changed users go in the second constructor argument for Add and in the
                    // first for Remove, with an empty list in the other slot.
                    EventBus.TriggerEvent (new FriendGraphFriendListChanged (new List<IUserRelationship> (), friendRelationList));
                }
                else if (notification.Operation == Operation.Remove)
                {
                    EventBus.TriggerEvent (new FriendGraphFriendListChanged (friendRelationList, new List<IUserRelationship> ()));
                }
            }
            Debug.Log ($"[VRMeetingAddressBookDataManager][ProcessFriendListChangeCoroutine] Stop coroutine.");
            // Cleared only when the loop ends through an empty queue, not when Uninit stops the
            // coroutine.
            isProcessFriendListChangeCoroutineExecuting = false;
        }
    }
    #endregion Interface
}
