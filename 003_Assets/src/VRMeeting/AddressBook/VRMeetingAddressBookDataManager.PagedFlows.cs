/*
 * Fetches complete, multi-page result sets from the friend graph service by chaining paged calls.
 * Each public method builds a completion callback that appends one page to a list. While From +
 * Size is at most Total, the callback reissues the same paged call for the next offset and passes
 * itself as the callback; once the pages run out it hands the accumulated list to the caller.
 * Results land in shared fields such as receivedFriendRequestList, friendList and the search
 * lists. The search methods stamp each run with a millisecond request time and ignore callbacks
 * whose request time does not match it.
 */
#pragma warning disable CS1998

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRARIBEX.UnityPlugin.Utility;
using FriendGraph;
using FriendGraph.Model;
using VRMeeting.Settings;
using VRMeeting.Log;
using BuzzWords;
using CommonComponent;
using VRMeeting.Events.FriendGraph;
using VRMeeting;
using System;
using VRMeeting.Events;
using VRM;
using VRMeeting.Events.FriendGraphSDK;
using VRMeeting.Events.UI;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using VRMeeting.VisualScripting;
using VRMeeting.AvatarSDK.Schemas;
using VRMeeting.ASM;
using VRMeeting.AssetInventory;
using VRMeeting.API;
using VRMeeting.Avatar;
using VRMeeting.Settings.API;
using VRMeeting.VRPP.Utility;
using System.Net.Http;
using VRMeeting.Settings.Cache;
using System.Runtime;
using Photon.Pun;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour,
        IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        /// <summary>
        /// Values are set explicitly and leave gaps: 1 to 11, then 101, then 201 and 202.
        /// </summary>
        public enum NotificationType
        {
            FriendList = 1,
            FriendReceiveRequest = 2,
            FriendSendRequest = 3,
            NoteUpdate = 4,
            GroupChatProfileUpdate = 5,
            GroupChatMemberUpdate = 6,
            GroupChatJoinOrLeave = 7,
            ChatListUpdate = 8,
            MutedNoteUpdate = 9,
            NoteReadNumUpdate = 10,
            OtherUserOnlineStatusUpdate = 11,
            UserOnlineStatusUpdate = 101,
            FriendGroupMemberAdd = 201,
            FriendGroupMemberRemove = 202,
        }

        /// <summary>
        /// Rebuilds receivedFriendRequestList from every page of received requests, then fills each
        /// entry's head icon URL and raises FriendGraphReceivedFriendRequestRefresh. Pages collect
        /// into a local list, which replaces the cached one only after the last page arrives. A
        /// failure midway therefore leaves the previous cache intact, and readers never see a
        /// half-filled list. onComplete runs on success, on avatar lookup failure and on request
        /// failure.
        /// </summary>
        public void UpdateReceivedFriendRequestFlowList(Action onComplete)
        {
            List<UserRelationship> tmpReceivedFriendRequestList = new List<UserRelationship>();
            CompletedCallback<IUsers> onRetrieveCompleted = null;
            // Declared as null first so that the lambda can refer to itself when it requests the
            // next page.
            onRetrieveCompleted = (session, requestTime, response) =>
            {
                // A null page stops the chain without calling onComplete and without touching the
                // cached list or timestamp.
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Null data.");
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                foreach (var user in response.Data)
                {
                    // Copies only the listed fields into a fresh UserRelationship. HeadIconDataUrl
                    // stays unset until the avatar lookup below.
                    UserRelationship tmpUser = new UserRelationship
                    {
                        Name = user.Name,
                        PreferredUsername = user.PreferredUsername,
                        NickName = user.NickName,
                        Iri = user.Iri,

                        Status = user.Status,
                        CreateTime = user.CreateTime,

                        OnlineStatus = user.OnlineStatus,
                        OnlineLocation = user.OnlineLocation,
                        OnlineLocationUrl = user.OnlineLocationUrl,
                    };
                    tmpReceivedFriendRequestList.Add(tmpUser);
                }

                // Paging continues while the next offset is at most Total. For example, From 0,
                // Size 20, Total 20 gives 0 + 20 <= 20, so one more page is requested from offset
                // 20. The chain ends once From + Size exceeds Total.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    // Follow-up pages reuse the requestTime the callback received. A failure on
                    // any later page calls onComplete with no log and discards the pages gathered
                    // so far.
                    GetReceivedFriendRequests(response.From + response.Size, response.Size, requestTime, onRetrieveCompleted, (session, requestTime, errorResponse) => { onComplete(); });
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] No more data."));
                    // Clear and AddRange keep the same list object, so any holder of
                    // receivedFriendRequestList sees the new contents.
                    receivedFriendRequestList.Clear();
                    receivedFriendRequestList.AddRange(tmpReceivedFriendRequestList);

                    // Stamped before the avatar lookup so the timestamp advances even if that
                    // lookup fails; the success path stamps it again.
                    lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                    List<string> userIriList = receivedFriendRequestList.Select(x => x.Iri).ToList();
                    // With no requests, the avatar lookup is skipped and the refresh event fires
                    // directly.
                    if (userIriList.Count > 0)
                    {
                        // The success callback refreshes the icons and the timestamp. The failure
                        // callback keeps the list but leaves the icons unset. Both raise the
                        // refresh event before calling onComplete.
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(userIriList, () =>
                        {
                            foreach (UserRelationship user in receivedFriendRequestList)
                            {
                                // Runs over the cached list, not the local one; both hold the same
                                // UserRelationship objects.
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                            }
                            lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                            EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());
                            onComplete();
                        },
                        (string errString) =>
                        {
                            Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onCompleted] Failed to get head icon url for received requests.");
                            EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());

                            onComplete();
                        });
                    }
                    else
                    {
                        EventBus.TriggerEvent(new FriendGraphReceivedFriendRequestRefresh());
                        onComplete();
                    }
                }
            };
            // The first page starts at offset 0 and passes the last retrieve time as its request
            // time.
            GetReceivedFriendRequests(0, UserAddressBookManager.instance.friendReceiveNotificationPageSize, lastRetrieveReceivedFriendRequestDataTime, onRetrieveCompleted, (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveReceivedRequests][onFailed] Code: " + errorResponse?.Code + ", Message: " + errorResponse?.Msg);
                onComplete();
            });
        }

        /// <summary>
        /// Loads the notes of one chat page by page until a page contains targetNoteIri or the
        /// pages run out, then passes every loaded note and the last request time to onComplete.
        /// The page holding the target is returned whole, so the list can extend past the target.
        /// With an empty targetNoteIri, only the first page is loaded.
        /// </summary>
        public void GetChatNotesWithIri(string targetChatIri, long from, long size, string targetNoteIri, Action<long, List<INote>> onComplete, FailedCallback onFailed)
        {
            List<INote> notesList = new List<INote>();
            // Captured by every page callback of this call, so the flag persists across pages.
            bool isFindTargetNote = false;
            CompletedCallback<INotes> onGetNotesCompleted = null;
            FailedCallback onGetNotesFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError($"[VRMeetingAddressBookDataManager][GetChatNotesWithIri][onFailed]");
                onFailed?.Invoke(session, requestTime, errorResponse);
            };
            onGetNotesCompleted = (session, requestTime, response) =>
            {
                // A null page ends the chain with neither onComplete nor onFailed invoked.
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][GetChatNotesWithIri][onGetNotesCompleted] Null data.");
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetChatNotesWithIri][onGetNotesCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                notesList.AddRange(response.Data);
                // Find scans all notes gathered so far. Once the target has been seen, the flag
                // stops further paging.
                if (notesList.Find(x => x.Iri == targetNoteIri) != null)
                {
                    isFindTargetNote = true;
                }
                if (response.From + response.Size <= response.Total && !isFindTargetNote && targetNoteIri != "")
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetChatNotesWithIri][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    GetNotesWithIri(targetChatIri, response.From + response.Size, response.Size, requestTime, onGetNotesCompleted, onGetNotesFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetChatNotesWithIri][onCompleted] No more data."));
                    onComplete?.Invoke(requestTime, notesList);
                }
            };
            GetNotesWithIri(targetChatIri, from, size, serviceName, onGetNotesCompleted, onGetNotesFailed);
        }

        /// <summary>
        /// Returns muted chats as an awaitable: the callback chain resolves a
        /// UniTaskCompletionSource, which the method awaits. With isRetrieveAll set, it keeps
        /// paging from offset from with a page size of size; otherwise it returns just the first
        /// page. A failure does not throw; the task yields whatever chats were gathered before the
        /// error.
        /// </summary>
        public async UniTask<List<Chat>> RetrieveMutedChats(int from = 0, int size = 1, long appRequestTime = -1, bool isRetrieveAll = true, Action<List<Chat>> onCompleted = null, Action<ErrorResponse> onFailed = null)
        {
            List<Chat> muteChats = new List<Chat>();
            var muteChatsSource = new UniTaskCompletionSource<List<Chat>>();
            // Appended to the caller's delegates, so the caller's onCompleted or onFailed runs
            // before the task is resolved. Once a result is set, TrySetResult ignores any later
            // attempt.
            onCompleted += chats => muteChatsSource.TrySetResult(chats);
            onFailed += errorResponse => muteChatsSource.TrySetResult(muteChats);
            CompletedCallback<IChats> onRetrieveCompleted = null;
            FailedCallback onRetrieveFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveMutedChats][Failed] Code: " + errorResponse.Code + ", Message: " + errorResponse.Msg);
                onFailed?.Invoke(errorResponse);
            };
            onRetrieveCompleted = (session, requestTime, response) =>
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][RetrieveMutedChats][Completed] Null data.");
                    // A null page resolves the task with the chats collected so far.
                    onCompleted?.Invoke(muteChats);
                    return;
                }
                foreach (var chat in response.Data)
                {
                    // Each chat is cast to Chat and copied through a JsonUtility round trip into a
                    // new instance. The result therefore holds separate objects carrying only the
                    // fields JsonUtility serializes. An element that is not a Chat makes the cast
                    // throw.
                    string chatStr = JsonUtility.ToJson((Chat)chat, true);
                    Chat tmpChat = new Chat();
                    JsonUtility.FromJsonOverwrite(chatStr, tmpChat);
                    muteChats.Add(tmpChat);
                }
                if (isRetrieveAll)
                {
                    if (response.From + response.Size <= response.Total)
                    {
                        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveMutedChats][Completed] Should retrieve more data from {0}, size {1}, total {2}.",
                            response.From + response.Size, size, response.Total));
                        // Follow-up pages use the original size argument and appRequestTime, not
                        // response.Size and the callback's requestTime.
                        GetMutedChats(response.From + response.Size, size, appRequestTime, onRetrieveCompleted, onRetrieveFailed);
                    }
                    else
                    {
                        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveMutedChats][Completed] No more data. Total {0}.",
                            response.Total));
                        onCompleted?.Invoke(muteChats);
                    }
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][RetrieveMutedChats][Completed] Return data from {0}, size {1}, total {2}.",
                        from, size, response.Total));
                    // The log shows the from and size arguments; only the first page's chats are
                    // returned.
                    onCompleted?.Invoke(muteChats);
                }
            };
            GetMutedChats(from, size, appRequestTime, onRetrieveCompleted, onRetrieveFailed);
            return await muteChatsSource.Task;
        }

        /// <summary>
        /// Unfriends a user, then, after the caller's onCompleted has run, raises
        /// FriendGraphUnfriendUser with the account id looked up from the user's Iri. user must be
        /// non-null, since user.Iri is read before the request is made.
        /// </summary>
        public void UnfriendUserFlow(IUserRelationship user, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            UnfriendUser(user.Iri, (session, requestTime) =>
            {
                onCompleted?.Invoke(session, requestTime);
                if (user != null)
                {
                    EventBus.TriggerEvent(new FriendGraphUnfriendUser(GetBRARIBEXAccountByIri(user.Iri)));
                }
            }, (session, requestTime, errorResponse) =>
            {
                onFailed?.Invoke(session, requestTime, errorResponse);
            });
        }

        /// <summary>
        /// Collects every member of a group chat across pages and passes the chat and the member
        /// list to onComplete. If chat functions are unsupported, it returns without calling
        /// onComplete. A null chat, a null page or a failure each call onComplete with whatever
        /// members were gathered, which may be none.
        /// </summary>
        public void GetGroupChatAllMembers(IChat chat, Action<IChat, List<IUserRelationship>> onComplete)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            List<IUserRelationship> tempGroupMembers = new List<IUserRelationship>();
            if (chat == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers] Null argument.");
                onComplete?.Invoke(chat, tempGroupMembers);
                return;
            }

            CompletedCallback<IUsers> onInternalCompleted = null;
            FailedCallback onInternalFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers][onInternalFailed] Code " + errorResponse.Code + ", message: " + errorResponse.Msg);
                onComplete?.Invoke(chat, tempGroupMembers);
            };
            onInternalCompleted = (session, requestTime, response) =>
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers][OnInternalCompleted] Null data.");
                    onComplete?.Invoke(chat, tempGroupMembers);
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers][OnInternalCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                tempGroupMembers.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers][OnInternalCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    // Later pages use response.Size as the page size and the requestTime received
                    // by the callback.
                    GetGroupChatMembers(chat, response.From + response.Size, response.Size, requestTime, onInternalCompleted, onInternalFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetGroupChatAllMembers][OnInternalCompleted] No more data."));
                    onComplete?.Invoke(chat, tempGroupMembers);
                }
            };
            // The first page passes -1 as its request time.
            GetGroupChatMembers(chat, 0, UserAddressBookManager.instance.groupChatMemberPageSize, -1, onInternalCompleted, onInternalFailed);
        }

        /// <summary>
        /// Collects every page of friends matching keyword into the shared searchFriendList and
        /// passes that list to completedCallback. The list is cleared at the start of each call,
        /// and GetFriendList writes to the same field. The object handed to the caller can
        /// therefore change under a later search.
        /// </summary>
        public void SearchFriends(string keyword, Action<List<IUserRelationship>> completedCallback)
        {
            searchFriendList.Clear();
            // Each run passes this stamp with its requests. A callback whose requestTime differs
            // from it is logged and ignored, and completedCallback is not invoked.
            long currentRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            CompletedCallback<IUsers> onSearchCompleted = null;
            FailedCallback onSearchFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onFailed]");
                // A failure is also checked against this run's stamp; on a match, the caller gets
                // the friends collected so far.
                if (currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Request time mismatch.");
                    return;
                }
                completedCallback?.Invoke(searchFriendList);
            };
            onSearchCompleted = (session, requestTime, response) =>
            {
                if(currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Request time mismatch.");
                    return;
                }
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Null data.");
                    completedCallback?.Invoke(searchFriendList);
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                // Appends directly to the shared field rather than to a local list, so the list
                // fills page by page while paging is under way.
                searchFriendList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    SearchFriends(keyword, response.From + response.Size, response.Size, requestTime, onSearchCompleted, onSearchFailed, serviceName);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] No more data."));
                    completedCallback?.Invoke(searchFriendList);
                }
            };
            SearchFriends(keyword, 0, UserAddressBookManager.instance.friendListSearchPageSize, currentRequestTime, onSearchCompleted, onSearchFailed);
        }


        /// <summary>
        /// Loads every friend page for serviceName, replaces friendList with the result of
        /// UpdateStatusForFavorites, gives searchFriendList a separate copy of it and stamps
        /// lastRetrieveFriendListDataTime. isRetrievedFriendList is set on every path that calls
        /// completedCallback, including failure and a null page, so it marks that a load finished,
        /// not that it succeeded. Unlike the search methods, this method makes no request-time
        /// check.
        /// </summary>
        public void GetFriendList(string serviceName, Action<List<IUserRelationship>> completedCallback)
        {
            searchFriendList.Clear();
            long currentRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            CompletedCallback<IUsers> onGetCompleted = null;
            FailedCallback onGetFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onFailed]");
                // Set before the callback runs, so the callback already sees the flag as true.
                isRetrievedFriendList = true;
                completedCallback?.Invoke(searchFriendList);
            };
            onGetCompleted = (session, requestTime, response) =>
            {
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Null data.");
                    isRetrievedFriendList = true;
                    completedCallback?.Invoke(searchFriendList);
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                searchFriendList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    GetFriendList(serviceName, response.From + response.Size, response.Size, requestTime, onGetCompleted, onGetFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchFriends][onCompleted] No more data."));
                    isRetrievedFriendList = true;
                    // friendList and searchFriendList end up as two list objects holding the same
                    // elements, so a later search that clears searchFriendList leaves friendList
                    // intact.
                    friendList = new List<IUserRelationship>(UpdateStatusForFavorites(searchFriendList));
                    searchFriendList = new List<IUserRelationship>(friendList);
                    lastRetrieveFriendListDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    completedCallback?.Invoke(searchFriendList);
                }
            };
            // The page size here is friendListCacheSize, not the search page size.
            GetFriendList(serviceName, 0, UserAddressBookManager.instance.friendListCacheSize, currentRequestTime, onGetCompleted, onGetFailed);
        }


        /// <summary>
        /// Pages like SearchFriends, but fills the shared searchReceivedFriendRequestList from
        /// received requests, with friendReceiveNotificationPageSize as the first page size.
        /// </summary>
        public void SearchReceivedFriendRequests(string keyword, Action<List<IUserRelationship>> completedCallback)
        {
            searchReceivedFriendRequestList.Clear();
            long currentRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            CompletedCallback<IUsers> onSearchCompleted = null;
            FailedCallback onSearchFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onFailed]");
                if (currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] Request time mismatch.");
                    return;
                }
                completedCallback?.Invoke(searchReceivedFriendRequestList);
            };
            onSearchCompleted = (session, requestTime, response) =>
            {
                if (currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] Request time mismatch.");
                    return;
                }
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] Null data.");
                    completedCallback?.Invoke(searchReceivedFriendRequestList);
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                // As in SearchFriends, pages append straight to the shared list.
                searchReceivedFriendRequestList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    SearchReceivedFriendRequests(keyword, response.From + response.Size, response.Size, requestTime, onSearchCompleted, onSearchFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchReceivedFriendRequest][onCompleted] No more data."));
                    completedCallback?.Invoke(searchReceivedFriendRequestList);
                }
            };
            SearchReceivedFriendRequests(keyword, 0, UserAddressBookManager.instance.friendReceiveNotificationPageSize, currentRequestTime, onSearchCompleted, onSearchFailed);
        }


        /// <summary>
        /// Pages like SearchFriends for sent requests, filling searchSentFriendRequestList, with
        /// friendSendNotificationPageSize as the first page size.
        /// </summary>
        public void SearchSendedFriendRequests(string keyword, Action<List<IUserRelationship>> completedCallback)
        {
            searchSentFriendRequestList.Clear();
            long currentRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            CompletedCallback<IUsers> onSearchCompleted = null;
            FailedCallback onSearchFailed = (session, requestTime, errorResponse) =>
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onFailed]");
                if (currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] Request time mismatch.");
                    return;
                }
                completedCallback?.Invoke(searchSentFriendRequestList);
            };
            onSearchCompleted = (session, requestTime, response) =>
            {
                if (currentRequestTime != requestTime)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] Request time mismatch.");
                    return;
                }
                if (response == null || response.Data == null)
                {
                    Debug.LogError("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] Null data.");
                    completedCallback?.Invoke(searchSentFriendRequestList);
                    return;
                }
                Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] From {0} size {1} total {2}",
                    response.From, response.Size, response.Total));
                searchSentFriendRequestList.AddRange(response.Data);
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] Get more data. From {0} size {1}",
                        response.From + response.Size, response.Size));
                    SearchSendedFriendRequests(keyword, response.From + response.Size, response.Size, requestTime, onSearchCompleted, onSearchFailed);
                }
                else
                {
                    Debug.Log(string.Format("[VRMeetingAddressBookDataManager][SearchSentFriendRequests][onCompleted] No more data."));
                    completedCallback?.Invoke(searchSentFriendRequestList);
                }
            };
            SearchSendedFriendRequests(keyword, 0, UserAddressBookManager.instance.friendSendNotificationPageSize, currentRequestTime, onSearchCompleted, onSearchFailed);
        }
    }
}
