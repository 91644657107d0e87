/*
 * Keeps the signed-in user's profile and privacy settings in step with the friend-graph service,
 * and pages the friend list into a local cache. Each public method stamps its request with the
 * current Unix time in milliseconds and passes a local success handler and a local failure
 * handler. Success handlers copy the values the server returns into the shared fields of this
 * partial class. Those fields include me, the settings flags, friendList and favoriteList. Some
 * handlers also republish the serialized current user to VRMeetingDataManager, or raise
 * FriendGraph events on the EventBus so listeners can refresh. The isRetrieved flags go false when
 * a fetch starts and back to true on every way it can end, so callers can poll them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting.Configurations;
using VRMeeting.Events.FriendGraph;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        /// <summary>
        /// Endless coroutine that keeps the user's presence alive. It runs until it is stopped or
        /// its MonoBehaviour is disabled or destroyed. Because the wait comes before the send, the
        /// first heartbeat goes out 570 seconds after the coroutine starts, not at once.
        /// </summary>
        IEnumerator UserStatusHeartbeatCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(570);
                // The millisecond timestamp goes out as the request time and comes back in both
                // callbacks, so each log line can be matched to the send that caused it.
                long appRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UserStatusHeartbeatCoroutine)}] Send heartbeat at {appRequestTime}.");

                // Both outcomes are only logged; a failed heartbeat changes no state, and the loop
                // simply tries again after the next wait.
                SendHeartBeat(serviceName, appRequestTime, (session, requestTime, userStatus) =>
                {
                    Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UserStatusHeartbeatCoroutine)}] Send heartbeat success. Status: {SyncStringUtils.GetHideString(userStatus.OnlineStatus)}, location: {SyncStringUtils.GetHideString(userStatus.OnlineLocation)} ({requestTime}).");

                }, (session, requestTime, errorResponse) =>
                {
                    Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UserStatusHeartbeatCoroutine)}] Send heartbeat failed ({requestTime}). Error: {errorResponse.Msg}");
                });
            }
        }

        /// <summary>
        /// The callbacks report what the server stored, not the value passed in. The failure
        /// callback gets the error type as an int, followed by the code and the message.
        /// </summary>
        public void SetIsUserAgreeUseCommunityService(bool use, Action<bool> successCallback, Action<int, string, string> failedCallback)
        {
            SetIsusedCommunityService(use, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnSetIsUseCommunityServiceCompleted, OnSetIsUseCommunityServiceFailed);

            void OnSetIsUseCommunityServiceCompleted(FriendGraphSession session, long requestTime, ICommunityServiceUsed user)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(SetIsUserAgreeUseCommunityService)}][{nameof(OnSetIsUseCommunityServiceCompleted)}] Used community service: {user.IsUsed}");
                // Records that the user has made a choice at all, separately from which choice it
                // was; this is set only after the server confirms.
                userHasSetAgreeUseCommunityService = true;
                // Takes user.IsUsed from the response rather than the requested use, so the cached
                // flag always mirrors the server.
                isUserAgreeUseCommunityService = user.IsUsed;
                successCallback?.Invoke(isUserAgreeUseCommunityService);
            }
            void OnSetIsUseCommunityServiceFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(SetIsUserAgreeUseCommunityService)}][{nameof(OnSetIsUseCommunityServiceFailed)}] {errorResponse.Code} {errorResponse.Msg}");
                // Local state is left unchanged on failure, so the previously cached choice stays
                // in effect.
                failedCallback?.Invoke((int)errorResponse.errorType, errorResponse.Code, errorResponse.Msg);
            }
        }

        /// <summary>
        /// Starts an asynchronous fetch of the current user and returns at once. Callers can watch
        /// isRetrievedUser, which is cleared here and set again on every ending path. It is set
        /// right away when fgm is null. After a failed fetch, isCurrentUserNotFound tells whether
        /// the server reported that the user does not exist.
        /// </summary>
        public void RetrieveCurrentUser()
        {
            isRetrievedUser = false;
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}]");
            if (fgm == null)
            {
                isRetrievedUser = true;
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}] FriendGraphManager instance is null.");
                return;
            }
            GetCurrentUser(DateTimeOffset.Now.ToUnixTimeMilliseconds(), onGetCurrentUserCompleted, onGetCurrentUserFailed, serviceName);

            void onGetCurrentUserCompleted(FriendGraphSession session, long requestTime, IUserRelationship user)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}]");
                // Marked done before the data is validated, so a null user or an empty Iri still
                // ends the wait, but leaves me and the settings fields untouched.
                isRetrievedUser = true;
                if (user == null)
                {
                    Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}] Null user data.");
                    return;
                }
                if (string.IsNullOrEmpty(user.Iri))
                {
                    Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}] User iri is null.");
                    return;
                }
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}] Current user preferred name: {SyncStringUtils.GetHideString(user.PreferredUsername)}");

                // Starts a separate asynchronous avatar lookup keyed by the Iri. Its callback sets
                // the head icon URL and republishes the serialized user a second time. That can
                // happen before or after the publish further down, so whichever runs last carries
                // the fullest data.
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { user.Iri }, () =>
                {
                    me.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);

                    VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());
                }, (errString) =>
                {
                    Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}] Failed to get my head icon url");
                });

                // needToTriggerEvent records any change to the name fields or Iri. hasIriChanged
                // singles out an identity change. For example, if me.Iri is still empty on the
                // first fetch, both flags become true.
                bool needToTriggerEvent = false;
                bool hasIriChanged = false;
                if (me.PreferredUsername != user.PreferredUsername)
                {
                    me.PreferredUsername = user.PreferredUsername;
                    needToTriggerEvent = true;
                }
                if (me.Name != user.Name)
                {
                    me.Name = user.Name;
                    needToTriggerEvent = true;
                }
                if (me.Iri != user.Iri)
                {
                    me.Iri = user.Iri;
                    needToTriggerEvent = true;
                    hasIriChanged = true;
                }
                // Round-trips the user through JSON to read its settings into a UserStatus. Only
                // fields that JsonUtility serializes on the runtime object and that match by name
                // are copied; any others keep the defaults of a new UserStatus.
                var str = JsonUtility.ToJson(user, true);
                var userStatus = new UserStatus();
                JsonUtility.FromJsonOverwrite(str, userStatus);
                amISearchable = userStatus.Searchable;
                showLocationSetting = userStatus.ShowOnlineLocation;
                showOnlineStatusSetting = userStatus.ShowOnlineStatus;
                allowFriendSeeMyFriend = userStatus.ListFriend;
                messageNotificationSetting = userStatus.MessageNotification;
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}] Searchable: {amISearchable}, show status: {showOnlineStatusSetting}, show location: {showLocationSetting}, allow friend see ny friends: {allowFriendSeeMyFriend}, allow message notification: {messageNotificationSetting}");

                // Published on every successful fetch, even when nothing changed, so
                // VRMeetingDataManager always holds the latest name and settings.
                VRMeetingDataManager.instance.UsersData.SetMyName(me.Name);
                VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());

                if (needToTriggerEvent)
                {
                    Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserCompleted)}] Trigger FriendGraphCurrentUserDataChanged.");
                    // A different Iri means the cached friends, requests and chats belong to
                    // another identity, so all four lists are refetched. The refetches start
                    // before the change event fires, but they complete asynchronously after it.
                    if (hasIriChanged)
                    {
                        RetrieveFriendList();
                        RetrieveSentRequests();
                        RetrieveReceivedRequests();
                        RetrieveChats();
                    }

                    EventBus.TriggerEvent<FriendGraphCurrentUserDataChanged>(new FriendGraphCurrentUserDataChanged());
                }
                // Cleared only on this fully successful path; the early returns for a null user or
                // an empty Iri leave any earlier not-found flag as it was.
                isCurrentUserNotFound = false;
            }
            void onGetCurrentUserFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveCurrentUser)}][{nameof(onGetCurrentUserFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
                // Only these two codes count as "user not found": the service-specific one and
                // HTTP 204 No Content compared as a string. Any other failure leaves
                // isCurrentUserNotFound unchanged.
                if (errorResponse.Code == "40007"
                    || errorResponse.Code == ((int)HttpStatusCode.NoContent).ToString())
                {
                    isCurrentUserNotFound = true;
                }
                isRetrievedUser = true;
            }
        }
        /// <summary>
        /// Public wrapper over the lower-level overload with the same name, which also takes the
        /// request timestamp and the friend-graph callbacks.
        /// </summary>
        public void PatchUserName(string newName, Action onCompleted, Action<ErrorResponse> onFailed)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(PatchUserName)}]");
            PatchUserName(newName, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onPatchUserNameCompleted, onPatchUserNameFailed);

            void onPatchUserNameCompleted(FriendGraphSession session, long requestTime, IUserStatus userStatus)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(PatchUserName)}][{nameof(onPatchUserNameCompleted)}]");
                // Uses the name echoed back by the server, then republishes the serialized user
                // before raising the event, so listeners read the new name.
                me.Name = userStatus.Name;
                VRMeetingDataManager.instance.UsersData.SetMycommunityUserData(GetCurrentUserSerializedStringBySettings());

                EventBus.TriggerEvent<FriendGraphCurrentUserDataChanged>(new FriendGraphCurrentUserDataChanged());
                onCompleted?.Invoke();
            }
            void onPatchUserNameFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(PatchUserName)}][{nameof(onPatchUserNameFailed)}]");
                onFailed?.Invoke(errorResponse);
            }
        }

        /// <summary>
        /// Returns without a request when fgm is null, which leaves amISearchable unchanged. This
        /// overload calls the one that takes a timestamp and callbacks.
        /// </summary>
        public void UpdateUserSearchable(bool isSearchable)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserSearchable)}] Try to set searchable {isSearchable}");
            if (fgm == null)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserSearchable)}] FriendGraphManager instance is null.");
                return;
            }
            UpdateUserSearchable(isSearchable, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateUserSearchableCompleted, onUpdateUserSearchableFailed);

            void onUpdateUserSearchableCompleted(FriendGraphSession session, long requestTime, IUserSearchable user)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserSearchable)}][{nameof(onUpdateUserSearchableCompleted)}] User display name: {SyncStringUtils.GetHideString(user.Name)}, searchable: {user.Searchable}");
                // Stores the server's value, not isSearchable, so a server that rejects or adjusts
                // the change is reflected locally.
                amISearchable = user.Searchable;
            }

            void onUpdateUserSearchableFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserSearchable)}][{nameof(onUpdateUserSearchableCompleted)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Like the other setting updates below, this sends one request and caches only what the
        /// server returns. On failure it only logs, and the previously cached setting remains.
        /// </summary>
        public void UpdateUserOnlineStatusSetting(bool accept)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserOnlineStatusSetting)}] Set to {accept}");
            SetUserShowStatusSetting(accept, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateUserOnlineStatusSettingCompleted, onUpdateUserOnlineStatusSettingFailed);

            void onUpdateUserOnlineStatusSettingCompleted(FriendGraphSession session, long requestTime, ShowOnlineStatusResp resp)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserOnlineStatusSetting)}][{nameof(onUpdateUserOnlineStatusSettingCompleted)}] Show online status: {resp.ShowOnlineStatus}");
                // resp.ShowOnlineStatus is authoritative; the accept argument itself is never
                // stored.
                showOnlineStatusSetting = resp.ShowOnlineStatus;
            }

            void onUpdateUserOnlineStatusSettingFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserOnlineStatusSetting)}][{nameof(onUpdateUserOnlineStatusSettingFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Same pattern as the online-status setting, applied to showLocationSetting through its
        /// own endpoint and response type.
        /// </summary>
        public void UpdateUserLocationSetting(bool accept)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserLocationSetting)}] Set to {accept}");
            SetUserShowLocationSetting(accept, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateUserLocationSettingCompleted, onUpdateUserLocationSettingFailed);

            void onUpdateUserLocationSettingCompleted(FriendGraphSession session, long requestTime, ShowOnlineLocationResp resp)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserLocationSetting)}][{nameof(onUpdateUserLocationSettingCompleted)}] Show location: {resp.ShowOnlineLocation}");
                showLocationSetting = resp.ShowOnlineLocation;
            }

            void onUpdateUserLocationSettingFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateUserLocationSetting)}][{nameof(onUpdateUserLocationSettingFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Updates allowFriendSeeMyFriend from the ListFriend field of the returned user status.
        /// </summary>
        public void UpdateAllowFriendSeeMyFriendSetting(bool allow)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowFriendSeeMyFriendSetting)}] Set to {allow}");
            SetListFriend(allow, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateAllowFriendSeeMyFriendSettingCompleted, onUpdateAllowFriendSeeMyFriendSettingFailed);

            void onUpdateAllowFriendSeeMyFriendSettingCompleted(FriendGraphSession session, long requestTime, IUserStatus resp)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowFriendSeeMyFriendSetting)}][{nameof(onUpdateAllowFriendSeeMyFriendSettingCompleted)}] Allow friend see my friend: {resp.ListFriend}");
                allowFriendSeeMyFriend = resp.ListFriend;
            }
            void onUpdateAllowFriendSeeMyFriendSettingFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowFriendSeeMyFriendSetting)}][{nameof(onUpdateAllowFriendSeeMyFriendSettingFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Updates messageNotificationSetting from the MessageNotification field of the returned
        /// user status.
        /// </summary>
        public void UpdateAllowMessageNotificationSetting(bool allow)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowMessageNotificationSetting)}] Set to {allow}");
            SetMessageNotification(allow, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateAllowMessageNotificationSettingCompleted, onUpdateAllowMessageNotificationSettingFailed);

            void onUpdateAllowMessageNotificationSettingCompleted(FriendGraphSession session, long requestTime, IUserStatus resp)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowMessageNotificationSetting)}][{nameof(onUpdateAllowMessageNotificationSettingCompleted)}] Message notification: {resp.MessageNotification}");
                messageNotificationSetting = resp.MessageNotification;
            }

            void onUpdateAllowMessageNotificationSettingFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAllowMessageNotificationSetting)}][{nameof(onUpdateAllowMessageNotificationSettingFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Caches resp.UploadAccept into acceptUploadPhoto on success; a failure only logs.
        /// </summary>
        public void UpdateAcceptUploadPhotoSetting(bool accept)
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAcceptUploadPhotoSetting)}] Set to {accept}");
            SetUploadSetting(accept, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onUpdateAcceptUploadPhotoSettingCompleted, oUpdateAcceptUploadPhotoSettingSettingFailed);

            void onUpdateAcceptUploadPhotoSettingCompleted(FriendGraphSession session, long requestTime, IUserUploadSetting resp)
            {
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAcceptUploadPhotoSetting)}][{nameof(onUpdateAcceptUploadPhotoSettingCompleted)}] Allow friend see my friend: {resp.UploadAccept}");
                acceptUploadPhoto = resp.UploadAccept;
            }

            void oUpdateAcceptUploadPhotoSettingSettingFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(UpdateAcceptUploadPhotoSetting)}][{nameof(oUpdateAcceptUploadPhotoSettingSettingFailed)}] errorResponse: {errorResponse.Msg}, code: {errorResponse.Code}");
            }
        }
        /// <summary>
        /// Works in place and returns the same list instance it was given. Every entry whose
        /// Favorite flag is set has its Status overwritten with FriendshipStatus.Favorite.
        /// favoriteList is rebuilt from scratch, so favorites no longer present are dropped. A null
        /// input returns null and leaves favoriteList as it was.
        /// </summary>
        public List<IUserRelationship> UpdateStatusForFavorites(List<IUserRelationship> inputFriendList)
        {
            if (inputFriendList != null)
            {
                favoriteList = new List<IUserRelationship>();
                for (int i = 0; i < inputFriendList.Count; i++)
                {
                    if (inputFriendList[i].Favorite)
                    {
                        inputFriendList[i].Status = FriendshipStatus.Favorite;
                        favoriteList.Add(inputFriendList[i]);
                    }
                }
            }
            return inputFriendList;
        }
        /// <summary>
        /// Records when the refresh was forced, then starts four independent asynchronous fetches.
        /// None waits for another, so they can finish in any order.
        /// </summary>
        public void ForceRetrieveAll()
        {
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(ForceRetrieveAll)}]");
            lastForceRefreshDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            RetrieveFriendList();
            RetrieveSentRequests();
            RetrieveReceivedRequests();
            RetrieveChats();
        }

        /// <summary>
        /// Fetches the whole friend list page by page into updatedFriendList. friendList is
        /// replaced only after the last page arrives, so readers keep the previous complete list
        /// while pages are loading. Each page builds on the shared updatedFriendList buffer, so
        /// starting a new retrieval while one is running mixes the two.
        /// </summary>
        public void RetrieveFriendList()
        {
            isRetrievedFriendList = false;
            // The buffer must start empty, because every page's data is appended to it.
            updatedFriendList.Clear();
            Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}] From 0, size {retrieveDataNumberPerRequest}");
            if (fgm == null)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}] FriendGraphManager instance is null.");
                isRetrievedFriendList = true;
                return;
            }
            // The first page starts at offset 0 and uses the configured page size. Later pages
            // reuse the size the server reports.
            GetFriendList(serviceName, 0, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onCompleted, onFailed);

            void onCompleted(FriendGraphSession session, long requestTime, IUsers response)
            {
                // A null response ends the retrieval with friendList unchanged; pages already
                // buffered are left in updatedFriendList.
                if (response == null || response.Data == null)
                {
                    Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}][{nameof(onCompleted)}] Null data.");
                    isRetrievedFriendList = true;
                    return;
                }
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}][{nameof(onCompleted)}] From {response.From} size {response.Size} total {response.Total}");
                updatedFriendList.AddRange(response.Data);

                // Paging continues while From + Size does not exceed Total. With From 0, Size 50
                // and Total 120, the next request starts at 50 and then at 100. The loop stops
                // only once a response has From + Size greater than Total.
                if (response.From + response.Size <= response.Total)
                {
                    Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}][{nameof(onCompleted)}] Get more data. From {response.From + response.Size} size {response.Size}");
                    // Reuses the same handlers and passes on the first page's requestTime, so
                    // every page of one retrieval carries the same request time.
                    GetFriendList(serviceName, response.From + response.Size, response.Size, requestTime, onCompleted, onFailed);
                    return;
                }
                Debug.Log($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}][{nameof(onCompleted)}] No more data.");
                isRetrievedFriendList = true;
                // A copy is taken so the next retrieval's Clear of the buffer cannot empty the
                // published list. Favorite statuses are then applied to the copy, which also
                // rebuilds favoriteList.
                friendList = new List<IUserRelationship>(updatedFriendList);
                friendList = UpdateStatusForFavorites(friendList);

                lastRetrieveFriendListDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                // Raised only after the full list and its favorites are in place, so listeners
                // never see a partial list.
                EventBus.TriggerEvent<FriendGraphFriendListRefresh>(new FriendGraphFriendListRefresh());
            }
            void onFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[{nameof(VRMeetingAddressBookDataManager)}][{nameof(RetrieveFriendList)}][{nameof(onFailed)}]");
                // A failure on any page ends the retrieval: friendList keeps its previous
                // contents, and the partial pages stay in updatedFriendList until the next
                // retrieval clears it.
                isRetrievedFriendList = true;
            }
        }
    }
}
