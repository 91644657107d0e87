/*
 * Fetches address-book data from the friend graph session page by page and folds it into the
 * manager's cached lists, shared fields and events. Each Retrieve or Search method starts at
 * offset 0 with retrieveDataNumberPerRequest items, and its local completion handler calls itself
 * with the next offset until the response's From + Size passes Total. When paging ends, the
 * sent-request, received-request and chat lists are swapped for the new data and the added and
 * removed entries go out on the EventBus. Search methods instead hand their filled list to a
 * callback. The rest are lookups over friendList and chatsList, current-user serialization that
 * applies the location and status settings, user creation, and thin wrappers that forward to the
 * session or report a session error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using static FriendGraph.Model.Configs;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Users;
using static FriendGraph.FriendGraphSession;
using FriendGraph.DelegateListeners;
using DelegateListeners = FriendGraph.DelegateListeners;
using UserRelationship = FriendGraph.Model.UserRelationship;

namespace VRMeeting.AddressBook
{
public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, DelegateListeners.IFriendListDelegate<FriendGraphSession>, IDelegateListener, IFriendRequestsDelegate, DelegateListeners.IFriendRequestsDelegate<FriendGraphSession>, INotesChangedDelegate, DelegateListeners.INotesChangedDelegate<FriendGraphSession>, IChatListUpdateDelegate, DelegateListeners.IChatListUpdateDelegate<FriendGraphSession>, ISDKErrorDelegate, DelegateListeners.ISDKErrorDelegate<FriendGraphSession>, IUserOnlineStatusUpdateDelegate, DelegateListeners.IUserOnlineStatusUpdateDelegate<FriendGraphSession>, IFriendGroupMemberUpdateDelegate, DelegateListeners.IFriendGroupMemberUpdateDelegate<FriendGraphSession>
{
    /// <summary>
    /// Gets mutual-friend data for each IRI in iris, then fills in every mutual friend's head icon
    /// URL before handing the list to onCompleted. onCompleted is still called if the icon lookup
    /// fails, so it fires on every path except a failed friend graph request, which goes to
    /// onFailed instead.
    /// </summary>
    public void RetrieveFriendMutualFriendsWithHeadIconUrl(
        List<string> iris,
        string service,
        long appRequestTime,
        Action<List<UserFriendInfos>> onCompleted,
        Action<ErrorResponse> onFailed)
    {
        Debug.Log(string.Format(
            "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl] Service {0}, request time {1}",
            service, appRequestTime));

        // The local functions below are declared after this call but can be passed here, because
        // C# local functions may be used anywhere in their enclosing method.
        GetFriendMutualFriends(iris, service, appRequestTime, OnRetrieveFriendMutualFriendsCompleted,
            OnRetrieveFriendMutualFriendsFailed);

        // Builds the result list from the response and collects the IRIs that need avatar lookups.
        // The icon URLs are filled in on the same UserFriendInfos objects that end up in
        // finalMutualFriendInfosList.
        void OnRetrieveFriendMutualFriendsCompleted(
            FriendGraphSession session, long requestTime, IDatas<IUserFriendInfos> responseDatas)
        {
            Debug.Log(string.Format(
                "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Request time: {0}, data count: {1}",
                requestTime, responseDatas.Data.Count));

            List<UserFriendInfos> finalMutualFriendInfosList = new List<UserFriendInfos>();

            foreach (var mutualFriendInfoses in responseDatas.Data)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Mutual friend count of user {0}: {1}",
                    SyncStringUtils.GetHideString(mutualFriendInfoses.Iri, 3), mutualFriendInfoses.Total));

                // Serializing to JSON and overwriting a new UserFriendInfos copies the
                // interface-typed response item into the concrete type, carrying over whatever
                // JsonUtility can serialize.
                var tmpJsonString = JsonUtility.ToJson(mutualFriendInfoses, true);
                var tmpData = new UserFriendInfos();
                JsonUtility.FromJsonOverwrite(tmpJsonString, tmpData);
                finalMutualFriendInfosList.Add(tmpData);
            }

            // Collects each distinct, non-empty mutual-friend IRI across all users, so an IRI
            // shared by two users is fetched only once. For example, users with mutual friends {a,
            // b} and {b, c} give the list [a, b, c].
            List<string> iriList = new List<string>();
            foreach (var frInfo in finalMutualFriendInfosList)
            {
                if (frInfo != null && frInfo.Data != null)
                {
                    foreach (var mutualFr in frInfo.Data)
                    {
                        if (mutualFr != null)
                        {
                            if (!string.IsNullOrEmpty(mutualFr.Iri))
                            {
                                if (!iriList.Contains(mutualFr.Iri))
                                {
                                    iriList.Add(mutualFr.Iri);
                                }
                            }
                        }
                    }
                }
            }

            // With no IRIs to look up, the avatar manager is not called and the list goes straight
            // to onCompleted.
            if (iriList.Count > 0)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Start retrieving mutual friends avatar head icon url. Count: ({0})",
                    iriList.Count));
                // Once the avatar data is loaded, each mutual friend's HeadIconDataUrl is read
                // back from the avatar manager by IRI.
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(iriList, () =>
                {
                    Debug.Log(
                        "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Get mutual friends avatar head icon url success.");
                    // Update head icon url
                    foreach (var frInfo in finalMutualFriendInfosList)
                    {
                        foreach (var mutualFr in frInfo.Data)
                        {
                            mutualFr.HeadIconDataUrl =
                                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(mutualFr
                                    .Iri);
                        }
                    }
                    
                    onCompleted?.Invoke(finalMutualFriendInfosList);
                }, (errString) =>
                {
                    Debug.LogError(
                        "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Failed to get head icon url for mutual friends.");
                    // An icon failure is logged but the list is still returned, with
                    // HeadIconDataUrl left as it came from the response.
                    onCompleted?.Invoke(finalMutualFriendInfosList);
                });
            }
            else
            {
                Debug.Log(
                    "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsCompleted] Do not need to retrieve head icons.");
                onCompleted?.Invoke(finalMutualFriendInfosList);
            }
        }

        // Only the error's message and code are logged here; the ErrorResponse itself is passed on
        // to the caller's onFailed.
        void OnRetrieveFriendMutualFriendsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.Log(
                "[VRMeetingAddressBookDataManager][RetrieveFriendMutualFriendsWithHeadIconUrl][OnRetrieveFriendMutualFriendsFailed] " +
                errorResponse.Msg + " " + errorResponse.Code);
            onFailed?.Invoke(errorResponse);
        }
    }

    /// <summary>
    /// Reloads every sent friend request by paging, replaces sentFriendRequestList when the last
    /// page arrives, and raises FriendGraphSentFriendRequestsChanged with the IRIs added and
    /// removed since the previous list.
    /// </summary>
    private void RetrieveSentRequests()
    {
        // Pages build up in this local list, captured by the completion handler, so
        // sentFriendRequestList keeps its old contents until the final page is in.
        var tmpSentFriendRequestList = new List<UserRelationship>();

        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveSentRequests] From 0, size {0}",
            retrieveDataNumberPerRequest));

        // Without fgm nothing is requested, no event is raised and the last-retrieve time stays as
        // it was.
        if (fgm == null)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveSentRequests] FriendGraphManager instance is null.");
            return;
        }

        // The first page starts at 0. Later pages reuse the requestTime that the session hands
        // back to the handler.
        GetSentFriendRequests(0, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds()
            , OnRetrieveSentRequestsCompleted, OnRetrieveSentRequestsFailed);

        // Handles every page, including the follow-up pages that it requests itself.
        void OnRetrieveSentRequestsCompleted(FriendGraphSession session, long requestTime, IUsers response)
        {
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] From {0} size {1} total {2}",
                response.From, response.Size, response.Total));

            foreach (var responseData in response.Data)
            {
                // Same JSON round trip as the mutual-friend path: it turns each IUsers item into a
                // concrete UserRelationship.
                var tmpJsonString = JsonUtility.ToJson(responseData, true);
                var tmpData = new UserRelationship();
                JsonUtility.FromJsonOverwrite(tmpJsonString, tmpData);
                tmpSentFriendRequestList.Add(tmpData);
            }

            // Asks for another page while From + Size <= Total. For example, with size 20 and
            // total 45 the pages start at 0, 20 and 40, and after the page at 40, 60 > 45 stops
            // paging. With total 40, 40 <= 40 still asks for one more page at offset 40.
            if (response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveSentRequests][onCompleted] Get more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                GetSentFriendRequests(response.From + response.Size, response.Size, requestTime, OnRetrieveSentRequestsCompleted, OnRetrieveSentRequestsFailed);
            }
            else
            {
                Debug.Log("[VRMeetingAddressBookDataManager][RetrieveSentRequests][OnRetrieveSentRequestsCompleted] No more data.");

                // The time is stamped only after a full, successful pass. A failed page leaves it
                // unchanged.
                lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // Both lists hold IRIs, so the comparison goes by IRI and not by object identity.
                var oldIriList = new List<string>();
                var tmpIriList = new List<string>();
                foreach (var sentFriendRequest in sentFriendRequestList)
                {
                    oldIriList.Add(sentFriendRequest.Iri);
                }
                foreach (var r in tmpSentFriendRequestList)
                {
                    tmpIriList.Add(((IIri)r).Iri);
                }

                // Except works as a set difference and also drops duplicates. For example, old {a,
                // b} and new {b, c} give added [c] and removed [a].
                List<string> addedIriList = tmpIriList.Except(oldIriList).ToList();
                List<string> removedIriList = oldIriList.Except(tmpIriList).ToList();

                var removedCount = sentFriendRequestList.RemoveAll(a => a.Iri != null);

                // The old list is replaced by a new list built from the fetched requests. The diff
                // was taken first because it needs the old IRIs.
                sentFriendRequestList = new List<IUserRelationship>(tmpSentFriendRequestList);

                // Subscribers get only the IRIs that changed. The full data is in
                // sentFriendRequestList, which is already updated when the event fires.
                CommonComponent.EventBus.TriggerEvent<FriendGraphSentFriendRequestsChanged>(new FriendGraphSentFriendRequestsChanged(addedIriList, removedIriList));
            }
        }

        // On failure only a log is written: there is no event, the list stays the same and no
        // retrieve time is set.
        void OnRetrieveSentRequestsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][RetrieveSentRequests][OnRetrieveSentRequestsFailed] " + errorResponse.Msg);
        }
    }

    /// <summary>
    /// Mirrors RetrieveSentRequests for incoming requests: it pages through everything, replaces
    /// receivedFriendRequestList and raises FriendGraphReceivedFriendRequestsChanged with the IRIs
    /// added and removed.
    /// </summary>
    private void RetrieveReceivedRequests()
    {
        var tmpReceivedFriendRequestList = new List<UserRelationship>();

        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests] From 0, size {0}",
            retrieveDataNumberPerRequest));

        if (fgm == null)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests] FriendGraphManager instance is null.");
            return;
        }

        GetReceivedFriendRequests(0, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds()
            , OnRetrieveReceivedRequestsCompleted, OnRetrieveReceivedRequestsFailed);

        void OnRetrieveReceivedRequestsCompleted(FriendGraphSession session, long requestTime, IUsers response)
        {
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] From {0} size {1} total {2}",
                response.From, response.Size, response.Total));

            foreach (var responseData in response.Data)
            {
                var tmpJsonString = JsonUtility.ToJson(responseData, true);
                var tmpData = new UserRelationship();
                JsonUtility.FromJsonOverwrite(tmpJsonString, tmpData);
                tmpReceivedFriendRequestList.Add(tmpData);
            }

            // Uses the same paging rule as the sent requests: another page is requested while From
            // + Size <= Total.
            if (response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Get more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                GetReceivedFriendRequests(response.From + response.Size, response.Size,
                    requestTime, OnRetrieveReceivedRequestsCompleted,
                    OnRetrieveReceivedRequestsFailed);
            }
            else
            {
                Debug.Log("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][OnRetrieveReceivedRequestsCompleted] No more data.");

                lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                var oldIriList = new List<string>();
                var tmpIriList = new List<string>();
                foreach (var receivedFriendRequest in receivedFriendRequestList)
                {
                    oldIriList.Add(receivedFriendRequest.Iri);
                }
                foreach (var r in tmpReceivedFriendRequestList)
                {
                    tmpIriList.Add(((IIri)r).Iri);
                }

                List<string> addedIriList = tmpIriList.Except(oldIriList).ToList();
                List<string> removedIriList = oldIriList.Except(tmpIriList).ToList();

                // The diff is computed above, before the list is replaced, so the event compares
                // old and new IRIs.
                var removedCount = receivedFriendRequestList.RemoveAll(a => a.Iri != null);

                receivedFriendRequestList = new List<IUserRelationship>(tmpReceivedFriendRequestList);

                CommonComponent.EventBus.TriggerEvent<FriendGraphReceivedFriendRequestsChanged>(
                    new FriendGraphReceivedFriendRequestsChanged(addedIriList, removedIriList));
            }
        }

        void OnRetrieveReceivedRequestsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][OnRetrieveReceivedRequestsFailed] " + errorResponse.Msg);
        }
    }

    /// <summary>
    /// Loads the full friend list for serviceName into searchFriendList and passes that list to
    /// completedCallback. isRetrievedFriendList is false while the load runs.
    /// </summary>
    public void SearchFriends(Action<List<IUserRelationship>> completedCallback)
    {
        // Set first so that code reading the flag sees that a load is in progress until one of the
        // paths below sets it back to true.
        isRetrievedFriendList = false;
        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends] From 0, size {0}",
            retrieveDataNumberPerRequest));
        // Without fgm the callback still fires, with searchFriendList as it stood, which is not
        // cleared on this path.
        if (fgm == null)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends] FriendGraphManager instance is null.");
            isRetrievedFriendList = true;
            completedCallback?.Invoke(searchFriendList);
            return;
        }

        // The callback receives this field itself, not a copy, so a later SearchFriends call
        // clears the list a caller may still hold.
        searchFriendList.Clear();
        GetFriendList(serviceName, 0, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds()
            , OnSearchFriendsCompleted, OnSearchFriendsFailed);

        void OnSearchFriendsCompleted(FriendGraphSession session, long requestTime, IUsers response)
        {
            Debug.Log(string.Format(
                "[VRMeetingAddressBookDataManager][SearchFriends][OnSearchFriendsCompleted] From {0} size {1} total {2}",
                response.From, response.Size, response.Total));

            // Response items are added as they come, without the JSON copy used by the request
            // lists.
            foreach (var userRelationship in response.Data)
            {
                searchFriendList.Add(userRelationship);
            }

            // Follow-up pages stop by the same From + Size <= Total rule.
            if (response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][SearchFriends][OnSearchFriendsCompleted] Get more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                GetFriendList(serviceName, response.From + response.Size, response.Size, requestTime, OnSearchFriendsCompleted, OnSearchFriendsFailed);
            }
            else
            {
                Debug.Log(
                    "[VRMeetingAddressBookDataManager][SearchFriends][OnSearchFriendsCompleted] No more data.");
                isRetrievedFriendList = true;
                completedCallback?.Invoke(searchFriendList);
            }
        }

        // Failure also ends the load: the flag is reset and the callback gets whatever pages
        // arrived before the error.
        void OnSearchFriendsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][SearchFriends][OnSearchFriendsFailed] " + errorResponse.Msg);
            
            isRetrievedFriendList = true;
            completedCallback?.Invoke(searchFriendList);
        }
    }
    /// <summary>
    /// Pages through sent friend requests that match keyword, collecting them in
    /// searchSentFriendRequestList, which completedCallback then receives.
    /// </summary>
    public void SearchSentFriendRequests(string keyword, Action<List<IUserRelationship>> completedCallback)
    {
        long currentRequestTime = 0;

        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchSentFriendRequests] From 0, size {0}",
            retrieveDataNumberPerRequest));

        searchSentFriendRequestList.Clear();
        // This single timestamp is captured by the handler and reused for every page, where the
        // other retrieval methods pass on the requestTime from the callback.
        currentRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

        SearchSendedFriendRequests(keyword, 0, retrieveDataNumberPerRequest, currentRequestTime,
            OnSearchSentFriendRequestsCompleted,
            OnSearchSentFriendRequestsFailed);

        void OnSearchSentFriendRequestsCompleted(FriendGraphSession session, long requestTime, IUsers response)
        {
            Debug.Log(string.Format(
                "[VRMeetingAddressBookDataManager][SearchSentFriendRequests][OnSearchFriendsCompleted] From {0} size {1} total {2}",
                response.From, response.Size, response.Total));

            foreach (var userRelationship in response.Data)
            {
                searchSentFriendRequestList.Add(userRelationship);
            }

            if (response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][SearchSentFriendRequests][OnSearchFriendsCompleted] Get more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                // The keyword stays the same for every page, so all pages belong to the same
                // search.
                SearchSendedFriendRequests(keyword, response.From + response.Size, response.Size, currentRequestTime,
                    OnSearchSentFriendRequestsCompleted,
                    OnSearchSentFriendRequestsFailed);
            }
            else
            {
                Debug.Log(
                    "[VRMeetingAddressBookDataManager][SearchSentFriendRequests][OnSearchFriendsCompleted] No more data.");
                completedCallback?.Invoke(searchSentFriendRequestList);
            }
        }

        void OnSearchSentFriendRequestsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][OnSearchSentFriendRequestsFailed] " + errorResponse.Msg);
        }
    }


    /// <summary>
    /// Reloads all chats into updatedChatsList, then replaces chatsList and raises
    /// FriendGraphChatsChanged with the chats removed and added. It does nothing when chat features
    /// are turned off.
    /// </summary>
    public void RetrieveChats()
    {
        // This is the only early exit. The agreement checks below only log.
        if (!AddressBookUtils.isSupportChatFuncs)
        {
            return;
        }

        // Each unmet agreement condition gets its own error log, so one call can write up to
        // three.
        if (!HasGotUserAgreeUseCommunityService ||
            !UserHasSetAgreeUseCommunityService || !IsUserAgreeUseCommunityService)
        {
            if (!HasGotUserAgreeUseCommunityService)
            {
                Debug.LogError(
                    "[VRMeetingAddressBookDataManager][RetrieveChats] Has not retrieved user agreement data of community service.");
            }

            if (!UserHasSetAgreeUseCommunityService)
            {
                Debug.LogError(
                    "[VRMeetingAddressBookDataManager][RetrieveChats] User has not set agreement data.");
            }

            if (!IsUserAgreeUseCommunityService)
            {
                Debug.LogError(
                    "[VRMeetingAddressBookDataManager][RetrieveChats] User does not agree to use Chat.");
            }
        }

        // Cleared before the first request because pages are appended with AddRange. chatsList
        // stays unchanged until the last page.
        updatedChatsList.Clear();

        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveChats] From 0, size {0}",
            retrieveDataNumberPerRequest));

        GetChats(0, retrieveDataNumberPerRequest, DateTimeOffset.Now
            .ToUnixTimeMilliseconds()
            , OnRetrieveChatsCompleted, OnRetrieveChatsFailed);

        // A null response or null Data stops the paging without any event and without updating
        // lastRetrieveChatsTime.
        void OnRetrieveChatsCompleted(FriendGraphSession session, long requestTime, IChats response)
        {
            if (response == null || response.Data == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveChats][onCompleted] Null data.");
                return;
            }

            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveChats][onCompleted] From {0} size {1} total {2}",
                response.From, response.Size, response.Total));

            // Chat items are kept as the session returns them, with no JSON copy, so the
            // comparison below runs on those objects.
            updatedChatsList.AddRange(response.Data);

            if (response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveChats][onCompleted] Get more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                GetChats(response.From + response.Size, response.Size, requestTime, OnRetrieveChatsCompleted,
                    OnRetrieveChatsFailed);
            }
            else
            {
                Debug.Log("[VRMeetingAddressBookDataManager][RetrieveChats][onCompleted] No more data.");

                // Stamped only when every page has arrived.
                lastRetrieveChatsTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // Update VRMeeting ChatsList
                var removedChatsList = chatsList.Except(updatedChatsList).ToList();
                // Except compares chats with their Equals, so a chat counts as added or removed
                // depending on how the chat type defines equality, not on TargetIri.
                var newAddChatsList = updatedChatsList.Except(chatsList).ToList();
                chatsList = new List<IChat>(updatedChatsList);

                // Pending chat-note notifications are dropped after a full reload, so
                // HasUnreadChat then goes only by each chat's UnreadCount.
                unHandleChatNotesNotificationList.Clear();

                // 通知VRMeeting ChatsList更新
                CommonComponent.EventBus.TriggerEvent<FriendGraphChatsChanged>(
                    new FriendGraphChatsChanged(removedChatsList, newAddChatsList));
            }
        }

        void OnRetrieveChatsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveChats][onFailed]");
        }
    }
    /// <summary>
    /// Returns muted chats starting at from. With isRetrieveAll false, only that one page of size
    /// items is fetched. With true, it keeps paging to the end before onCompleted.
    /// </summary>
    public void RetrieveMutedChats(int from, int size, bool isRetrieveAll, long appRequestTime,
        Action<List<Chat>> onCompleted, Action<ErrorResponse> onFailed)
    {
        List<Chat> muteChats = new List<Chat>();
        Debug.Log(string.Format(
            "[VRMeetingAddressBookDataManager][RetrieveMutedChats] From {0}, size {1}, retrieve all {2}",
            from, size, isRetrieveAll));

        // appRequestTime from the caller is used for the first page and for every later page.
        GetMutedChats(from, size, appRequestTime, onRetrieveMutedChatsCompleted, onRetrieveMutedChatsFailed);

        void onRetrieveMutedChatsCompleted(FriendGraphSession session, long requestTime, IChats response)
        {
            Debug.Log(string.Format(
                "[VRMeetingAddressBookDataManager][RetrieveMutedChats][onRetrieveMutedChatsCompleted] from {0}, total {1}, size {2}",
                response.From, response.Total, response.Size));

            foreach (var data in response.Data)
            {
                var tmpData = JsonUtility.ToJson(data, true);
                var tmpChat = new Chat();
                JsonUtility.FromJsonOverwrite(tmpData, tmpChat);
                muteChats.Add(tmpChat);
            }

            // Both conditions must hold to continue. For example, from 0, size 10, total 25 and
            // isRetrieveAll true fetch pages at 0, 10 and 20, then stop at 30 > 25.
            if (isRetrieveAll && response.From + response.Size <= response.Total)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][RetrieveMutedChats][onRetrieveMutedChatsCompleted] Got more data. From {0} size {1}",
                    response.From + response.Size, response.Size));
                GetMutedChats(response.From + response.Size, response.Size, appRequestTime,
                    onRetrieveMutedChatsCompleted, onRetrieveMutedChatsFailed);
            }
            else
            {
                Debug.Log(
                    "[VRMeetingAddressBookDataManager][RetrieveMutedChats][onRetrieveMutedChatsCompleted] No more data.");
                onCompleted?.Invoke(muteChats);
            }
        }

        void onRetrieveMutedChatsFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveMutedChats] Failed. Error msg: " +
                           errorResponse.Msg);
            onFailed?.Invoke(errorResponse);
        }
    }

    /// <summary>
    /// Returns the last path segment of the IRI, or an empty string for a null or empty IRI or one
    /// that Uri cannot parse. For example, a path ending in /users/abc gives "abc".
    /// </summary>
    public string GetBRARIBEXAccountByIri(string userIri)
    {
        try
        {
            if (!string.IsNullOrEmpty(userIri))
            {
                // new Uri throws for relative or malformed strings. The catch logs the exception
                // and returns an empty string.
                Uri uri = new Uri(userIri);
                return uri.Segments.Last();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[VRMeetingAddressBookDataManager][GetBRARIBEXAccountByIri] Exception: " + e.Message);
            return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds a user IRI by adding account to the prefix for the configured community host. It
    /// returns an empty string when there is no manager, no configs, or a host that is not PROD,
    /// Stage or DEV.
    /// </summary>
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

        // Only these three host types map to a prefix. For example, with Stage the result is
        // userIriUrlPrefixStage followed by account.
        if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.PROD)
        {
            return userIriUrlPrefixProd + account;
        }
        else if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.Stage)
        {
            return userIriUrlPrefixStage + account;
        }
        else if (FriendGraphManager.Instance.Configs.CommunityHost == BE_HostType.DEV)
        {
            return userIriUrlPrefixDev + account;
        }

        return "";
    }

    /// <summary>
    /// Returns the first chat in chatsList whose TargetIri equals targetIri, or null. It searches
    /// only the cached list and sends no request.
    /// </summary>
    public IChat GetChatByIri(string targetIri)
    {
        foreach (var chat in chatsList)
        {
            if (chat.TargetIri == targetIri)
            {
                return chat;
            }
        }

        return null;
    }

    /// <summary>
    /// Serializes the current user with Newtonsoft without applying the location or status
    /// settings. It returns an empty string when FriendGraph is not supported.
    /// </summary>
    public string GetCurrentUserSerializedString()
    {
        if (!AddressBookUtils.IsSupportFriendGraph)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentUserSerializedString] Not support FriendGraph.");
            return "";
        }
        
        return JsonConvert.SerializeObject(me);
    }
    
    /// <summary>
    /// Serializes the current user as others should see it, replacing location with an unknown
    /// location and status with offline when the matching setting is off.
    /// </summary>
    public string GetCurrentUserSerializedStringBySettings()
    {
        if (!AddressBookUtils.IsSupportFriendGraph)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentUserSerializedString] Not support FriendGraph.");
            return "";
        }

        var ret = JsonConvert.SerializeObject(me);

        // The serialize and deserialize round trip makes a separate copy, so hiding fields here
        // leaves me unchanged.
        UserRelationship myInfo = JsonConvert.DeserializeObject<UserRelationship>(ret);

        if (!showLocationSetting)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentUserSerializedString] Hide location.");
            myInfo.OnlineLocation = UserLocationUtils.GetLocationString(LocationType.Unknown, "");
        }

        if (!showOnlineStatusSetting)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][GetCurrentUserSerializedString] Hide status.");
            myInfo.OnlineStatus = UserStatusUtils.GetStatusString(VRMeeting.Users.UserStatus.Offline);
        }

        ret = JsonConvert.SerializeObject(myInfo);

        return ret;
    }

    /// <summary>
    /// Returns the first friend whose PreferredUsername matches exactly, or null. It searches only
    /// the cached friendList.
    /// </summary>
    public IUserRelationship GetFriendByPreferredName(string preferredName)
    {
        foreach (var friendRelationship in friendList)
        {
            if (friendRelationship.PreferredUsername == preferredName)
            {
                return friendRelationship;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the name of the first friend whose IRI contains accountId, or an empty string.
    /// </summary>
    public string GetFriendNameByAccountId(string accountId)
    {
        foreach (var friendRelationship in friendList)
        {
            // This is a substring match: an empty accountId matches the first friend, and one
            // account ID inside another can match the wrong friend. A null accountId makes
            // Contains throw.
            if (friendRelationship.Iri.Contains(accountId))
            {
                return friendRelationship.Name;
            }
        }

        return String.Empty;
    }

    /// <summary>
    /// True when any chat-note notification is pending or any cached chat has an unread count above
    /// zero. Pending notifications are checked first and settle the result on their own.
    /// </summary>
    public bool HasUnreadChat()
    {
        if (unHandleChatNotesNotificationList.Count > 0)
        {
            return true;
        }

        foreach (var chat in chatsList)
        {
            if (chat.ReadStatus.UnreadCount > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when either cached request list has at least one entry, whether or not it has been
    /// read.
    /// </summary>
    public bool HasRequests()
    {
        if (sentFriendRequestList.Count > 0 || receivedFriendRequestList.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks the user up by exact PreferredUsername in friendList. A null result means no friend by
    /// that name.
    /// </summary>
    public bool IsUserMyFriend(string preferredName)
    {
        var resultUserData = friendList.Find(x => x.PreferredUsername == preferredName);
        if (resultUserData == null || resultUserData.PreferredUsername != preferredName)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Matches by the same IRI substring test as GetFriendNameByAccountId, so the same empty and
    /// partial-match cases apply.
    /// </summary>
    public bool IsUserMyFriendByAccount(string accountId)
    {
        foreach (var friendRelationship in friendList)
        {
            if (friendRelationship.Iri.Contains(accountId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A received request counts as unread when its CreateTime is later than
    /// lastReadReceivedRequestCreateTime, the mark that SetReceivedRequestRead moves forward.
    /// </summary>
    public bool HasUnreadReceivedRequest()
    {
        Debug.Log("[VRMeetingAddressBookDataManager][HasUnreadReceivedRequest]");
        if (receivedFriendRequestList.Count == 0)
        {
            return false;
        }

        foreach (var receivedFriendRequest in receivedFriendRequestList)
        {
            // The first newer request returns true, so the log shows only that one request.
            if (receivedFriendRequest.CreateTime > lastReadReceivedRequestCreateTime)
            {
                Debug.Log(string.Format(
                    "[VRMeetingAddressBookDataManager][HasUnreadReceivedRequest] Found unread received request. Received {0}, last {1}",
                    receivedFriendRequest.CreateTime, lastReadReceivedRequestCreateTime));
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the read mark to the newest CreateTime among received requests, so
    /// HasUnreadReceivedRequest returns false until a later request arrives, then raises
    /// FriendGraphReadReceivedFriendRequest.
    /// </summary>
    public void SetReceivedRequestRead()
    {
        Debug.Log("[VRMeetingAddressBookDataManager][SetReceivedRequestRead]");
        foreach (var receivedFriendRequest in receivedFriendRequestList)
        {
            if (receivedFriendRequest.CreateTime > lastReadReceivedRequestCreateTime)
            {
                // Keeps a running maximum. For example, with a mark of 100 and requests at 90, 150
                // and 120, the mark ends at 150. With no requests the mark stays as it was.
                lastReadReceivedRequestCreateTime = receivedFriendRequest.CreateTime;
            }
        }

        CommonComponent.EventBus.TriggerEvent<FriendGraphReadReceivedFriendRequest>(
            new FriendGraphReadReceivedFriendRequest());
    }

    /// <summary>
    /// Creates a community user through fgm and, on success, stores it as me, updates the shared
    /// user data and the privacy settings, and starts a head icon lookup. The timestamps are
    /// stamped on success and on failure alike.
    /// </summary>
    public void CreateUser(string account, string name, string preferredUsername, string summary, Action onCompleted,
        Action<int, string, string> onFailed, bool searchable = false, bool showOnlineLocation = true,
        bool showOnlineStatus = true)
    {
        // Uses fgm directly, with no null check, unlike the retrieval methods.
        fgm.CreateBRARIBEX_User(account, name, preferredUsername, summary
            , DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnInternalCompleted, OnInternalFailed, searchable,
            showOnlineLocation, showOnlineStatus);

        // Timestamps are set before the null user check, so they are updated even when the method
        // returns early below.
        void OnInternalCompleted(FriendGraphSession session, long requestTime, IUser user)
        {
            Debug.Log("[VRMeetingAddressBookDataManager][CreateUser][OnInternalCompleted]");
            isCurrentUserNotFound = false;
            isRetrievedFriendList = true;
            lastRetrieveFriendListDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveChatsTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // Only the name, preferred name and IRI are copied into me. A null user is logged and
            // the method returns without calling onCompleted or onFailed.
            if (user != null)
            {
                me.PreferredUsername = user.PreferredUsername;
                me.Name = user.Name;
                me.Iri = user.Iri;
            }
            else
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][CreateUser][OnInternalCompleted] Returned user is null.");
                return;
            }

            // This step runs only when VRMeetingDataManager and its UsersData exist. The
            // serialized data applies showLocationSetting and showOnlineStatusSetting as they
            // stand at this point.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                VRMeetingDataManager.instance.UsersData.SetMyName(me.Name);
                VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());
            }

            amISearchable = searchable;
            showOnlineStatusSetting = showOnlineStatus;
            showLocationSetting = showOnlineLocation;

            // The head icon callback serializes the current user again, so the shared user data
            // picks up HeadIconDataUrl once the icon arrives.
            VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { user.Iri }, () =>
            {
                me.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());
            }, (errString) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][CreateUser][OnInternalCompleted] Failed to get my head icon url");
            });
            
            // onCompleted is called after GetUserAvatarData returns, not from its callbacks, so
            // the caller does not wait for the head icon.
            onCompleted?.Invoke();
        }

        // The error type is passed on as an int, together with the code and message, to fit
        // onFailed's signature.
        void OnInternalFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError(string.Format(
                "[VRMeetingAddressBookDataManager][CreateUser][OnInternalFailed] Type: {0}, code: {1}, msg: {2}",
                errorResponse.errorType, errorResponse.Code, errorResponse.Msg));
            isRetrievedFriendList = true;
            lastRetrieveFriendListDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastRetrieveChatsTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            onFailed?.Invoke((int)errorResponse.errorType, errorResponse.Code, errorResponse.Msg);
        }
    }

    // Creates the community user. Creating my own user keeps it as me; otherwise me is left as it is.
    // With isSendStateChangeEvent the listeners are told that the current user data changed.
    public void CreateUser(string account, string name, string preferredUsername, string summary, Action onCompleted,
        Action<int, string, string> onFailed, bool searchable, bool isCreateUserMyself, bool isSendStateChangeEvent,
        bool showOnlineLocation = true, bool showOnlineStatus = true)
    {
        // Wraps onCompleted so that the optional FriendGraphCurrentUserDataChanged event is raised
        // first, on both the self and the other-user path.
        Action onCreated = () =>
        {
            if (isSendStateChangeEvent)
            {
                CommonComponent.EventBus.TriggerEvent(new FriendGraphCurrentUserDataChanged());
            }
            onCompleted?.Invoke();
        };

        if (isCreateUserMyself)
        {
            CreateUser(account, name, preferredUsername, summary, onCreated, onFailed, searchable, showOnlineLocation,
                showOnlineStatus);
            return;
        }

        // For another user the session result is ignored, and fgm is called with no state or
        // timestamps updated, only onCreated or onFailed.
        fgm.CreateBRARIBEX_User(account, name, preferredUsername, summary, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            (session, requestTime, user) => onCreated(),
            (session, requestTime, errorResponse) =>
                onFailed?.Invoke((int)errorResponse.errorType, errorResponse.Code, errorResponse.Msg),
            searchable, showOnlineLocation, showOnlineStatus);
    }

    /// <summary>
    /// Forwards to the session when one is available. Otherwise onFailed gets a null session, the
    /// same requestTime and the session error response.
    /// </summary>
    public void GetCurrentUser(long requestTime, CompletedCallback<IUserRelationship> onCompleted, FailedCallback onFailed
        , string service = null)
    {
        // The same null-session guard repeats in each wrapper below, so callers always hear back
        // through one of the two callbacks.
        FriendGraphSession session = TryGetFriendGraphSession();
        if (session == null)
        {
            if (onFailed != null)
                onFailed(session, requestTime, CreateSessionErrorResponse());
        }
        else
        {
            session.GetCurrentUser(requestTime, onCompleted, onFailed, service);
        }
    }

    public void GetUserRelationship(string targetUserIri, long requestTime, CompletedCallback<IUserRelationship> onCompleted
        , FailedCallback onFailed, string service = null)
    {
        FriendGraphSession session = TryGetFriendGraphSession();
        if (session == null)
        {
            if (onFailed != null)
                onFailed(session, requestTime, CreateSessionErrorResponse());
        }
        else
        {
            session.GetUserRelationship(targetUserIri, requestTime, onCompleted, onFailed, service);
        }
    }

    /// <summary>
    /// Converts the account to an IRI first. For a host type with no prefix the session receives an
    /// empty IRI.
    /// </summary>
    public void GetUserRelationshipByBRARIBEXAccountId(string accountId, long requestTime, CompletedCallback<IUserRelationship> onCompleted
        , FailedCallback onFailed, string service = null)
    {
        FriendGraphSession session = TryGetFriendGraphSession();
        if (session == null)
        {
            if (onFailed != null)
                onFailed(session, requestTime, CreateSessionErrorResponse());
        }
        else
        {
            session.GetUserRelationship(GetUserIriByBRARIBEXAccount(accountId), requestTime, onCompleted, onFailed, service);
        }
    }

    /// <summary>
    /// Forwards the rename to the session. me is not changed here, so callers must update local
    /// state from onCompleted themselves.
    /// </summary>
    public void PatchUserName(string newName, long requestTime, CompletedCallback<IUserStatus> onCompleted
        , FailedCallback onFailed)
    {
        FriendGraphSession session = TryGetFriendGraphSession();
        if (session == null)
        {
            if (onFailed != null)
                onFailed(session, requestTime, CreateSessionErrorResponse());
        }
        else
        {
            session.PatchUserName(newName, requestTime, onCompleted, onFailed);
        }
    }
}

}
