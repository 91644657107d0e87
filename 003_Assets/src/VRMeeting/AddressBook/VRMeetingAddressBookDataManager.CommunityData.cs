/*
 * Keeps the address book's community state (friend, request, search and chat lists plus
 * notification queues), builds instant-invitation payloads, and pages through friend-graph
 * queries. Each retrieval sends a first page request with a completion callback that is a local
 * function. That callback adds the page to a collection captured by the closure and, while From +
 * Size does not exceed Total, sends the next request with itself as the callback again. When
 * paging ends, the collected iris go to VRMeetingAddressBookAvatarUrlManager for head icon URLs.
 * Results then go either to the caller's onCompleted or into the shared request lists followed by
 * an EventBus refresh event, whether or not the icon lookup succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using VRMeeting.AgoraRtm;
using VRMeeting.Events.FriendGraph;
using static FriendGraph.Model.Configs;
using UnityEngine;

using VRPrototype.VoiceRecognition.Utilities;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        #region Serialized & Public
        /// <summary>
        /// Community server host type that can be set in the Inspector for master builds; it
        /// defaults to BetaDevelopment.
        /// </summary>
        [SerializeField]
        private BE_HostType communityServerForMasterBuild = BE_HostType.BetaDevelopment;
        #endregion

        #region Private

        /// <summary>
        /// Starts as an empty UserRelationship, so it is never null before data arrives.
        /// </summary>
        private UserRelationship me = new UserRelationship();
        private List<IUserRelationship> updatedFriendList = new List<IUserRelationship>();
        private List<IUserRelationship> friendList = new List<IUserRelationship>();
        private List<IUserRelationship> favoriteList = new List<IUserRelationship>();

        private List<IUserRelationship> updatedSentFriendRequestList = new List<IUserRelationship>();
        /// <summary>
        /// RetrieveSentRequests replaces this list all at once (Clear then AddRange), and only
        /// after its last page arrives, so that path never leaves a partly paged list here.
        /// </summary>
        private List<IUserRelationship> sentFriendRequestList = new List<IUserRelationship>();
        private List<IUserRelationship> updatedReceivedFriendRequestList = new List<IUserRelationship>();
        /// <summary>
        /// RetrieveReceivedRequests replaces this list all at once, after its last page, in the
        /// same way as the sent list.
        /// </summary>
        private List<IUserRelationship> receivedFriendRequestList = new List<IUserRelationship>();

        private List<IUserRelationship> searchFriendList = new List<IUserRelationship>();
        private List<IUserRelationship> searchReceivedFriendRequestList = new List<IUserRelationship>();
        private List<IUserRelationship> searchSentFriendRequestList = new List<IUserRelationship>();

        private List<IChat> updatedChatsList = new List<IChat>();
        private List<IChat> chatsList = new List<IChat>();
        private List<string> unHandleChatNotesNotificationList = new List<string>();
        #endregion

        #region Naming Definition

        /// <summary>
        /// Pairs an untyped payload with its NotificationType, so whoever reads an entry must cast
        /// notification according to notificationType.
        /// </summary>
        public class CommunityNotificationData
        {
            public NotificationType notificationType;
            public object notification;

            public CommunityNotificationData(NotificationType notificationType, object notification)
            {
                this.notificationType = notificationType;
                this.notification = notification;
            }
        }

        #endregion



        #region Get Community Data By Other Component
        /// <summary>
        /// Page size for the first request of every retrieval below. Later friend-of-friends pages
        /// reuse it, while later sent and received request pages reuse the size the server
        /// reported.
        /// </summary>
        private int retrieveDataNumberPerRequest = 50;

        #endregion

        #region Multi Thread List
        /// <summary>
        /// Each entry carries its NotificationType together with its payload, so one queue can hold
        /// mixed kinds of notification.
        /// </summary>
        private MultiThreadQueue<CommunityNotificationData> multiThreadNotificationQueue = new MultiThreadQueue<CommunityNotificationData>();

        /// <summary>
        /// Holds friend-list change notifications apart from the request-change queues, so each
        /// kind of list change can be handled on its own.
        /// </summary>
        private MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> multiThreadFriendListChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>>();

        private MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> multiThreadSentRequestChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>>();
        private MultiThreadQueue<INotificationEventArgs<IUsersListNotification>> multiThreadReceivedRequestChangeQueue = new MultiThreadQueue<INotificationEventArgs<IUsersListNotification>>();

        #endregion

        #region Send Instant Invitation
        // Values of the multiple invitation flag of an instant invitation: who made the invitation reach me.
        public static class IsWhoInvitingMeTrigger
        {
            /// <summary>
            /// The values given to GetInstantInviteData as multipleInvitationType. They are copied
            /// unchanged into the payload's multipleInvitation field.
            /// </summary>
            public const int friend = 0;
            public const int inviteGroup = 1;
        }

        /// <summary>
        /// Reads the local user, the current room and the target's account from the shared
        /// singletons into an InstantInvitationRequestData. It wraps that in an InvitationRequest
        /// with invitationType 2 and returns the whole request as Json.NET text. The caller passes
        /// the target's iri for the account lookup and the target's preferred name as shown to
        /// them.
        /// </summary>
        public string GetInstantInviteData(string targetUserIri, string targetUserPreferredName, int multipleInvitationType)
        {
            InstantInvitationRequestData invitationData = new InstantInvitationRequestData();
            // Synced RTM client id
            invitationData.initiatorRtmClientId = SyncRTMManager.instance.GetClientId();
            // Synced initiator name
            invitationData.initiatorDisplayName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            // For the logged account
            invitationData.initiatorBRARIBEXAccountId = SocialManager.instance.GetLoggedAccountId();
            // Synced Responder id
            invitationData.responderBRARIBEXAccountId = instance.GetBRARIBEXAccountByIri(targetUserIri);
            // Synced initiator iri
            invitationData.initiatorPublicId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // These two are for avatar
            invitationData.initiatorAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString();
            // The avatar index is sent as a string and the avatar id as stored, so the receiver
            // gets both forms.
            invitationData.initiatorAvatarId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId;

            // Community name
            invitationData.initiatorCommunityPreferredName = instance.Me.PreferredUsername;
            // The caller supplies the responder's name rather than it being looked up by iri.
            invitationData.responderCommunityPreferredName = targetUserPreferredName;

            // Id, token and guest code all come from the same CurrentFileRoomData, so the
            // invitation points to the room the local user has open.
            invitationData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            invitationData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            invitationData.roomCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;

            invitationData.initiatorHeadIconUrl = instance.Me.HeadIconDataUrl;

            // Either IsWhoInvitingMeTrigger.friend (0) or inviteGroup (1), as passed in.
            invitationData.multipleInvitation = multipleInvitationType;

            // If the session or room data is missing, the capacity falls back to 0.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                invitationData.roomMaxCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }
            else
            {
                invitationData.roomMaxCapacity = 0;
            }

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                // Adds one to the AllOnlineUsers length. With 3 entries the invitation reports 4;
                // without user data it reports 1.
                invitationData.roomCurrentCapacity = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }
            else
            {
                invitationData.roomCurrentCapacity = 1;
            }

            string tmpDataString = JsonConvert.SerializeObject(invitationData);

            InvitationRequest invitationRequest = new InvitationRequest();
            // INSTANT = 2;
            invitationRequest.invitationType = 2;
            invitationRequest.requestData = invitationData;

            // The invitation data is nested in the request and serialized with it, so this single
            // JSON string is the whole payload.
            string encodedString = JsonConvert.SerializeObject(invitationRequest);

            return encodedString;
        }

        #endregion

        #region Related Friends

        #region API call - Retrieve

        /// <summary>
        /// Turns the relationship list into iris and starts paging at offset 0 with the default
        /// page size. The result list follows the order of these iris.
        /// </summary>
        public void RetrieveFriendFriendsList(List<IUserRelationship> friendGraphFriendsList, bool isRetrieveAll, string service, long appRequestTime, Action<List<UserFriendInfos>> onCompleted, Action<ErrorResponse> onFailed)
        {
            List<string> iris = new List<string>();

            foreach (IUserRelationship friend in friendGraphFriendsList)
            {
                iris.Add(friend.Iri);
            }
            // An empty input list still sends one request, with no iris in it.
            RetrieveFriendFriendsList(0, retrieveDataNumberPerRequest, isRetrieveAll, iris, service, appRequestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Collects each requested friend's own friends into friendFriendsInfo, keyed by the
        /// friend's iri. Pages can span several requests when isRetrieveAll is set. The collected
        /// data is then given to onCompleted in the order of the iris list.
        /// </summary>
        public void RetrieveFriendFriendsList(int from, int size, bool isRetrieveAll, List<string> iris, string service, long appRequestTime, Action<List<UserFriendInfos>> onCompleted, Action<ErrorResponse> onFailed)
        {
            // Shared by every call of the completion callback through the closure, so pages for
            // the same friend build up across requests.
            System.Collections.Generic.Dictionary<string, UserFriendInfos> friendFriendsInfo = new System.Collections.Generic.Dictionary<string, UserFriendInfos>();

            // Offset and size of the page that still needs more data. The callback overwrites them
            // and uses them to work out the next offset.
            int getFriendFriendsFrom = from;
            int getFriendFriendsSize = 0;

            // Handles one response: it merges each friend's page into the dictionary, decides
            // which friends still need more pages, and either sends the next request or finishes.
            void OnGetFriendFriendsCompleted(FriendGraphSession session, long requestTime, IDatas<IUserFriendInfos> responseDatas)
            {
                Debug.Log($"[RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Data count: {responseDatas.Data.Count}");

                List<string> getRestInfoIris = new List<string>();

                foreach (IUserFriendInfos userFriendInfo in responseDatas.Data)
                {
                    Debug.Log($"[RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Friend count of user {SyncStringUtils.GetHideString(userFriendInfo.Iri, 3)}: {userFriendInfo.Total}");

                    if (friendFriendsInfo.ContainsKey(userFriendInfo.Iri))
                    {
                        // Copies the entries already stored so the new page can be appended before
                        // the list is written back with SetConcreteData.
                        List<UserRelationship> tmpUserRelationshipList = new List<UserRelationship>(friendFriendsInfo[userFriendInfo.Iri].GetConcreteData());

                        List<UserRelationship> newUserRelationshipList = new List<UserRelationship>();
                        foreach (IUserRelationship userRelationship in userFriendInfo.Data)
                        {
                            // A round trip through Unity's JsonUtility turns the interface
                            // instance into a concrete UserRelationship. Only the fields
                            // JsonUtility serializes are carried over.
                            string jsonString = JsonUtility.ToJson(userRelationship, true);
                            UserRelationship tmpIUserRelationship = new UserRelationship();
                            JsonUtility.FromJsonOverwrite(jsonString, tmpIUserRelationship);
                            newUserRelationshipList.Add(tmpIUserRelationship);
                        }
                        tmpUserRelationshipList.AddRange(newUserRelationshipList);

                        friendFriendsInfo[userFriendInfo.Iri].SetConcreteData(tmpUserRelationshipList);
                    }
                    else
                    {
                        // The first page for a friend is stored as a copy of the whole
                        // UserFriendInfos made with the same JsonUtility round trip.
                        string jsonString = JsonUtility.ToJson(userFriendInfo, true);
                        UserFriendInfos tmpUserFriendInfos = new UserFriendInfos();
                        JsonUtility.FromJsonOverwrite(jsonString, tmpUserFriendInfos);

                        friendFriendsInfo.Add(userFriendInfo.Iri, tmpUserFriendInfos);
                    }

                    // Without isRetrieveAll, each friend gets only the first page and no further
                    // request is sent.
                    if (isRetrieveAll)
                    {
                        // For example, From 0, Size 50 and Total 120 gives 50 <= 120, so the
                        // friend needs more. From 100 gives 150 > 120, so that friend is done.
                        if (userFriendInfo.From + userFriendInfo.Size <= userFriendInfo.Total)
                        {
                            Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Should retrieve more data for {SyncStringUtils.GetHideString(userFriendInfo.Iri, 3)}.");
                            getRestInfoIris.Add(userFriendInfo.Iri);

                            // Every friend that still needs data overwrites these values, so the
                            // last one decides the offset, and all remaining iris share one next
                            // request.
                            getFriendFriendsFrom = userFriendInfo.From;
                            getFriendFriendsSize = userFriendInfo.Size;
                        }
                        else
                        {
                            Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] No more data for {SyncStringUtils.GetHideString(userFriendInfo.Iri, 3)}.");
                        }
                    }
                }

                if (getRestInfoIris.Count > 0)
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Start retrieving more data. From {getFriendFriendsFrom + getFriendFriendsSize} size {getFriendFriendsSize}");

                    // The next offset is the last page's From + Size, and the page size goes back
                    // to retrieveDataNumberPerRequest. The same two callbacks are passed again, so
                    // paging repeats until no friend needs more.
                    GetFriendMutualFriendsAndRelatedFriends(getFriendFriendsFrom + getFriendFriendsSize, retrieveDataNumberPerRequest, getRestInfoIris, service, appRequestTime, OnGetFriendFriendsCompleted, OnGetFriendFriendsFailed);
                }
                else
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Requested data of all friends retrieved. {friendFriendsInfo.Count}");

                    // Builds a list of distinct, non-empty iris of all friends-of-friends so each
                    // avatar is asked for only once.
                    List<string> needRetrieveHeadIcons = new List<string>();

                    foreach (KeyValuePair<string, UserFriendInfos> userFriendInfo in friendFriendsInfo)
                    {
                        if (userFriendInfo.Value.Data != null)
                        {
                            foreach (IUserRelationship userRelationship in userFriendInfo.Value.Data)
                            {
                                if (userRelationship != null && !string.IsNullOrEmpty(userRelationship.Iri) && !needRetrieveHeadIcons.Contains(userRelationship.Iri))
                                {
                                    needRetrieveHeadIcons.Add(userRelationship.Iri);
                                }
                            }
                        }
                    }
                    if (needRetrieveHeadIcons.Count > 0)
                    {
                        Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Start retrieving friend's friends avatar head icon url. Count: ({needRetrieveHeadIcons.Count})");
                        // Both the success and the error callback end by giving the collected data
                        // to onCompleted. After an icon failure, the entries simply keep whatever
                        // HeadIconDataUrl they had.
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(needRetrieveHeadIcons, () =>
                        {
                            Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Get friend's friends avatar head icon url success.");

                            foreach (KeyValuePair<string, UserFriendInfos> userFriendInfo in friendFriendsInfo)
                            {
                                if (userFriendInfo.Value.Data == null)
                                {
                                    continue;
                                }
                                // Casts each entry to UserRelationship so that HeadIconDataUrl can
                                // be set on the stored object.
                                foreach (UserRelationship userRelationship in userFriendInfo.Value.Data)
                                {
                                    userRelationship.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(userRelationship.Iri);
                                }
                            }

                            // Follows the order of the original iris and skips any iri with no
                            // response. An iri that appears twice in the input appears twice here.
                            List<UserFriendInfos> retList = new List<UserFriendInfos>();
                            foreach (string iri in iris)
                            {
                                if (friendFriendsInfo.ContainsKey(iri))
                                {
                                    retList.Add(friendFriendsInfo[iri]);
                                }
                            }
                            onCompleted?.Invoke(retList);
                        },
                        (string errString) =>
                        {
                            Debug.LogError($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Failed to get head icon url for friend's friends.");

                            List<UserFriendInfos> retList = new List<UserFriendInfos>();
                            foreach (string iri in iris)
                            {
                                if (friendFriendsInfo.ContainsKey(iri))
                                {
                                    retList.Add(friendFriendsInfo[iri]);
                                }
                            }
                            onCompleted?.Invoke(retList);
                        });
                    }
                    else
                    {
                        // No friend-of-friend entries were found, so the result is returned
                        // without an avatar request.
                        Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsCompleted] Do not need to retrieve head icons");
                        List<UserFriendInfos> retList = new List<UserFriendInfos>();
                        foreach (string iri in iris)
                        {
                            if (friendFriendsInfo.ContainsKey(iri))
                            {
                                retList.Add(friendFriendsInfo[iri]);
                            }
                        }
                        onCompleted?.Invoke(retList);
                    }
                }
            }

            // Any failed page goes straight to onFailed. Pages already merged are dropped and no
            // further request is sent.
            void OnGetFriendFriendsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList][OnGetFriendFriendsFailed] " + errorResponse.Msg + " " + errorResponse.Code);

                onFailed?.Invoke(errorResponse);
            }

            Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveFriendFriendsList] Start retrieving data. From {getFriendFriendsFrom} size {size}");
            // Only this first request uses the size parameter; later pages use
            // retrieveDataNumberPerRequest.
            GetFriendMutualFriendsAndRelatedFriends(getFriendFriendsFrom, size, iris, service, appRequestTime, OnGetFriendFriendsCompleted, OnGetFriendFriendsFailed);
        }

        #endregion

        #endregion

        #region Sent Friend Request

        #region API call - Retrieve
        /// <summary>
        /// Fetches all pages of the friend requests this user has sent, replaces
        /// sentFriendRequestList, adds head icon URLs and raises
        /// FriendGraphSentFriendRequestRefresh. A call whose requestTime is older than the last
        /// completed retrieval is ignored.
        /// </summary>
        public void RetrieveSentRequests(long requestTime)
        {
            if (requestTime < lastRetrieveSentFriendRequestDataTime)
            {
                Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveSentRequests] Newer data has already retrieved.");
                return;
            }

            // Pages collect here, so the shared list changes only once every page has arrived.
            List<UserRelationship> tmpSentFriendRequestList = new List<UserRelationship>();

            // The first request uses the default page size. The local callback below is visible
            // here because C# local functions can be called before their declaration.
            GetSentFriendRequests(0, retrieveDataNumberPerRequest, requestTime, OnGetSentRequestCompleted, OnGetSentRequestFailed);

            void OnGetSentRequestCompleted(FriendGraphSession session, long requestTime, IUsers response)
            {
                // A null response ends the retrieval: the list keeps its old contents and no
                // refresh event is raised.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] Null data.");
                    return;
                }

                Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] From {response.From} size {response.Size} total {response.Total}");

                foreach (IUserRelationship userRelationship in response.Data)
                {
                    // Copies the listed fields into a new object. HeadIconDataUrl is left empty
                    // here and filled in after the avatar lookup.
                    UserRelationship newRequest = new UserRelationship
                    {
                        Name = userRelationship.Name,
                        PreferredUsername = userRelationship.PreferredUsername,
                        NickName = userRelationship.NickName,
                        Iri = userRelationship.Iri,
                        Status = userRelationship.Status,
                        CreateTime = userRelationship.CreateTime,
                        OnlineStatus = userRelationship.OnlineStatus,
                        OnlineLocation = userRelationship.OnlineLocation,
                        OnlineLocationUrl = userRelationship.OnlineLocationUrl,
                    };
                    tmpSentFriendRequestList.Add(newRequest);
                }

                // More pages are asked for while From + Size <= Total, using the size the server
                // reported. For example, From 0, Size 50, Total 70 leads to a request from 50.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetSentFriendRequests(response.From + response.Size, response.Size, requestTime, OnGetSentRequestCompleted, OnGetSentRequestFailed);
                }
                else
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] No more data.");
                    sentFriendRequestList.Clear();
                    sentFriendRequestList.AddRange(tmpSentFriendRequestList);

                    // Sets the staleness guard as soon as paging ends. The avatar success path
                    // sets it again, so later calls with older times are skipped.
                    lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                    List<string> iris = sentFriendRequestList.Select(x => x.Iri).ToList();
                    if (iris.Count > 0)
                    {
                        // The refresh event is raised on avatar success, on avatar failure and
                        // when the list is empty, so listeners always hear once paging completes.
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(iris, () =>
                        {
                            foreach (UserRelationship userRelationship in sentFriendRequestList)
                            {
                                userRelationship.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(userRelationship.Iri);
                            }

                            lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                            CommonComponent.EventBus.TriggerEvent(new FriendGraphSentFriendRequestRefresh());
                        },
                        (string errString) =>
                        {
                            Debug.LogError($"[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] Failed to get head icon url for sent requests.");

                            CommonComponent.EventBus.TriggerEvent(new FriendGraphSentFriendRequestRefresh());
                        });
                    }
                    else
                    {
                        CommonComponent.EventBus.TriggerEvent(new FriendGraphSentFriendRequestRefresh());
                    }
                }
            }
        }

        /// <summary>
        /// Only logs. The list and the staleness time stay as they were and no refresh event is
        /// raised.
        /// </summary>
        static void OnGetSentRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveSentRequests][onFailed]");
        }
        #endregion

        #endregion

        #region Received Friend Request

        #region API call - Retrieve
        /// <summary>
        /// Does the same as RetrieveSentRequests for requests received from others. It writes
        /// receivedFriendRequestList and its own staleness time and raises
        /// FriendGraphReceivedFriendRequestRefresh.
        /// </summary>
        public void RetrieveReceivedRequests(long requestTime)
        {
            if (requestTime < lastRetrieveReceivedFriendRequestDataTime)
            {
                Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests] Newer data has already retrieved.");
                return;
            }

            // Pages collect here so receivedFriendRequestList is replaced only after the last
            // page.
            List<UserRelationship> tmpReceivedFriendRequestList = new List<UserRelationship>();

            GetReceivedFriendRequests(0, retrieveDataNumberPerRequest, requestTime, OnGetReceivedRequestCompleted, OnGetReceivedRequestFailed);

            void OnGetReceivedRequestCompleted(FriendGraphSession session, long requestTime, IUsers response)
            {
                // A null response stops here with no refresh event and the old list unchanged.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Null data.");
                    return;
                }

                Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] From {response.From} size {response.Size} total {response.Total}");

                foreach (IUserRelationship userRelationship in response.Data)
                {
                    // Copies the same fields as for sent requests; the head icon URL is filled in
                    // later.
                    UserRelationship newRequest = new UserRelationship
                    {
                        Name = userRelationship.Name,
                        PreferredUsername = userRelationship.PreferredUsername,
                        NickName = userRelationship.NickName,
                        Iri = userRelationship.Iri,
                        Status = userRelationship.Status,
                        CreateTime = userRelationship.CreateTime,
                        OnlineStatus = userRelationship.OnlineStatus,
                        OnlineLocation = userRelationship.OnlineLocation,
                        OnlineLocationUrl = userRelationship.OnlineLocationUrl,
                    };
                    tmpReceivedFriendRequestList.Add(newRequest);
                }

                // The paging rule matches the sent path: it continues from From + Size with the
                // size the server reported.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Get more data. From {response.From + response.Size} size {response.Size}");
                    GetReceivedFriendRequests(response.From + response.Size, response.Size, requestTime, OnGetReceivedRequestCompleted, OnGetReceivedRequestFailed);
                }
                else
                {
                    Debug.Log($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] No more data.");
                    receivedFriendRequestList.Clear();
                    receivedFriendRequestList.AddRange(tmpReceivedFriendRequestList);

                    // Marks this retrieval as the newest, so earlier-stamped calls return at the
                    // guard.
                    lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                    List<string> iris = receivedFriendRequestList.Select(x => x.Iri).ToList();
                    if (iris.Count > 0)
                    {
                        // Each outcome of the avatar lookup raises the refresh event; only on
                        // success are head icon URLs written.
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(iris, () =>
                        {
                            foreach (UserRelationship userRelationship in receivedFriendRequestList)
                            {
                                userRelationship.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(userRelationship.Iri);
                            }

                            lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                            CommonComponent.EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());
                        },
                        (string errString) =>
                        {
                            Debug.LogError($"[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Failed to get head icon url for received requests.");

                            CommonComponent.EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());
                        });
                    }
                    else
                    {
                        CommonComponent.EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());
                    }
                }
            }
        }

        /// <summary>
        /// Logs only; nothing is updated and listeners are not told.
        /// </summary>
        static void OnGetReceivedRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onFailed]");
        }
        #endregion

        #endregion
    }
}
