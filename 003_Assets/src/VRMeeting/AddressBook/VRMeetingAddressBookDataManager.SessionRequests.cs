/*
 * Forwards address-book requests (privacy and upload settings, friend lists and friend requests,
 * profiles, chats, notes, group chats and searches) to the FriendGraph session returned by
 * TryGetFriendGraphSession, which is defined elsewhere in this partial class. Most methods follow
 * one shape: fetch the session, report a session error through onFailed if there is none, and
 * otherwise pass the arguments straight to the session, which answers through the same callbacks.
 * Chat, note and some search methods first check AddressBookUtils.isSupportChatFuncs and return
 * without calling either callback when it is false. The requestTime value is handed unchanged to
 * whichever callback fires, so callers can match replies to requests. GetChatNotes and
 * GetChatNotesWithIri build on GetNotesWithIri and turn its single reply into a list of notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FriendGraph;
using FriendGraph.DelegateListeners;
using FriendGraph.Externals.JSON.LitJson;
using FriendGraph.Model;
using UnityEngine;
using VRMeeting.AddressBook.Extension;
using Logger = FriendGraph.Logger;
namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager : MonoBehaviour,
     IFriendListDelegate, IFriendRequestsDelegate, INotesChangedDelegate,
     IChatListUpdateDelegate, ISDKErrorDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate
    {
        /// <summary>
        /// Sends the searchable flag to the session. When no session is available, the request is
        /// never sent; instead onFailed gets a null session, the caller's requestTime and the error
        /// built by CreateSessionErrorResponse.
        /// </summary>
        public void UpdateUserSearchable(bool searchable, long requestTime, CompletedCallback<IUserSearchable> onCompleted, FailedCallback onFailed)
        {
            // The session is fetched again on every call, so each request uses whatever session
            // exists at the moment of the call.
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                // session is known to be null here, so the failure callback gets null as its
                // session argument. The ?. call lets callers pass a null onFailed without an
                // exception.
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // From here on, the session reports success or failure through the caller's own
            // callbacks and returns the same requestTime.
            session.UpdateUserSearchable(searchable, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Sends the show-online-location preference. The reply arrives as a
        /// ShowOnlineLocationResp, and the null-session path matches UpdateUserSearchable.
        /// </summary>
        public void SetUserShowLocationSetting(bool showOnlineLocation, long requestTime, CompletedCallback<ShowOnlineLocationResp> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // The flag and callbacks are passed through unchanged, and nothing is cached locally.
            session.SetUserShowLocationSetting(showOnlineLocation, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Sends the show-online-status preference. The session replies with a
        /// ShowOnlineStatusResp.
        /// </summary>
        public void SetUserShowStatusSetting(bool showOnlineStatus, long requestTime, CompletedCallback<ShowOnlineStatusResp> onCompleted, FailedCallback onFailed)
        {

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SetUserShowStatusSetting(showOnlineStatus, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Sends the message-notification flag. Success delivers an IUserStatus, which is the same
        /// reply type SetListFriend uses.
        /// </summary>
        public void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SetMessageNotification(messageNotification, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Sends the list-friend flag. Like SetMessageNotification, it completes with an
        /// IUserStatus.
        /// </summary>
        public void SetListFriend(bool listFriend, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SetListFriend(listFriend, requestTime, onCompleted, onFailed);
        }
        /// <summary>
        /// Writes the upload-accept setting. It pairs with GetUploadSetting, and both deliver an
        /// IUserUploadSetting.
        /// </summary>
        public void SetUploadSetting(bool uploadAccept, long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.SetUploadSetting(uploadAccept, requestTime, onCompleted, onFailed);
        }
        /// <summary>
        /// Reads the current upload setting. Only requestTime and the callbacks are needed, and a
        /// missing session fails the same way as in the other methods.
        /// </summary>
        public void GetUploadSetting(long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetUploadSetting(requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Requests one page of the friend list, starting at from and holding up to size entries,
        /// for the given service.
        /// </summary>
        public void GetFriendList(string service, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // The argument order changes here: service comes first in this method but is passed
            // last to the session.
            session.GetFriendList(from, size, requestTime, onCompleted, onFailed , service);
        }

        /// <summary>
        /// Asks the session for mutual-friend data for every IRI in iris. The reply arrives wrapped
        /// in IDatas&lt;IUserFriendInfos&gt;.
        /// </summary>
        public void GetFriendMutualFriends(IEnumerable<string> iris, string service, long requestTime, CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetFriendMutualFriends(iris, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// This method has no access modifier, so it is private to this class and can only be
        /// called from its other parts. It adds from/size paging to the mutual-friends query and
        /// also asks for related friends.
        /// </summary>
        void GetFriendMutualFriendsAndRelatedFriends(int from, int size, IEnumerable<string> iris, string service, long requestTime, CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetFriendMutualFriendsAndRelatedFriends(from, size, iris, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Fetches the profile for user. service is optional and defaults to null; it is passed
        /// through as given.
        /// </summary>
        public void GetUserProfile(IUserRelationship user, long requestTime, CompletedCallback<IUserProfile> onCompleted, FailedCallback onFailed, string service = null)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetUserProfile(user, requestTime, onCompleted, onFailed, service);
        }

        /// <summary>
        /// Requests one page of the friend requests this user has received, using from and size for
        /// paging.
        /// </summary>
        public void GetReceivedFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetReceivedFriendRequests(from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Requests one page of the friend requests this user has sent. The session method it calls
        /// is named GetSendedFriendRequests.
        /// </summary>
        public void GetSentFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetSendedFriendRequests(from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Fetches sent and received requests in one call, and each list has its own paging pair.
        /// For example, fromSend 0, sizeSend 20, fromReceive 40, sizeReceive 20 asks for the first
        /// 20 sent requests and received requests 40 to 59.
        /// </summary>
        public void GetFriendRequests(int fromSend, int sizeSend, int fromReceive, int sizeReceive, long requestTime, CompletedCallback<IFriendSendReceiveRequests> onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetFriendRequests(fromSend, sizeSend, fromReceive, sizeReceive, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Reads one page of notes for targetIri. GetChatNotes and GetChatNotesWithIri also go
        /// through this method.
        /// </summary>
        public void GetNotesWithIri(string targetIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            // When chat functions are unsupported, the method returns at once and neither
            // onCompleted nor onFailed runs. A caller waiting on a callback will therefore hear
            // nothing.
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // from and size are passed through as given; any paging logic belongs to the caller.
            session.GetNotesWithIri(targetIri, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Marks note in targetIri as read. It has the same chat-support gate and null-session
        /// handling as GetNotesWithIri.
        /// </summary>
        public void ReadNotes(string targetIri, INote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.ReadNotes(targetIri, note, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Get all notes of chatIri.
        /// </summary>
        public void GetChatNotes(string targetChatIri, Action<long, List<INote>> onComplete, FailedCallback onFailed)
        {
            // This gate runs before any list is made. With chat disabled, onComplete is never
            // called, not even with an empty list.
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            // Collects the notes handed to onComplete. It is captured by the success lambda below.
            List<INote> notesList = new List<INote>();
            var reqOffset = 0;
            Debug.Log($"[VRMeetingAddressBookDataManager][GetChatNotes] From {reqOffset}, size {retrieveDataNumberPerRequest}");

            // Only one request is made: offset 0, retrieveDataNumberPerRequest entries, and a
            // requestTime set to the current Unix time in milliseconds. The list passed on
            // therefore holds at most one page of notes.
            GetNotesWithIri(targetChatIri, reqOffset, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (FriendGraphSession session, long requestTime, INotes response) =>
                {
                    // A null reply or null Data is logged and dropped, and neither onComplete nor
                    // onFailed is called. A caller that waits for a callback stays waiting.
                    if (response == null || response.Data == null)
                    {
                        Debug.LogError("[VRMeetingAddressBookDataManager][GetChatNotes][onGetNotesCompleted] Null data.");
                        return;
                    }
                    Debug.Log($"[VRMeetingAddressBookDataManager][GetChatNotes][onGetNotesCompleted] From {response.From} size {response.Size} total {response.Total}");

                    // The page is appended in the order the session returned it; no sorting or
                    // filtering is done here.
                    notesList.AddRange(response.Data);
                    // onComplete gets the requestTime stamped above, which lets the caller match
                    // this reply to its call.
                    onComplete?.Invoke(requestTime, notesList);
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    // The error is logged and then passed on unchanged, so the caller sees the
                    // session's own ErrorResponse.
                    Debug.LogError("[VRMeetingAddressBookDataManager][GetChatNotes][onFailed]");
                    onFailed?.Invoke(session, requestTime, errorResponse);
                });
        }

        /// <summary>
        /// Find note with target note iri.
        /// </summary>
        /// <param name="targetNoteIri">Target note iri.</param>
        /// <param name="onComplete">The callback when get notes. The list content consist of notes from the latest to [targetNote, targetNote - 1, targetNote - 2, targetNote - 3, ...].</param>
        public void GetChatNotesWithIri(string targetChatIri, string targetNoteIri, Action<long, List<INote>> onComplete, FailedCallback onFailed)
        {
            // As in GetChatNotes, neither callback runs when chat functions are unsupported.
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            // Holds the notes returned to the caller. Its contents depend on whether targetNoteIri
            // turns up in the page.
            List<INote> notesList = new List<INote>();
            var reqOffset = 0;
            // Once this is set it stays true for the rest of the loop, so every note after the
            // match is also kept.
            bool isFindTargetNote = false;
            Debug.Log($"[VRMeetingAddressBookDataManager][GetChatNotesWithIri] From {reqOffset}, size {retrieveDataNumberPerRequest}");

            // A single page is requested from offset 0. The target note is only searched for among
            // the notes in that page.
            GetNotesWithIri(targetChatIri, reqOffset, retrieveDataNumberPerRequest, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (FriendGraphSession session, long requestTime, INotes response) =>
                {
                    if (response == null || response.Data == null)
                    {
                        Debug.LogError("[VRMeetingAddressBookDataManager][GetChatNotes][onGetNotesCompleted] Null data.");
                        return;
                    }
                    Debug.Log($"[VRMeetingAddressBookDataManager][GetChatNotes][onGetNotesCompleted] From {response.From} size {response.Size} total {response.Total}");

                    // The loop is bounded by response.Size, not by Data.Count. For example, with
                    // Data [n1, n2, n3, n4, n5] and target n3, the notes n3, n4 and n5 are added
                    // and n1 and n2 are skipped.
                    for (int i = 0; i < response.Size; i++)
                    {
                        var data = response.Data[i];
                        // The note IRIs are compared with ordinary string equality.
                        if (data.Iri == targetNoteIri)
                        {
                            isFindTargetNote = true;
                        }
                        if (isFindTargetNote == true)
                        {
                            notesList.Add(data);
                        }
                    }

                    // If the target was not in the page, nothing was added by the loop, so the
                    // whole page is returned as it stands.
                    if (isFindTargetNote == false)
                    {
                        notesList.AddRange(response.Data);
                    }
                    else
                    {
                        // When the target was found, the kept notes are sorted by Timestamp,
                        // newest first. For example, timestamps 10, 30 and 20 become 30, 20, 10.
                        notesList.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
                    }

                    // The same requestTime is returned in both cases, whether or not the target
                    // note was found.
                    onComplete?.Invoke(requestTime, notesList);
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    // The log tag says GetChatNotes, but this failure comes from
                    // GetChatNotesWithIri; the error is forwarded unchanged.
                    Debug.LogError("[VRMeetingAddressBookDataManager][GetChatNotes][onFailed]");
                    onFailed?.Invoke(session, requestTime, errorResponse);
                });
        }

        /// <summary>
        /// Accepts user's pending friend request. Completion carries no data beyond the session and
        /// requestTime.
        /// </summary>
        public void AcceptFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.AcceptFriendRequest(user, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Rejects user's pending friend request, with the same null-session handling as
        /// AcceptFriendRequest.
        /// </summary>
        public void RejectFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.RejectFriendRequest(user, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Sends a friend request to user. Any outcome comes back through onCompleted or onFailed.
        /// </summary>
        public void SendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SendFriendRequest(user, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Withdraws a friend request sent earlier to user.
        /// </summary>
        public void UndoSendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.UndoSendFriendRequest(user, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Removes user as a friend and wraps both callbacks so each outcome is also logged.
        /// </summary>
        public void RemoveFriend(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                // Unlike the other methods, these callbacks are called directly without ?., so
                // onFailed and onCompleted must not be null. user must not be null either, because
                // user.UserId is read for the log message.
                onFailed(session, requestTime, CreateSessionErrorResponse());
                Debug.LogError($"[QuickMatchDataManager][RemoveFriend] User {user.UserId} removed failed.");
                return;
            }

            // The session receives wrapper lambdas instead of the caller's callbacks, so logging
            // happens after the caller's callback returns.
            session.RemoveFriend(user, requestTime,
                (FriendGraphSession session, long requestTime) => { onCompleted(session, requestTime);
                    Debug.Log($"[QuickMatchDataManager][RemoveFriend] User {user.UserId} removed successfully.");
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) => {
                    // The session's ErrorResponse is passed to the caller before the failure is
                    // logged.
                    onFailed(session, requestTime, errorResponse);
                    Debug.LogError($"[QuickMatchDataManager][RemoveFriend] User {user.UserId} removed failed.");
                });
        }

        /// <summary>
        /// Requests one page of the user's chats. When chat functions are unsupported, the method
        /// returns without calling either callback.
        /// </summary>
        public void GetChats(int from,
                             int size,
                             long requestTime,
                             CompletedCallback<IChats> onCompleted,
                             FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetChats(from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Fetches a single chat by targetIri and delivers it as an IChat.
        /// </summary>
        public void GetChat(string targetIri,
                             long requestTime,
                             CompletedCallback<IChat> onCompleted,
                             FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.GetChat(targetIri, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Requests one page of members of chat, using from and size. The members arrive as IUsers.
        /// </summary>
        public void GetGroupChatMembers(IChat chat, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetGroupChatMembers(chat, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Requests notes in chatIri that come before noteIri, paged by from and size, so callers
        /// can page backwards from a known note.
        /// </summary>
        public void GetNotesBeforeNote(string chatIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }
            session.GetNotesBeforeNote(chatIri, noteIri, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Posts msg as a new note to targetIri. Only the completion signal comes back, because
        /// CompletedCallback carries no created note.
        /// </summary>
        public void CreateNote(string targetIri, string msg, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.CreateNote(targetIri, msg, requestTime, onCompleted, onFailed);

        }

        /// <summary>
        /// Searches for users who are not yet friends and match keyword. Paging uses from and size,
        /// and service is optional.
        /// </summary>
        public void SearchUnfriends(string keyword, int from, int size,
                                long requestTime,
                                CompletedCallback<IUsers> onCompleted,
                                FailedCallback onFailed, String service = null)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // service is forwarded last, after the callbacks, which matches this method's own
            // parameter order.
            session.SearchUnfriends(keyword, from, size, requestTime, onCompleted, onFailed, service);
        }

        /// <summary>
        /// Searches the user's friends by keyword, with the same paging and optional service as
        /// SearchUnfriends.
        /// </summary>
        public void SearchFriends(string keyword, int from, int size,
                               long requestTime,
                               CompletedCallback<IUsers> onCompleted,
                               FailedCallback onFailed, String service = null)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchFriends(keyword, from, size, requestTime, onCompleted, onFailed, service);
        }

        /// <summary>
        /// Searches friends by ID instead of by name. The session method it calls is named
        /// SearchFriendsByID.
        /// </summary>
        public void SearchFriendsById(string keyword, int from, int size,
                               long requestTime,
                               CompletedCallback<IUsers> onCompleted,
                               FailedCallback onFailed, String service = null)
        {
            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchFriendsByID(keyword, from, size, requestTime, onCompleted, onFailed, service);
        }

        /// <summary>
        /// Searches all users by keyword. This search is not gated by the chat-support flag.
        /// </summary>
        public void SearchUsers(string keyword, int from, int size,
                               long requestTime,
                               CompletedCallback<IUsers> onCompleted,
                               FailedCallback onFailed, String service = null)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchUsers(keyword, from, size, requestTime, onCompleted, onFailed, service);
        }

        /// <summary>
        /// Searches received friend requests by keyword. This method takes no service parameter.
        /// </summary>
        public void SearchReceivedFriendRequests(string keyword, int from, int size,
                                        long requestTime,
                                        CompletedCallback<IUsers> onCompleted,
                                        FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchReceivedFriendRequests(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches sent friend requests by keyword, the counterpart of
        /// SearchReceivedFriendRequests.
        /// </summary>
        public void SearchSendedFriendRequests(string keyword, int from, int size,
                                                long requestTime,
                                                CompletedCallback<IUsers> onCompleted,
                                                FailedCallback onFailed)
        {
            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchSendedFriendRequests(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches private chats by name. It is gated by the chat-support flag and results arrive
        /// as IChats.
        /// </summary>
        public void SearchPrivateChatsName(string keyword, int from, int size,
                                            long requestTime,
                                            CompletedCallback<IChats> onCompleted,
                                            FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchPrivateChatsName(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches group chats by name, with the same gate and reply type as
        /// SearchPrivateChatsName.
        /// </summary>
        public void SearchGroupChatsName(string keyword, int from, int size,
                                                        long requestTime,
                                                        CompletedCallback<IChats> onCompleted,
                                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchGroupChatsName(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches note content by keyword. Its results are delivered as IChats, not as notes.
        /// </summary>
        public void SearchNotesContent(string keyword, int from, int size,
                                                        long requestTime,
                                                        CompletedCallback<IChats> onCompleted,
                                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchNotesContent(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches users in the same location. Although it returns users, it is skipped silently
        /// when chat functions are unsupported.
        /// </summary>
        public void SearchUsersSameLocation(string keyword, int from, int size, string service,
                                                        long requestTime,
                                                        CompletedCallback<IUsers> onCompleted,
                                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchUsersSameLocation(keyword, from, size, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches online users. Like SearchUsersSameLocation, it depends on the chat-support
        /// flag, and service is a required parameter.
        /// </summary>
        public void SearchUsersOnline(string keyword, int from, int size, string service,
                                                        long requestTime,
                                                        CompletedCallback<IUsers> onCompleted,
                                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchUsersOnline(keyword, from, size, service, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Searches across chats by keyword. Results arrive as IChats, and the chat-support gate
        /// applies.
        /// </summary>
        public void SearchMixChats(string keyword, int from, int size,
                                                        long requestTime,
                                                        CompletedCallback<IChats> onCompleted,
                                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();
            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.SearchMixChats(keyword, from, size, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Creates a group chat with name, summary and the users array as its initial members. The
        /// new chat is delivered as an IChat.
        /// </summary>
        public void CreateGroupChat(String name,
                                String summary,
                                IUserRelationship[] users,
                                long requestTime,
                                CompletedCallback<IChat> onCompleted,
                                FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            // users is forwarded as the same array reference; this method does not check it.
            session.CreateGroupChat(name, summary, users, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Makes the current user leave chat. Completion carries no chat data.
        /// </summary>
        public void LeaveGroupChat(IChat chat,
                                    long requestTime,
                                    CompletedCallback onCompleted,
                                    FailedCallback onFailed)
        {

            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.LeaveGroupChat(chat, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Updates a group chat's name and summary. The session method it calls is PatchChat, and
        /// success delivers the updated IChat.
        /// </summary>
        public void EditGroupChatProfile(string name, string summary, IChat chat,
                                            long requestTime,
                                            CompletedCallback<IChat> onCompleted,
                                            FailedCallback onFailed)
        {

            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.PatchChat(name, summary, chat, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Adds the users in the array to chat. The reply arrives as an IGroupChatMemberResponse.
        /// </summary>
        public void CreateGroupChatMember(IChat chat, IUserRelationship[] users,
                                        long requestTime,
                                        CompletedCallback<IGroupChatMemberResponse> onCompleted,
                                        FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.CreateGroupChatMember(chat, users, requestTime, onCompleted, onFailed);
        }

        /// <summary>
        /// Removes a single user from chat. Like CreateGroupChatMember, it completes with an
        /// IGroupChatMemberResponse.
        /// </summary>
        public void RemoveGroupChatMember(IChat chat, IUserRelationship user,
                                            long requestTime,
                                            CompletedCallback<IGroupChatMemberResponse> onCompleted,
                                            FailedCallback onFailed)
        {
            if (AddressBookUtils.isSupportChatFuncs == false)
                return;

            var session = TryGetFriendGraphSession();

            if (session == null)
            {
                onFailed?.Invoke(session, requestTime, CreateSessionErrorResponse());
                return;
            }

            session.RemoveGroupChatMember(chat, user, requestTime, onCompleted, onFailed);
        }

    }
}
