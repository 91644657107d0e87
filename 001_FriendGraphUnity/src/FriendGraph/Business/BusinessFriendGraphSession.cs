/*
 * Wraps the community-business HTTP endpoints in one session object, giving callers a
 * callback-based API instead of awaitable calls. Every public method logs its name, then hands
 * StartAsyncTask an async body together with the caller's requestTime and onFailed delegate. The
 * body builds a URL from Requester.HostNameCommunityBusiness plus a fixed path, awaits one GET,
 * POST, PATCH or DELETE call on Requester, and then invokes onCompleted with this session, the
 * same requestTime and any parsed model. Failures go through the OnAsyncTaskFail override to the
 * FailedCallback. The methods share no mutable state of their own beyond the inherited Requester,
 * _logger and _tag.
 */
namespace FriendGraph.Business
{
    using Cysharp.Threading.Tasks;
    using FriendGraph.Model;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    /// <summary>
    /// Fixes the base session's failure-callback type to FailedCallback and its request manager to
    /// BusinessHttpRequestsManagerImp. Because of this, Requester in every method below is that
    /// business manager, and OnAsyncTaskFail receives a FailedCallback.
    /// </summary>
    public class BusinessFriendGraphSession : FriendGraphSessionBase<FailedCallback, BusinessHttpRequestsManagerImp>
    {
        /// <summary>
        /// The constructor is internal, so only code in the same assembly can create a session. It
        /// passes the account ID and token straight to the base constructor and adds no setup of
        /// its own.
        /// </summary>
        internal BusinessFriendGraphSession(string accountID, string braribexToken) : base(accountID, braribexToken)
        {
        }

        /// <summary>
        /// Overrides the base class's failure hook. It forwards this session, the caller's
        /// requestTime and the ErrorResponse to the delegate. A null delegate is allowed and means
        /// the failure is dropped without notice.
        /// </summary>
        protected override void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse, FailedCallback failDelegate)
        {
            if (failDelegate != null)
            {
                failDelegate.Invoke(this, requestTime, errorResponse);
            }
        }

        /// <summary>
        /// Reads the current user's status with a GET on the user path; PatchUser writes to the
        /// same path with PATCH. The public signature exposes the result as IBusinessUserStatus,
        /// while the request is typed with the concrete UserStatus model.
        /// </summary>
        public void GetUser(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUser");
            // Each method follows the same three steps: the lambda holds the request, requestTime
            // is echoed back to the callbacks, and onFailed is the delegate the failure path later
            // receives.
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/user";
                var _result = await Requester.GetJsonRequest<UserStatus>(this, url, new UserStatus());
                // onCompleted runs only after the await returns. If the request throws, neither
                // this callback nor the following log line is reached, and the caller hears back
                // only through onFailed.
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetUser::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends name, email, summary and title together in one PATCH body. Any argument left null
        /// is still included as a member of the body object, and the reply is parsed into a fresh
        /// UserStatus.
        /// </summary>
        public void PatchUser(string newName, string email, string summary, string title, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchUser");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/user";
                // The members of the anonymous object set the body's field names, so renaming a
                // member such as name changes what the server receives.
                var _result = await Requester.PatchJsonRequestWithResponse(this, url, new { name = newName, summary = summary, title = title, email = email }, new UserStatus());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "PatchUser::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages through an organisation's members using from as the offset and size as the page
        /// length. For example, from=40 and size=20 asks for the third page of twenty. The paging
        /// values and service go in a POST body, not in a query string.
        /// </summary>
        public void GetOrgMembers(string orgId, int from, int size, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetOrgMembers");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/org/members/get";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { orgId = orgId, from = from, size = size, service = service }, new Users());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetOrgMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Reads the "isused" flag with a GET; SetIsusedCommunityService writes it with a POST to
        /// the same path. Both report the result as IBusinessUserStatus.
        /// </summary>
        public void GetIsusedCommunityService(long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetIsusedCommunityService");
            StartAsyncTask(async () => {

                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/isused";
                var response = await Requester.GetJsonRequest<UserStatus>(this, url, new UserStatus());
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, "GetIsusedCommunityService::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The only boolean sent is isused, wrapped in a one-member body object.
        /// </summary>
        public void SetIsusedCommunityService(bool isused, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetIsusedCommunityService");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/isused";
                var userStatus = new UserStatus();
                // The awaited return value is discarded here. onCompleted is given the UserStatus
                // instance created just above, which is the object that was passed into the
                // request call.
                await Requester.PostJsonRequestWithResponse(this, url, new
                {
                    isused = isused
                }, userStatus);

                onCompleted?.Invoke(this, requestTime, userStatus);
                _logger.Log(_tag, "SetIsusedCommunityService::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// The IRIs are projected and copied into an array before the task starts. A null users
        /// array therefore throws at the call site rather than reaching onFailed, and later edits
        /// to the caller's array do not change the request.
        /// </summary>
        public void GetUsersInfoList(IUser[] users, string service, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUsersInfoList");
            var iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/users/get";
                // The body pairs the service name with the array of IRIs under iriList. An empty
                // users array sends an empty list.
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { service = service, iriList = iris }, new Users());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetUsersInfoList::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Toggles message notifications with a POST carrying a single boolean. The updated status
        /// comes back as a UserStatus.
        /// </summary>
        public void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IBusinessUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetMessageNotification");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/setting/message/notification";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { messageNotification = messageNotification }, new UserStatus());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "SetMessageNotification::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Lists chats a page at a time. Unlike the POST-based listings, from and size are sent as
        /// query parameters on a GET.
        /// </summary>
        public void GetChats(int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {

            _logger.Log(_tag, "GetChats");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chats";
                // The ints are turned into strings for the query dictionary. For example, from=0
                // and size=30 become the entries "from"→"0" and "size"→"30".
                var _result = await Requester.GetJsonRequest(this, url, new Chats(), new Dictionary<string, string>
                {
                    { "from", from.ToString() },
                    { "size", size.ToString() }
                });
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Fetches a page of notes in the chat with targetActorIri, paged by from and size inside a
        /// POST body.
        /// </summary>
        public void GetNotesWithIri(string targetActorIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {

            _logger.Log(_tag, "GetNotesWithIri");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/notes/get";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { targetActorIri = targetActorIri, from = from, size = size }, new Notes());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetNotesWithIri::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Like GetNotesWithIri, but anchored on targetNoteIri: the path selects notes after that
        /// note. from and size still page within that result.
        /// </summary>
        public void GetNotesAfterNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {

            _logger.Log(_tag, "GetNotesAfterNote");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/notes/get/afterTargetNoteIri";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { targetActorIri = targetActorIri, targetNoteIri = targetNoteIri, from = from, size = size }, new Notes());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetNotesAfterNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The mirror of GetNotesAfterNote, with the path selecting notes before targetNoteIri
        /// instead. The body fields are identical.
        /// </summary>
        public void GetNotesBeforeNote(string targetActorIri, string targetNoteIri, int from, int size, long requestTime, CompletedCallback<IBusinessNotes> onCompleted, FailedCallback onFailed)
        {

            _logger.Log(_tag, "GetNotesBeforeNote");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/notes/get/beforeTargetNoteIri";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { targetActorIri = targetActorIri, targetNoteIri = targetNoteIri, from = from, size = size }, new Notes());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetNotesBeforeNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Mutes the chat with targetActorIri. It uses PostJsonRequest, which returns no model
        /// here, so the completion callback gets only the session and requestTime.
        /// </summary>
        public void MuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "MuteChat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/mute";
                // The same chat/mute path also answers GetMutedChats with a GET. The HTTP verb is
                // what separates muting from listing.
                await Requester.PostJsonRequest(this, url, new { targetActorIri = targetActorIri });
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "MuteChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Undoes MuteChat through a separate unmute path, with the same one-field body.
        /// </summary>
        public void UnmuteChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "UnmuteChat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/unmute";
                await Requester.PostJsonRequest(this, url, new { targetActorIri = targetActorIri });
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "UnmuteChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Issues a DELETE that carries a JSON body naming the chat partner. The body names no
        /// single note, only targetActorIri, and the log tag used here is "DeleteNotes".
        /// </summary>
        public void DeleteNote(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "DeleteNotes");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/notes";
                await Requester.DeleteJsonRequest(this, url, new { targetActorIri = targetActorIri});
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "DeleteNotes::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Leaves the group identified by chat.TargetIri.
        /// </summary>
        public void LeaveGroupChat(IBusinessChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "LeaveGroupChat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group/members/leave";
                // chat is dereferenced inside the task body, whereas the users arrays elsewhere
                // are read before StartAsyncTask. Its IRI is therefore read when this body runs.
                await Requester.PostJsonRequest(this, url, new { targetGroupIri = chat.TargetIri});
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "LeaveGroupChat::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Creates a group chat from a name, summary, organisation ID, the session flag and the
        /// IRIs of the initial members. The created chat is returned as a Chat model.
        /// </summary>
        public void CreateGroupChat(string name, string summary, IUser[] users, string orgId, bool session, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateGroupChat");
            // The IRI array is built eagerly, exactly as in GetUsersInfoList, so a null users
            // argument fails before any request starts.
            var iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group";
                var data = await Requester.PostJsonRequestWithResponse(this
                    , url, 
                    new { name = name,
                        summary = summary,
                        orgId = orgId, 
                        session = session,
                        iriList = iris
                    },
                    new Chat());
                onCompleted?.Invoke(this, requestTime, data);
                _logger.Log(_tag, "CreateGroupChat::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Edits a group's name and summary with a PATCH on the same chat/group path that
        /// CreateGroupChat POSTs to. The group is identified by chat.TargetIri in the body.
        /// </summary>
        public void PatchChat(string name, string summary,  IBusinessChat chat, long requestTime, CompletedCallback<IBusinessChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "PatchChat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group";
                var data = await Requester.PatchJsonRequestWithResponse(this
                    , url,
                    new
                    {
                        name = name,
                        summary = summary,
                        targetGroupIri = chat.TargetIri
                    },
                    new Chat());
                onCompleted?.Invoke(this, requestTime, data);
                _logger.Log(_tag, "PatchChat::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Adds users to a group with a POST to chat/group/members. RemoveFriendGroupMembers sends
        /// the same body shape to that path with DELETE.
        /// </summary>
        public void AddGroupChatMembers(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "AddGroupChatMembers");
            var iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group/members";
                var data = await Requester.PostJsonRequestWithResponse(this
                    , url, 
                    new { targetGroupIri = targetGroupIri,
                        iriList = iris
                    },
                    new GroupChatMemberResponse());
                onCompleted?.Invoke(this, requestTime, data);
                _logger.Log(_tag, "AddGroupChatMembers::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Removes the given users from the group. The DELETE carries a body, and the server's
        /// reply is parsed into a GroupChatMemberResponse.
        /// </summary>
        public void RemoveFriendGroupMembers(string targetGroupIri, IUser[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "RemoveFriendGroupMembers");
            var iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group/members";
                var _result = await Requester.DeleteJsonRequestWithResponse(this, url, new
                {
                    targetGroupIri = targetGroupIri,
                    iriList = iris
                }, new GroupChatMemberResponse());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "RemoveFriendGroupMembers::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Marks notes as read up to the given note, sending both the chat partner's IRI and
        /// note.Iri. The log tag used is "ReadNotes".
        /// </summary>
        public void ReadNote(string targetActorIri, IBusinessNote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "ReadNotes");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/notes/read";
                await Requester.PostJsonRequest(this, url, new { targetActorIri = targetActorIri, targetNoteIri = note.Iri});
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "ReadNotes::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Posts a new note with the given content to the chat with targetActorIri. Nothing is
        /// parsed from the reply, so the caller receives no created note.
        /// </summary>
        public void CreateNote(string targetActorIri, string content, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "CreateNote");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/note";
                await Requester.PostJsonRequest(this, url, new { content = content, targetActorIri = targetActorIri });
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "CreateNote::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Sends one heartbeat for service. The reply is parsed into UserOnLineInfoStatus and
        /// handed back as IUserHeartBeatStatus.
        /// </summary>
        public void SendHeartBeat(string service, long requestTime, CompletedCallback<IUserHeartBeatStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SendHeartBeat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/status/heartbeat";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { service = service }, new UserOnLineInfoStatus());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "SendHeartBeat::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Looks up online status for several users in a single POST. The reply is read into a
        /// DataContainer, which pairs the concrete UserOnLineInfoStatus with the interface the
        /// caller receives.
        /// </summary>
        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetUsersOnlineLocationsAndStatuses");
            var iris = users.Select(ele => ele.Iri).ToArray();
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/status/list";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new { service = service, iriList = iris }, new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetUsersOnlineLocationsAndStatuses::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Publishes the current user's location, location URL, status and service in one POST.
        /// Nothing is parsed from the reply.
        /// </summary>
        public void SetUserOnlineLocationAndStatus(string onlineLocation, string onlineStatus, string onlineLocationUrl, string service, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SetUserOnlineLocationAndStatus");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/status";
                await Requester.PostJsonRequest(this, url, new { onlineLocation = onlineLocation, onlineLocationUrl = onlineLocationUrl, onlineStatus = onlineStatus, service = service });
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "SetUserOnlineLocationAndStatus::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Pages through the members of chat's group with from and size. Here the paging goes in
        /// the POST body, unlike GetChats, which uses query strings.
        /// </summary>
        public void GetGroupChatMembers(IBusinessChat chat, int from, int size, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetGroupChatMembers");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/group/members/get";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new 
                {
                    from = from,
                    size = size,
                    targetGroupIri = chat.TargetIri
                },
                    new Users());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetGroupChatMembers::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetMutedChats(int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "GetMutedChats");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/mute";
                // Builds the same from/size query as GetChats, but with the chained QueryStrings
                // builder instead of a dictionary.
                var _result = await Requester.GetJsonRequest(this, url, new Chats(), new QueryStrings()
                    .SetFrom(from)
                    .SetSize(size));
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "GetMutedChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Hides the chat with targetActorIri through a one-field POST. The completion log line
        /// carries a different tag from the method name.
        /// </summary>
        public void HideChat(string targetActorIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "HideChat");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/chat/hide";
                await Requester.PostJsonRequest(this, url, new { targetActorIri  = targetActorIri });
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "GetMuteHideChatdChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Searches users on the v2 search path. service is an optional trailing parameter whose
        /// default null is still sent as a body member. targetUserIriList is sent under the field
        /// name users.
        /// </summary>
        public void SearchUsers(string keyword, int from, int size, string orgId, string[] targetUserIriList, long requestTime, CompletedCallback<IBusinessUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, "SearchUsers");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v2/search/users";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new {
                    from = from,
                    keyword = keyword,
                    size = size,
                    service = service,
                    orgId = orgId,
                    users = targetUserIriList
                }, new Users());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "SearchUsers::onCompleted");
            }, requestTime, onFailed);
        }


        /// <summary>
        /// Keyword search over group chats on the v2 path, paged by from and size. Results are
        /// parsed into Chats.
        /// </summary>
        public void SearchGroupChats(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchGroupChats");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v2/search/group-chats";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new
                {
                    from = from,
                    keyword = keyword,
                    size = size,
                }, new Chats());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "SearchGroupChats::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// Keyword search over notes on the v1 path. Its results are parsed into the same Chats
        /// model and passed to an IBusinessChats callback.
        /// </summary>
        public void SearchNotes(string keyword, int from, int size, long requestTime, CompletedCallback<IBusinessChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, "SearchNotes");
            StartAsyncTask(async () => {
                var url = Requester.HostNameCommunityBusiness + "/api/community-business/v1/search/notes";
                var _result = await Requester.PostJsonRequestWithResponse(this, url, new
                {
                    from = from,
                    keyword = keyword,
                    size = size,
                }, new Chats());
                onCompleted?.Invoke(this, requestTime, _result);
                _logger.Log(_tag, "SearchNotes::onCompleted");
            }, requestTime, onFailed);
        }
    }
}
