/*
 * Forwards chat, image, note, community-service, presence, heartbeat, friend-group and
 * favourite-friend requests to the FriendGraph session, and turns queued notifications into
 * EventBus events. Each request method first calls TryGetFriendGraphSession. If that returns null,
 * it calls the failure callback at once with the caller's requestTime and
 * CreateSessionErrorResponse(). Otherwise it passes its arguments and callbacks on unchanged. The
 * chat, image and note methods also return early when AddressBookUtils.isSupportChatFuncs is
 * false. ProcessNotificationQueue removes one entry per call and sends it by type to a handler
 * that raises an EventBus event; the note handlers also record chat IRIs in
 * unHandleChatNotesNotificationList.
 */
using CommonComponent;
using FriendGraph;
using FriendGraph.ChatRequests;
using FriendGraph.DelegateListeners;
using FriendGraph.GroupChatRequests;
using FriendGraph.Model;
using FriendGraph.Notification;
using FriendGraph.Status;
using FriendGraph.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Users;
using static VRMeeting.AddressBook.VRMeetingAddressBookDataManager;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        /// <summary>
        /// Hides a chat on the server and updates local state right away, without waiting for
        /// onCompleted. The request is sent first, then the matching chat is taken out of
        /// chatsList, lastRetrieveChatsTime is stamped, and FriendGraphChatsChanged is raised. A
        /// later server failure reaches onFailed only and does not put the chat back in the local
        /// list.
        /// </summary>
        public void HideChat(string chatIri, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            // When chat features are unsupported, the method returns before any work and calls
            // neither onCompleted nor onFailed, so a caller waiting on a callback gets no answer.
            // The same gate appears at the top of each chat, image and note method that follows.
            if (!AddressBookUtils.isSupportChatFuncs)
                return;
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                // The failure callback runs synchronously, inside this call, with a null session
                // argument and the caller's own requestTime. Nothing has been sent to the server
                // at this point, so no later callback will follow.
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.HideChat(chatIri, requestTime, onCompleted, onFailed);
            // The match is by TargetIri against the chat IRI passed in, and only the first match
            // found is removed.
            var hidedChat = chatsList.Find(x => x.TargetIri == chatIri);
            chatsList.Remove(hidedChat);
            // The time is stored in Unix milliseconds. It marks the moment the local chat list was
            // last changed by this method.
            lastRetrieveChatsTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // The hidden chat goes in the first list and the second list is empty. Subscribers
            // therefore learn of the removal from the local list without waiting for the server
            // reply.
            EventBus.TriggerEvent(new FriendGraphChatsChanged(new List<IChat>() { hidedChat }, new List<IChat>()));
        }

        /// <summary>
        /// Unlike HideChat, this makes no local change: chatsList and lastRetrieveChatsTime stay as
        /// they are and no EventBus event is raised. The result is seen only through the callbacks.
        /// </summary>
        public void MuteChat(string chatIri, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            if (!AddressBookUtils.isSupportChatFuncs)
                return;
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.MuteChat(chatIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Mirror of MuteChat. The request is forwarded and nothing local is changed.
        /// </summary>
        public void UnmuteChat(string chatIri, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            if (!AddressBookUtils.isSupportChatFuncs)
                return;
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.UnmuteChat(chatIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// from and size are passed to the session as given, with no range check here. How
        /// out-of-range paging values are handled is left to the session call.
        /// </summary>
        public void GetMutedChats(int from, int size, long requestTime, [NoAutoJsonParameter] CompletedCallback<IChats> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            if (!AddressBookUtils.isSupportChatFuncs)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetMutedChats(from, size, requestTime, onCompleted, onFailed);
        }
        /// <summary>
        /// fileKey and the raw bytes are forwarded untouched, along with the progress callback. On
        /// both early-return paths onProgress is never invoked; in the missing-session case only
        /// onFailed runs.
        /// </summary>
        public void UploadImage(string fileKey, byte[] fileData, long requestTime, [NoAutoJsonParameter] CompletedCallback<string> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed, [NoAutoJsonParameter] ProgressCallback onProgress)
        {
            if (!AddressBookUtils.isSupportChatFuncs)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.UploadImage(fileKey, fileData, requestTime, onCompleted, onFailed, onProgress);
        }

        /// <summary>
        /// Sends the array of FileNodeData for targetIri in one request. This method neither checks
        /// nor copies the array.
        /// </summary>
        public void CreateFileNote(string targetIri, FileNodeData[] files, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            if (!AddressBookUtils.isSupportChatFuncs)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.CreateFileNote(targetIri, files, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// From here to the end of the request methods there is no isSupportChatFuncs gate. A
        /// missing session is the only local reason any of them fails.
        /// </summary>
        public void GetIsusedCommunityService(long requestTime, [NoAutoJsonParameter] CompletedCallback<ICommunityServiceUsed> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetIsusedCommunityService(requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// The bool is passed through as given, and the completion callback gets the session's
        /// ICommunityServiceUsed result rather than a value derived here.
        /// </summary>
        public void SetIsusedCommunityService(bool _isUsed, long requestTime, [NoAutoJsonParameter] CompletedCallback<ICommunityServiceUsed> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetIsusedCommunityService(_isUsed, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Wraps the session callbacks instead of passing them through. On success, each element of
        /// response.Data becomes a UserOnLineLocationInfo in the same order. The list is then
        /// handed over with respRequestTime, the time carried back by the response, not the
        /// requestTime argument. An empty Data still triggers the completion callback, with an
        /// empty list.
        /// </summary>
        public void GetUsersInfoList(IUser[] users, string service, long requestTime, Action<List<UserOnLineLocationInfo>, long> onGetUsersInfoListCompleted, [NoAutoJsonParameter] FailedCallback onGetUsersInfoListFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                // The early failure path reports the caller's requestTime. The wrapped failure
                // path below reports respRequestTime instead.
                onGetUsersInfoListFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUsersInfoList(users, service, requestTime,
            (session, respRequestTime, response) =>
            {
                // A new list is built on every response, so the caller owns it and later responses
                // never change it.
                var userInfosList = new List<UserOnLineLocationInfo>();
                foreach (var userOnlineStatus in response.Data)
                {
                    var userInfo = new UserOnLineLocationInfo(userOnlineStatus);
                    userInfosList.Add(userInfo);
                }
                onGetUsersInfoListCompleted?.Invoke(userInfosList, respRequestTime);
            },
            (session, respRequestTime, errorResponse) =>
            {
                // Errors are relayed unchanged, keeping the session and response time supplied by
                // the session call.
                onGetUsersInfoListFailed?.Invoke(session, respRequestTime, errorResponse);
            });
        }

        /// <summary>
        /// The heartbeat is sent once per call, and this method keeps no timer. Any repetition must
        /// come from the caller.
        /// </summary>
        public void SendHeartBeat(string service, long requestTime, [NoAutoJsonParameter] CompletedCallback<IUserHeartBeatStatus> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SendHeartBeat(service, requestTime, onCompleted, onFailed);
        }
        /// <summary>
        /// Same conversion as GetUsersInfoList, but backed by GetUsersOnlineLocationsAndStatuses on
        /// the session. Each result element is wrapped in UserOnLineLocationInfo, and the list is
        /// delivered with the response's request time.
        /// </summary>
        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string service, long requestTime,
           Action<List<UserOnLineLocationInfo>, long> onGetUsersOnlineLocationsAndStatusesCompleted, [NoAutoJsonParameter] FailedCallback onGetUsersOnlineLocationsAndStatusesFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onGetUsersOnlineLocationsAndStatusesFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUsersOnlineLocationsAndStatuses(users, service, requestTime,
            (session, respRequestTime, response) =>
            {
                // Order of the output list follows response.Data one to one.
                var userInfosList = new List<UserOnLineLocationInfo>();
                foreach (var userOnlineStatus in response.Data)
                {
                    var userInfo = new UserOnLineLocationInfo(userOnlineStatus);
                    userInfosList.Add(userInfo);
                }
                onGetUsersOnlineLocationsAndStatusesCompleted?.Invoke(userInfosList, respRequestTime);
            },
            (session, respRequestTime, errorResponse) =>
            {
                onGetUsersOnlineLocationsAndStatusesFailed?.Invoke(session, respRequestTime, errorResponse);
            });
        }

        /// <summary>
        /// The four strings go to the session in the same order they arrive. This method does not
        /// map onlineStatus through UserStatusUtils, unlike the notification handlers below.
        /// </summary>
        public void SetUserOnlineLocationAndStatus(string onlineLocation, string onlineStatus, string onlineLocationUrl, string service, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetUserOnlineLocationAndStatus(onlineLocation, onlineStatus, onlineLocationUrl, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// The completion callback gets the IUser returned by the session. Nothing local is updated
        /// here.
        /// </summary>
        public void SetFriendNickName(string friendIri, string nickName, long requestTime, [NoAutoJsonParameter] CompletedCallback<IUser> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetFriendNickName(friendIri, nickName, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Creates a group from a name and member IRIs in a single request. The completion callback
        /// receives the resulting IFriendGroupInfo.
        /// </summary>
        public void CreateFriendGroup(string name, string[] memberIris, string service, long requestTime, [NoAutoJsonParameter] CompletedCallback<IFriendGroupInfo> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.CreateFriendGroup(name, memberIris, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Looks up one group by ID, scoped by the service string.
        /// </summary>
        public void GetFriendGroup(string groupID, string service, long requestTime, [NoAutoJsonParameter] CompletedCallback<IFriendGroupInfo> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetFriendGroup(groupID, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Takes no service or paging arguments. The whole list request is just the request time
        /// and the two callbacks.
        /// </summary>
        public void GetFriendGroupList(long requestTime,
                                        [NoAutoJsonParameter] CompletedCallback<IDatas<IFriendGroup>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetFriendGroupList(requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Member changes return IGroupChatMemberResponse rather than IFriendGroupInfo. Callers
        /// needing the updated group must call GetFriendGroup separately.
        /// </summary>
        public void AddFriendGroupMembers(string groupID, string[] memberIris, long requestTime, [NoAutoJsonParameter] CompletedCallback<IGroupChatMemberResponse> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.AddFriendGroupMembers(groupID, memberIris, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Same shape as AddFriendGroupMembers, issuing the removal on the session.
        /// </summary>
        public void RemoveFriendGroupMembers(string groupID, string[] memberIris, long requestTime, [NoAutoJsonParameter] CompletedCallback<IGroupChatMemberResponse> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.RemoveFriendGroupMembers(groupID, memberIris, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// The third argument, named services, is forwarded in the position where the other group
        /// methods pass service.
        /// </summary>
        public void RenameFriendGroup(string groupID, string name, string services, long requestTime, [NoAutoJsonParameter] CompletedCallback<IFriendGroupInfo> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.RenameFriendGroup(groupID, name, services, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Deletion takes only the group ID. The completion callback carries no result data.
        /// </summary>
        public void RemoveFriendGroup(string groupID, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.RemoveFriendGroup(groupID, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// The keyword and service are forwarded; any filtering happens in the session call.
        /// </summary>
        public void SearchFriendGroup(string keyword, string service, long requestTime,
                                       [NoAutoJsonParameter] CompletedCallback<IDatas<IFriendGroup>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SearchFriendGroup(keyword, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// This overload finds group chats by a friend group's ID. Passing a string selects it, and
        /// passing a string array selects the overload below.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(string friendGroupID, long requestTime,
                                                      [NoAutoJsonParameter] CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetGroupChatsListWithSameMembers(friendGroupID, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// This overload finds group chats whose members match the given user IRIs.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(string[] userIris, long requestTime,
                                         [NoAutoJsonParameter] CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetGroupChatsListWithSameMembers(userIris, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Marks a friend as a favourite on the server. No local favourites list is kept in this
        /// class section.
        /// </summary>
        public void AddFavoriteFriend(string friendIri, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.AddFavoriteFriend(friendIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Reverse of AddFavoriteFriend, with the same forwarding pattern.
        /// </summary>
        public void RemoveFavoriteFriend(string friendIri, long requestTime, [NoAutoJsonParameter] CompletedCallback onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.RemoveFavoriteFriend(friendIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Results arrive as IUserOnLineInfoStatus entries, passed through without the
        /// UserOnLineLocationInfo conversion used by the user-info methods.
        /// </summary>
        public void GetFavoriteFriendsList(string service, long requestTime, [NoAutoJsonParameter] CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetFavoriteFriendsList(service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// onlineStatus is forwarded as a raw string alongside the keyword and service.
        /// </summary>
        public void SearchFavoriteFriends(string keyword, string onlineStatus, string service, long requestTime, [NoAutoJsonParameter] CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, [NoAutoJsonParameter] FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SearchFavoriteFriends(keyword, onlineStatus, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// 處理通知佇列
        /// </summary>
        private void ProcessNotificationQueue()
        {
            // Only one entry is removed per call, so draining a backlog takes repeated calls. The
            // null check below lets a null entry be dropped without dispatching.
            CommunityNotificationData notificationData = multiThreadNotificationQueue.Dequeue();

            if (notificationData is not null)
            {
                switch (notificationData.notificationType)
                {
                    // FriendList, FriendReceiveRequest and FriendSendRequest entries are consumed
                    // here with no further action.
                    case NotificationType.FriendList:
                        break;
                    case NotificationType.FriendReceiveRequest:
                        break;
                    case NotificationType.FriendSendRequest:
                        break;
                    case NotificationType.NoteUpdate:
                        // Each handler receives the payload through an as cast. If the runtime
                        // type does not match, the handler gets null and returns without raising
                        // anything.
                        if (notificationData.notification is not null)
                            ProcessNoteNotification(notificationData.notification as INotificationEventArgs<INoteNotification>);
                        break;
                    case NotificationType.GroupChatProfileUpdate:
                        if (notificationData.notification is not null)
                            ProcessChatProfileNotification(notificationData.notification as INotificationEventArgs<IChatProfileNotification>);
                        break;
                    // GroupChatMemberUpdate and GroupChatJoinOrLeave both go to
                    // ProcessChatNotification with the same payload type.
                    case NotificationType.GroupChatMemberUpdate:
                        if (notificationData.notification is not null)
                            ProcessChatNotification(notificationData.notification as INotificationEventArgs<IChatNotification>);
                        break;
                    case NotificationType.GroupChatJoinOrLeave:
                        if (notificationData.notification is not null)
                            ProcessChatNotification(notificationData.notification as INotificationEventArgs<IChatNotification>);
                        break;
                    case NotificationType.ChatListUpdate:
                        if (notificationData.notification is not null)
                            ProcessChatListNotification(notificationData.notification as INotificationEventArgs<IUsersListNotification>);
                        break;
                    // Muted-chat notes use their own handler. It differs from NoteUpdate only in
                    // the flag it puts on FriendGraphNoteChanged.
                    case NotificationType.MutedNoteUpdate:
                        if (notificationData.notification is not null)
                            ProcessMuteNoteNotification(notificationData.notification as INotificationEventArgs<INoteNotification>);
                        break;
                    case NotificationType.NoteReadNumUpdate:
                        if (notificationData.notification is not null)
                            ProcessNoteReadNotification(notificationData.notification as INotificationEventArgs<INoteReadNotification>);
                        break;
                    // OtherUserOnlineStatusUpdate concerns another user's presence;
                    // UserOnlineStatusUpdate below concerns the signed-in user's own status.
                    case NotificationType.OtherUserOnlineStatusUpdate:
                        if (notificationData.notification is not null)
                            ProcessUserOnlineStatusNotification(notificationData.notification as INotificationEventArgs<IUserOnlineStatusChangeNotification>);
                        break;
                    case NotificationType.UserOnlineStatusUpdate:
                        if (notificationData.notification is not null)
                            ProcessOnlineStatusNotification(notificationData.notification as INotificationEventArgs<IOnlineStatus>);
                        break;
                    // Member additions and removals in friend groups go to separate handlers with
                    // the same payload type.
                    case NotificationType.FriendGroupMemberAdd:
                        if (notificationData.notification is not null)
                            ProcessFriendGroupMemberAddNotification(notificationData.notification as INotificationEventArgs<IFriendGroupMemberChangeNotification>);
                        break;
                    case NotificationType.FriendGroupMemberRemove:
                        if (notificationData.notification is not null)
                            ProcessFriendGroupMemberRemoveNotification(notificationData.notification as INotificationEventArgs<IFriendGroupMemberChangeNotification>);
                        break;
                    default:
                        // Unknown types are logged with their value and dropped, so an unhandled
                        // type never stops the queue.
                        Debug.Log(string.Format("[VRMeetingAddressBookDataManager][ProcessNotificationQueue] Unexpected case {0}.", notificationData.notificationType));
                        break;
                }
            }
        }

        /// <summary>
        /// Publishes both the raw status string and the type mapped by
        /// UserStatusUtils.GetStatusType, so subscribers can use either form.
        /// </summary>
        private void ProcessOnlineStatusNotification(INotificationEventArgs<IOnlineStatus> notification)
        {
            if (notification is not null)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][ProcessOnlineStatusNotification] My status changed to " + notification.EventArgs.OnlineStatus + " by another device.");
                var statusType = UserStatusUtils.GetStatusType(notification.EventArgs.OnlineStatus);
                EventBus.TriggerEvent(new FriendGraphSelfOnlineStatusChanged(notification.EventArgs.OnlineStatus, statusType));
            }
        }

        /// <summary>
        /// The event carries the user IRI, the mapped status type and the locations. The raw status
        /// string only appears in the log.
        /// </summary>
        private void ProcessUserOnlineStatusNotification(INotificationEventArgs<IUserOnlineStatusChangeNotification> notification)
        {
            if (notification is not null)
            {
                Debug.Log("[VRMeetingAddressBookDataManager][ProcessUserOnlineStatusNotification] User " + notification.EventArgs.Iri + " status changed to " + notification.EventArgs.OnlineStatus + ".");
                var statusType = UserStatusUtils.GetStatusType(notification.EventArgs.OnlineStatus);
                EventBus.TriggerEvent(new FriendGraphOtherUserOnlineStatusChanged(notification.EventArgs.Iri, statusType, notification.EventArgs.Locations));
            }
        }

        /// <summary>
        /// Only relays the target note IRI and the note. No local list is touched, unlike the
        /// note-content handlers below.
        /// </summary>
        private void ProcessNoteReadNotification(INotificationEventArgs<INoteReadNotification> notification)
        {
            if (notification is null)
                return;

            Debug.Log("[VRMeetingAddressBookDataManager][ProcessNoteReadNotification]");

            EventBus.TriggerEvent(new FriendGraphNoteReadNumberChanged(notification.EventArgs.TargetNoteIri, notification.EventArgs.Note));
        }

        /// <summary>
        /// Same flow as ProcessNoteNotification, except the event is raised with true, which sets
        /// this path apart from the false used for ordinary notes.
        /// </summary>
        private void ProcessMuteNoteNotification(INotificationEventArgs<INoteNotification> notification)
        {
            if (notification is null)
                return;

            Debug.Log("[VRMeetingAddressBookDataManager][ProcessMuteNoteNotification]");

            // The chat IRI is recorded only if it is not already in the list and the note was not
            // sent by the current user. This keeps duplicate entries out of the list and stops a
            // user's own notes from flagging their chats. The event below is raised in either
            // case.
            if (!unHandleChatNotesNotificationList.Contains(notification.EventArgs.TargetChatIri)
                && !AddressBookUtils.IsNoteSendByMe(notification.EventArgs.Note))
                unHandleChatNotesNotificationList.Add(notification.EventArgs.TargetChatIri);

            EventBus.TriggerEvent(new FriendGraphNoteChanged(notification.EventArgs.TargetChatIri, notification.EventArgs.Note, true));
        }

        /// <summary>
        /// Handles a note for a chat that is not muted. It records the chat in
        /// unHandleChatNotesNotificationList under the same rule as the muted handler, then raises
        /// FriendGraphNoteChanged with false.
        /// </summary>
        private void ProcessNoteNotification(INotificationEventArgs<INoteNotification> notification)
        {
            if (notification is null)
                return;

            Debug.Log("[VRMeetingAddressBookDataManager][ProcessNoteNotification]");

            if (!unHandleChatNotesNotificationList.Contains(notification.EventArgs.TargetChatIri)
                && !AddressBookUtils.IsNoteSendByMe(notification.EventArgs.Note))
                unHandleChatNotesNotificationList.Add(notification.EventArgs.TargetChatIri);

            // The event is raised even when the chat was already listed or the note was the user's
            // own, so views refresh on every note.
            EventBus.TriggerEvent(new FriendGraphNoteChanged(notification.EventArgs.TargetChatIri, notification.EventArgs.Note, false));
        }
    }
}
