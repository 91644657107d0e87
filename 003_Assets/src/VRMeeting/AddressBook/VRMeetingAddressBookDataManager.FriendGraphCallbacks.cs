/*
 * Receives friend-graph SDK callbacks for friend lists, sent and received friend requests, online
 * status, group members, notes, chats and errors, and hands that work to coroutines and queues.
 * Friend-list and request callbacks push each notification into its own queue and start a
 * coroutine for that queue only if one is not already running. The sent- and received-request
 * coroutines drain their queue one item per frame. For each item they fetch avatar data for added
 * users, update sentFriendRequestList or receivedFriendRequestList, stamp a retrieval time and
 * raise EventBus events. The other callbacks only wrap the notification in a
 * CommunityNotificationData and enqueue it on multiThreadNotificationQueue, while the consent
 * check races a request against a five-second timer, with hasGotUserAgreeUseCommunityService
 * deciding which outcome counts.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using FriendGraph;
using FriendGraph.Model;

#pragma warning disable 0219

namespace VRMeeting.AddressBook {

    public partial class VRMeetingAddressBookDataManager : MonoBehaviour, IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate, IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate {
        /// <summary>
        /// Drains multiThreadSentRequestChangeQueue and is started by OnFriendSendRequestsChange.
        /// It sets isProcessSentRequestChangeCoroutineExecuting so that later callbacks only
        /// enqueue. Because Unity runs a coroutine synchronously up to its first yield, the flag is
        /// already true by the time StartCoroutine returns.
        /// </summary>
        private IEnumerator ProcessSentRequestChangeCoroutine() {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessSentRequestChangeCoroutine] Start coroutine.");
            isProcessSentRequestChangeCoroutineExecuting = true;
            while (true) {
                // Yielding before each dequeue limits processing to at most one notification per
                // frame.
                yield return null;
                var notification = multiThreadSentRequestChangeQueue.Dequeue();
                // A null from Dequeue ends the loop, and the flag is cleared after it. The next
                // OnFriendSendRequestsChange then starts a new coroutine instead of relying on
                // this finished one.
                if (notification == null) {
                    break;
                }
                // Avatar data is fetched only for additions; a REMOVE goes straight to the list
                // update.
                if (notification.Operation == FriendGraph.Operation.ADD) {
                    // Accounts are de-duplicated before the request. Example: an ADD of three
                    // users whose Iri values map to two distinct accounts sends a two-element
                    // array.
                    List<string> accountList = new List<string>();
                    foreach (var user in notification.EventArgs.ObjectUserList) {
                        if (!accountList.Contains(GetBRARIBEXAccountByIri(user.Iri))) {
                            accountList.Add(GetBRARIBEXAccountByIri(user.Iri));
                        }
                    }

                    // An empty user list skips the request entirely.
                    if (accountList.Count > 0) {
                        bool waitForUrl = true;
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(accountList.ToArray(),
                            () => {
                                waitForUrl = false;
                            },
                            (errString) => {
                                waitForUrl = false;
                            });
                        // Polls every frame until either the success or the error callback clears
                        // waitForUrl. A failed fetch therefore releases the coroutine just as a
                        // successful one does. Later notifications wait in the queue meanwhile.
                        while (waitForUrl) {
                            yield return null;
                        }
                    }

                }

                // Raised for both ADD and REMOVE before sentFriendRequestList is touched, so
                // listeners run while the list still reflects the previous state.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphSentFriendBeforeRequestChanged());
                // Collects only the users actually applied. An ADD for someone already listed is
                // skipped by the continue below and never reaches this list.
                List<IUserRelationship> newUserRelationshipList = new List<IUserRelationship>();
                foreach (var user in notification.EventArgs.ObjectUserList) {
                    // A new UserRelationship is built for every user, even on REMOVE. It copies
                    // the SDK fields and looks up the head icon URL from the avatar manager by the
                    // user's account, which the ADD branch above has just requested.
                    var userRelationship = new UserRelationship() {
                        Name = user.Name,
                        PreferredUsername = user.PreferredUsername,
                        NickName = user.NickName,
                        Iri = user.Iri,
                        CreateTime = user.CreateTime,
                        HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrl(GetBRARIBEXAccountByIri(user.Iri)),
                        OnlineStatus = user.OnlineStatus,
                        OnlineLocation = user.OnlineLocation,
                        OnlineLocationUrl = user.OnlineLocationUrl
                    };

                    if (notification.Operation == FriendGraph.Operation.ADD) {
                        UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessSentRequestChangeQueue] Add " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3));
                        bool isUserExists = false;
                        // Duplicates are matched by PreferredUsername, not Iri. Example: the list
                        // holds A and an ADD arrives for A and B. A is logged and skipped, B is
                        // appended, and the changed event carries only B.
                        foreach (IUserRelationship userRelationship2 in sentFriendRequestList) {
                            if (userRelationship2.PreferredUsername == userRelationship.PreferredUsername) {
                                isUserExists = true;
                                break;
                            }
                        }
                        if (isUserExists) {
                            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessSentRequestChangeQueue] Got new sent request but already exists in sentFriendRequestList.");
                            continue;
                        }
                        sentFriendRequestList.Add(userRelationship);
                    }
                    else if (notification.Operation == FriendGraph.Operation.REMOVE) {
                        UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessSentRequestChangeQueue] Remove " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3));
                        // Removes every entry with a matching PreferredUsername, so repeated
                        // entries all go. A user who is not in the list changes nothing but is
                        // still reported as removed.
                        sentFriendRequestList.RemoveAll(a => a.PreferredUsername == user.PreferredUsername);
                    }
                    newUserRelationshipList.Add(userRelationship);
                }
                // Stamped in Unix milliseconds after each notification, whether or not the list
                // changed.
                lastRetrieveSentFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                // The changed event takes two lists. ADD puts the applied users in the second slot
                // and REMOVE puts them in the first, with an empty list in the other slot. Any
                // other operation raises no changed event.
                if (notification.Operation == FriendGraph.Operation.ADD) {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphSentFriendRequestChanged(new List<IUserRelationship>(), newUserRelationshipList));
                }
                else if (notification.Operation == FriendGraph.Operation.REMOVE) {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphSentFriendRequestChanged(newUserRelationshipList, new List<IUserRelationship>()));
                }
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessFriendListChangeCoroutine] Stop coroutine.");
            isProcessSentRequestChangeCoroutineExecuting = false;
        }
        /// <summary>
        /// Follows the sent-request flow over multiThreadReceivedRequestChangeQueue and
        /// receivedFriendRequestList. It raises no before-change event, and an ADD also announces
        /// an address-book update.
        /// </summary>
        private IEnumerator ProcessReceivedRequestChangeCoroutine() {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessReceivedRequestChangeCoroutine] Start coroutine.");
            isProcessReceivedRequestChangeCoroutineExecuting = true;
            while (true) {
                yield return null;
                // A null from Dequeue ends the loop and clears
                // isProcessReceivedRequestChangeCoroutineExecuting, so the next
                // OnFriendReceiveRequestsChange starts a new coroutine.
                var notification = multiThreadReceivedRequestChangeQueue.Dequeue();
                if (notification == null) {
                    break;
                }

                if (notification.Operation == FriendGraph.Operation.ADD) {
                    List<string> accountList = new List<string>();
                    foreach (var user in notification.EventArgs.ObjectUserList) {
                        if (!accountList.Contains(GetBRARIBEXAccountByIri(user.Iri))) {
                            accountList.Add(GetBRARIBEXAccountByIri(user.Iri));
                        }
                    }

                    // Holds this coroutine, and with it every queued received-request
                    // notification, until one of the avatar callbacks fires. The error callback
                    // releases it the same way as success.
                    if (accountList.Count > 0) {
                        bool waitForUrl = true;
                        VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(accountList.ToArray(),
                            () => {
                                waitForUrl = false;
                            },
                            (errString) => {
                                waitForUrl = false;
                            });
                        while (waitForUrl) {
                            yield return null;
                        }
                    }

                }

                List<IUserRelationship> newUserRelationshipList = new List<IUserRelationship>();
                foreach (var user in notification.EventArgs.ObjectUserList) {
                    var userRelationship = new UserRelationship() {
                        Name = user.Name,
                        PreferredUsername = user.PreferredUsername,
                        NickName = user.NickName,
                        Iri = user.Iri,
                        CreateTime = user.CreateTime,
                        HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrl(GetBRARIBEXAccountByIri(user.Iri)),
                        OnlineStatus = user.OnlineStatus,
                        OnlineLocation = user.OnlineLocation,
                        OnlineLocationUrl = user.OnlineLocationUrl
                    };

                    // Duplicates are checked by PreferredUsername, as for sent requests. A
                    // repeated ADD is neither re-added nor included in newUserRelationshipList.
                    if (notification.Operation == FriendGraph.Operation.ADD) {
                        UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessReceivedRequestChangeCoroutine] Add " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3));
                        bool isUserExists = false;
                        foreach (IUserRelationship userRelationship2 in receivedFriendRequestList) {
                            if (userRelationship2.PreferredUsername == userRelationship.PreferredUsername) {
                                isUserExists = true;
                                break;
                            }
                        }
                        if (isUserExists) {
                            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessReceivedRequestChangeCoroutine] Got new received request but already exists in receivedFriendRequestList.");
                            continue;
                        }
                        receivedFriendRequestList.Add(userRelationship);
                    }
                    else if (notification.Operation == FriendGraph.Operation.REMOVE) {
                        UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessReceivedRequestChangeCoroutine] Remove " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3));
                        // Matches on the SDK user's PreferredUsername, which equals the copy just
                        // built, so every entry for that name is removed.
                        receivedFriendRequestList.RemoveAll(a => a.PreferredUsername == user.PreferredUsername);
                    }
                    newUserRelationshipList.Add(userRelationship);
                }
                // Unix-millisecond time of the last processed received-request notification.
                lastRetrieveReceivedFriendRequestDataTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                if (notification.Operation == FriendGraph.Operation.ADD) {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphReceivedFriendRequestChanged(new List<IUserRelationship>(), newUserRelationshipList));
                    // Raised for every ADD, carrying the current Unix-millisecond time, even when
                    // all users were duplicates and the changed event above lists nobody.
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphAddressBookNewUpdate(DateTimeOffset.Now.ToUnixTimeMilliseconds()));
                }
                else if (notification.Operation == FriendGraph.Operation.REMOVE) {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.FriendGraph.FriendGraphReceivedFriendRequestChanged(newUserRelationshipList, new List<IUserRelationship>()));
                }
            }
            
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][ProcessReceivedRequestChangeCoroutine] Stop coroutine.");
            isProcessReceivedRequestChangeCoroutineExecuting = false;
        }

        /// <summary>
        /// Acts only once isInit is set and a session exists. It replaces friendGraphSession with
        /// one created from accountID and the refreshed token in the user's profile. If fgm is
        /// null, the old session stays in place and an error is logged.
        /// </summary>
        private void OnRefreshTokenSuccess(VRMeeting.Events.UerLoginEvent.RefreshTokenSuccessEvent theEvent) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnRefreshTokenSuccess] Token refreshed");
            if (isInit && friendGraphSession != null) {
                UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnRefreshTokenSuccess] Update to Friend graph SDK.");
                if (fgm != null) {
                    friendGraphSession = fgm.CreateSession(accountID, VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken);
                }
                else {
                    UnityEngine.Debug.LogError("[VRMeetingAddressBookDataManager][OnRefreshTokenSuccess] Failed to update token to Friend graph SDK due to fgm is null.");
                }
            }
        }

        /// <summary>
        /// Removes the chat Iri from unHandleChatNotesNotificationList once its note is reported
        /// read. A null event, or an Iri not in the list, changes nothing.
        /// </summary>
        private void OnAddressbookReadNoteCompleteEvent(VRMeeting.Events.AddressbookReadNoteCompleteEvent theEvent) {
            if (theEvent != null && unHandleChatNotesNotificationList.Contains(theEvent.chatIri)) {
                unHandleChatNotesNotificationList.Remove(theEvent.chatIri);
            }
        }

        /// <summary>
        /// The three list callbacks share one pattern: enqueue first, then start the processing
        /// coroutine only if its executing flag is false. Because the notification is enqueued
        /// before the check, a running coroutine picks it up in its loop rather than a second
        /// coroutine starting.
        /// </summary>
        public void OnFriendListChange(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IUsersListNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnFriendListChange]");
            multiThreadFriendListChangeQueue.Enqueue(notification);
            if (!isProcessFriendListChangeCoroutineExecuting) {
                // A handle left behind by a finished coroutine is stopped and cleared before the
                // restart, so the field refers only to the newly started coroutine.
                if (processFriendListChangeCoroutine != null) {
                    StopCoroutine(processFriendListChangeCoroutine);
                    processFriendListChangeCoroutine = null;
                }
                processFriendListChangeCoroutine = StartCoroutine(ProcessFriendListChangeCoroutine());
            }
        }
        public void OnFriendSendRequestsChange(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IUsersListNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnFriendSendRequestsChange]");
            // Queued even while a sent-request coroutine is waiting on avatar data; it will be
            // handled in arrival order after the current item.
            multiThreadSentRequestChangeQueue.Enqueue(notification);
            if (!isProcessSentRequestChangeCoroutineExecuting) {
                if (processSentRequestChangeCoroutine != null) {
                    StopCoroutine(processSentRequestChangeCoroutine);
                    processSentRequestChangeCoroutine = null;
                }
                processSentRequestChangeCoroutine = StartCoroutine(ProcessSentRequestChangeCoroutine());
            }
        }
        public void OnFriendReceiveRequestsChange(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IUsersListNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnFriendReceiveRequestsChange]");
            // Same enqueue-then-start pattern, for the received-request queue and its coroutine.
            multiThreadReceivedRequestChangeQueue.Enqueue(notification);
            if (!isProcessReceivedRequestChangeCoroutineExecuting) {
                if (processReceivedRequestChangeCoroutine != null) {
                    StopCoroutine(processReceivedRequestChangeCoroutine);
                    processReceivedRequestChangeCoroutine = null;
                }
                processReceivedRequestChangeCoroutine = StartCoroutine(ProcessReceivedRequestChangeCoroutine());
            }
        }
        /// <summary>
        /// The status, group-member, note and chat callbacks do no processing themselves. Each
        /// wraps the notification in a CommunityNotificationData tagged with its NotificationType
        /// and enqueues it on multiThreadNotificationQueue.
        /// </summary>
        public void OnUserOnlineStatusUpdate(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IOnlineStatus> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnUserOnlineStatusUpdate]");
            var communityNotification = new CommunityNotificationData(NotificationType.UserOnlineStatusUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Tagged OtherUserOnlineStatusUpdate so it stays distinct from the user's own status
        /// update in the shared queue.
        /// </summary>
        public void OnOtherUserOnlineStatusUpdate(FriendGraphSession session, INotificationEventArgs<IUserOnlineStatusChangeNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnOtherUserOnlineStatusUpdate]");
            var communityNotification = new CommunityNotificationData(NotificationType.OtherUserOnlineStatusUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Additions and removals of group members use separate tags, FriendGroupMemberAdd and
        /// FriendGroupMemberRemove, rather than an operation field.
        /// </summary>
        public void OnFriendGroupMemberAdd(FriendGraphSession session, INotificationEventArgs<IFriendGroupMemberChangeNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnFriendGroupMemberAdd]");
            var communityNotification = new CommunityNotificationData(NotificationType.FriendGroupMemberAdd, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        public void OnFriendGroupMemberRemove(FriendGraphSession session, INotificationEventArgs<IFriendGroupMemberChangeNotification> notification) {
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnFriendGroupMemberRemove]");
            var communityNotification = new CommunityNotificationData(NotificationType.FriendGroupMemberRemove, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        public void OnNotesChanged(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.INoteNotification> notification) {
            // When chat functions are not supported, note and chat notifications are discarded
            // before logging, so none of them reaches the queue.
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnNotesChanged]");
            var communityNotification = new CommunityNotificationData(NotificationType.NoteUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Muted-note changes get their own MutedNoteUpdate tag, apart from ordinary note updates.
        /// </summary>
        public void OnMutedNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnMutedNotesChanged]");
            var communityNotification = new CommunityNotificationData(NotificationType.MutedNoteUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Read-count changes are queued under NoteReadNumUpdate behind the same chat-support gate.
        /// </summary>
        public void OnNoteReadNumUpdate(FriendGraphSession session, INotificationEventArgs<INoteReadNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnNoteReadNumUpdate]");
            var communityNotification = new CommunityNotificationData(NotificationType.NoteReadNumUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        public void OnChatProfileChanged(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IChatProfileNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnChatProfileChanged]");
            var communityNotification = new CommunityNotificationData(NotificationType.GroupChatProfileUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        public void OnChatMembersChanged(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IChatNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            // Logs the operation and target chat Iri before queuing; this dereferences
            // notification.EventArgs.
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][OnChatMembersChanged] operation:{notification.Operation}, chatIri:{notification.EventArgs.TargetChatIri}");
            var communityNotification = new CommunityNotificationData(NotificationType.GroupChatMemberUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Tagged GroupChatJoinOrLeave, which keeps it distinct from a GroupChatMemberUpdate for
        /// the same chat.
        /// </summary>
        public void OnJoinOrLeaveChat(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IChatNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][OnJoinOrLeaveChat] operation:{notification.Operation}, chatIri:{notification.EventArgs.TargetChatIri}");
            var communityNotification = new CommunityNotificationData(NotificationType.GroupChatJoinOrLeave, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }
        /// <summary>
        /// Chat-list changes are queued under ChatListUpdate behind the same chat-support gate.
        /// </summary>
        public void OnChatListChange(FriendGraph.FriendGraphSession session, FriendGraph.INotificationEventArgs<FriendGraph.IUsersListNotification> notification) {
            if (!AddressBookUtils.isSupportChatFuncs) {
                return;
            }
            UnityEngine.Debug.Log("[VRMeetingAddressBookDataManager][OnChatListChange]");
            var communityNotification = new CommunityNotificationData(NotificationType.ChatListUpdate, notification);
            multiThreadNotificationQueue.Enqueue(communityNotification);
        }

        /// <summary>
        /// Only logs. An SDK-type error reports its SDKErrorCode and a CS-type error reports its
        /// CSErrorCodes. Any other error type passes with no log and no state change.
        /// </summary>
        public void OnSDKError(FriendGraph.FriendGraphSession session, FriendGraph.ErrorResponseException exception) {
            if (exception.ErrorResponse.errorType == FriendGraph.ErrorResponse.ErrorType.SDK) {
                FriendGraph.SDKErrorCodes code = exception.ErrorResponse.SDKErrorCode;
                UnityEngine.Debug.LogError(string.Format("[VRMeetingAddressBookDataManager][OnSDKError] SDK error code: {0}", code));
            }
            if (exception.ErrorResponse.errorType == FriendGraph.ErrorResponse.ErrorType.CS) {
                FriendGraph.CSErrorCodes beCode = exception.ErrorResponse.CSErrorCodes;
                UnityEngine.Debug.LogError(string.Format("[VRMeetingAddressBookDataManager][OnSDKError] BE error code: {0}", beCode));
            }
        }

        /// <summary>
        /// Sets four flags, hasGotUserAgreeUseCommunityService, isUserAgreeUseCommunityService,
        /// userHasSetAgreeUseCommunityService and isUserInSupportedCommunityServiceRegion, and then
        /// calls completedCallback. With bypassLegalCheck, all four become true and the callback
        /// runs synchronously.
        /// </summary>
        public void GetIsUserAgreeUseCommunityService(
            System.Action completedCallback = null) {
            if (this.bypassLegalCheck) {
                this.hasGotUserAgreeUseCommunityService = true;
                this.isUserAgreeUseCommunityService = true;
                this.userHasSetAgreeUseCommunityService = true;
                this.isUserInSupportedCommunityServiceRegion = true;
                completedCallback?.Invoke();
                return;
            }
            // Cleared before the timer and the request start, so it acts as a first-wins guard.
            // Success, failure and timeout each check it, set it true, and only then invoke
            // completedCallback, so only the first path to arrive runs the callback.
            this.hasGotUserAgreeUseCommunityService = false;
            this.StartGetIsusedCommunityServiceTimer(completedCallback);
            this.GetIsusedCommunityService(
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, user) => {
                    // Stopping the timer here keeps it from firing after a response. The flag
                    // check still catches a response that comes after the timeout has already
                    // completed.
                    this.StopGetIsusedCommunityServiceTimer();
                    if (!this.hasGotUserAgreeUseCommunityService) {
                        UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Used community service: {user.IsUsed}");
                        this.hasGotUserAgreeUseCommunityService = true;                    
                        this.userHasSetAgreeUseCommunityService = true;
                        this.isUserInSupportedCommunityServiceRegion = true;
                        // A successful response marks a choice as made and the region as
                        // supported. Only the agreement itself comes from user.IsUsed.
                        this.isUserAgreeUseCommunityService = user.IsUsed;
                        completedCallback?.Invoke();
                    }
                    else {
                        UnityEngine.Debug.LogError($"[VRMeetingAddressBookDataManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceCompleted] Failed callback or time out callback has been called.");
                    }
                },
                (session, requestTime, errorResponse) => {
                    this.StopGetIsusedCommunityServiceTimer();
                    if (!this.hasGotUserAgreeUseCommunityService) {
                        UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] {errorResponse.Code} {errorResponse.Msg}");
                        this.hasGotUserAgreeUseCommunityService = true;
                        // Every failure counts as not agreed. Code "204" records no choice but a
                        // supported region, and "403" records no choice and an unsupported region.
                        // For any other code, the choice and region flags keep whatever values
                        // they held before.
                        this.isUserAgreeUseCommunityService = false;
                        if(errorResponse.Code == "204") {
                            this.userHasSetAgreeUseCommunityService = false;
                            this.isUserInSupportedCommunityServiceRegion = true;
                        }
                        else if(errorResponse.Code == "403") {
                            this.userHasSetAgreeUseCommunityService = false;
                            this.isUserInSupportedCommunityServiceRegion = false;
                        }
                        completedCallback?.Invoke();
                    }
                    else {
                        UnityEngine.Debug.LogError($"[VRMeetingAddressBookDataManager][GetIsUserAgreeUseCommunityService][OnGetIsUseCommunityServiceFailed] Completed callback or time out callback has been called.");
                    }
                });
        }
        /// <summary>
        /// Restarts the timeout by stopping any running timer coroutine first, so only the timer
        /// for the latest request can fire.
        /// </summary>
        private void StartGetIsusedCommunityServiceTimer(System.Action completedCallback) {
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][StartGetIsusedCommunityServiceTimer]");
            if (this.getIsUseCommunityServiceTimerCoroutine != null) {
                this.StopCoroutine(this.getIsUseCommunityServiceTimerCoroutine);
                this.getIsUseCommunityServiceTimerCoroutine = null;
            }
            this.getIsUseCommunityServiceTimerCoroutine = StartCoroutine(this.GetIsUseCommunityServiceTimer(completedCallback));
        }
        private void StopGetIsusedCommunityServiceTimer() {
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][StopGetIsusedCommunityServiceTimer]");
            if (this.getIsUseCommunityServiceTimerCoroutine != null) {
                this.StopCoroutine(this.getIsUseCommunityServiceTimerCoroutine);
                this.getIsUseCommunityServiceTimerCoroutine = null;
            }
        }
        /// <summary>
        /// Waits five seconds of scaled game time. Any time scale below 1 stretches the real wait
        /// accordingly.
        /// </summary>
        private IEnumerator GetIsUseCommunityServiceTimer(System.Action completedCallback) {
            yield return new WaitForSeconds(5f);
            // No response has set the flag yet, so the timeout wins: all four flags become false
            // and completedCallback runs.
            if (!this.hasGotUserAgreeUseCommunityService) {
                UnityEngine.Debug.LogError("[VRMeetingAddressBookDataManager][GetIsUseCommunityServiceTimer] No response in 5 seconds");
                this.hasGotUserAgreeUseCommunityService = true;
                this.isUserAgreeUseCommunityService = false;
                this.userHasSetAgreeUseCommunityService = false;
                this.isUserInSupportedCommunityServiceRegion = false;
                completedCallback?.Invoke();
            }
            else {
                UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][GetIsUseCommunityServiceTimer] Ignore timeout callback due to has got completed or failed callback.");
            }
        }
        /// <summary>
        /// Stops an existing heartbeat coroutine before starting a new one, so
        /// statusHeartbeatCoroutine always refers to the latest heartbeat.
        /// </summary>
        private void StartUserStatusHeartbeatCoroutine() {
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][StartUserStatusHeartbeatCoroutine]");
            if (this.statusHeartbeatCoroutine != null) {
                this.StopCoroutine(this.statusHeartbeatCoroutine);
                this.statusHeartbeatCoroutine = null;
            }
            this.statusHeartbeatCoroutine = StartCoroutine(this.UserStatusHeartbeatCoroutine());
        }
        /// <summary>
        /// Does nothing when no heartbeat is running. Otherwise it stops the heartbeat and clears
        /// the handle, so a later start begins fresh.
        /// </summary>
        private void StopUserStatusHeartbeatCoroutine() {
            UnityEngine.Debug.Log($"[VRMeetingAddressBookDataManager][StopUserStatusHeartbeatCoroutine]");
            if (this.statusHeartbeatCoroutine != null) {
                this.StopCoroutine(this.statusHeartbeatCoroutine);
                this.statusHeartbeatCoroutine = null;
            }
        }
    }
}
