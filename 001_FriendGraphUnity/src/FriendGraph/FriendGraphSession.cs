#nullable enable
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using FriendGraph.Model;
using Newtonsoft.Json;

namespace FriendGraph
{
    /// <summary>
    /// Session bound to one account ID and token. Every public method follows one pattern: log the
    /// call, run the request inside StartAsyncTask together with requestTime and onFailed, then
    /// hand the result and the same requestTime to the completion callback. requestTime is never
    /// sent to the requester by these methods. It only comes back in the callbacks so callers can
    /// pair results with the requests that produced them.
    /// </summary>
    public class FriendGraphSession : FriendGraphSessionBase<FailedCallback, HttpRequestManager>
    {
        /// <summary>
        /// Internal, so only code in this assembly can create sessions. Both values go to the base
        /// class unchanged.
        /// </summary>
        internal FriendGraphSession(string accountID, string braribexToken) : base(accountID, braribexToken)
        {
        }

        /// <summary>
        /// Base-class failure hook. It forwards the error to the caller's failure callback along
        /// with this session and the request time. When no failure callback was given, nothing
        /// happens.
        /// </summary>
        protected override void OnAsyncTaskFail(long requestTime, ErrorResponse errorResponse, FailedCallback failDelegate)
        {
            failDelegate?.Invoke(this, requestTime, errorResponse);
        }

        /// <summary>
        /// create friend group API wrapper
        /// Parameter
        /// <see cref="CreateFriendGroup(string, string[], string, long, CompletedCallback{IFriendGroupInfo}, FailedCallback)">
        /// </see>
        /// </summary>
        public void CreateFriendGroup(string name, string[] memberIris, string service, long requestTime,
            CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(CreateFriendGroup));
            StartAsyncTask(async () =>
            {
                // Only the session and the request data go to the requester. The requestTime and
                // the callbacks stay in this class.
                IFriendGroupInfo response = await Requester.CreateFriendGroup(this, name, memberIris, service);
                // onCompleted runs before the completion log line. If the callback throws, the
                // task ends before that line is written. Every wrapper below keeps the same order.
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(CreateFriendGroup) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get friend group API wrapper
        /// Parameter
        /// <see cref="GetFriendGroup(string, string, long, CompletedCallback{IFriendGroupInfo}, FailedCallback)">
        /// </see>
        /// </summary>
        public void GetFriendGroup(string groupID, string service, long requestTime, CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetFriendGroup));
            StartAsyncTask(async () =>
            {
                IFriendGroupInfo response = await Requester.GetFriendGroup(this, groupID, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFriendGroup) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// get friend group list API wrapper
        /// Parameter
        /// <see cref="GetFriendGroupList(long, CompletedCallback{IDatas{IFriendGroup}}, FailedCallback)">
        /// </see>
        /// </summary>
        public void GetFriendGroupList(long requestTime, CompletedCallback<IDatas<IFriendGroup>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetFriendGroupList));
            StartAsyncTask(async () =>
            {
                IDatas<IFriendGroup> response = await Requester.GetFriendGroupList(this);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFriendGroupList) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// add friend group member API wrapper
        /// Parameter
        /// <see cref="AddFriendGroupMembers(string, string[], long, CompletedCallback{IGroupChatMemberResponse}, FailedCallback)">
        /// </see>
        /// </summary>
        public void AddFriendGroupMembers(string groupID, string[] memberIris, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(AddFriendGroupMembers));
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await Requester.AddFriendGroupMembers(this, groupID, memberIris);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(AddFriendGroupMembers) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// remove friend group member API wrapper
        /// Parameter
        /// <see cref="RemoveFriendGroupMembers(string, string[], long, CompletedCallback{IGroupChatMemberResponse}, FailedCallback)">
        /// </see>
        /// </summary>
        public void RemoveFriendGroupMembers(string groupID, string[] memberIris, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RemoveFriendGroupMembers));
            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await Requester.RemoveFriendGroupMembers(this, groupID, memberIris);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(RemoveFriendGroupMembers) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// rename friend group API wrapper
        /// Parameter
        /// <see cref="RenameFriendGroup(string, string, string, long, CompletedCallback{IFriendGroupInfo}, FailedCallback)">
        /// </see>
        /// </summary>
        public void RenameFriendGroup(string groupID, string name, string services, long requestTime, CompletedCallback<IFriendGroupInfo> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RenameFriendGroup));
            StartAsyncTask(async () =>
            {
                // The value named services is forwarded unchanged as the requester's last
                // argument.
                IFriendGroupInfo response = await Requester.RenameFriendGroup(this, groupID, name, services);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(RenameFriendGroup) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// remove friend group API wrapper
        /// Parameter
        /// <see cref="RemoveFriendGroup(string, long, CompletedCallback, FailedCallback)">
        /// </see>
        /// </summary>
        public void RemoveFriendGroup(string groupID, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RemoveFriendGroup));
            StartAsyncTask(async () =>
            {
                await Requester.RemoveFriendGroup(this, groupID);
                // The completion callback carries no payload. The caller learns only that the
                // awaited request finished without throwing. The same holds for every wrapper that
                // uses the plain CompletedCallback.
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(RemoveFriendGroup) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// search friend group with keyword
        /// Parameter
        /// <see cref="SearchFriendGroup(string, string, long, CompletedCallback{IDatas{IFriendGroup}}, FailedCallback)">
        /// </see>
        /// </summary>
        public void SearchFriendGroup(string keyword, string service, long requestTime, CompletedCallback<IDatas<IFriendGroup>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchFriendGroup));
            StartAsyncTask(async () =>
            {
                IDatas<IFriendGroup> response = await Requester.SearchFriendGroup(this, keyword, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchFriendGroup) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// Looks up group chats by a friend group ID. It logs under the same name as the IRI-based
        /// overload below, so log lines alone do not show which lookup ran.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(string friendGroupID, long requestTime, CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetGroupChatsListWithSameMembers));
            StartAsyncTask(async () =>
            {
                IDatas<IGroupChatInfo> response = await Requester.GetGroupChatsListWithSameMembers(this, friendGroupID);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetGroupChatsListWithSameMembers) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// Same lookup as above, but keyed by user IRIs instead of a friend group ID.
        /// </summary>
        public void GetGroupChatsListWithSameMembers(String[] userIris, long requestTime, CompletedCallback<IDatas<IGroupChatInfo>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetGroupChatsListWithSameMembers));
            StartAsyncTask(async () =>
            {
                IDatas<IGroupChatInfo> response = await Requester.GetGroupChatsListWithSameMembers(this, userIris);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetGroupChatsListWithSameMembers) + "::onCompleted");
            }, requestTime, onFailed);
        }

        // Favorite Friend

        /// <summary>
        /// add favorite friend API wrapper
        /// </summary>
        /// <param name="friendIri">the iri of friend who need to register as favorite</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void AddFavoriteFriend(string friendIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(AddFavoriteFriend));

            StartAsyncTask(async () =>
            {
                await Requester.AddFavoriteFriend(this, friendIri);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(AddFavoriteFriend) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void RemoveFavoriteFriend(string friendIri, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RemoveFavoriteFriend));

            StartAsyncTask(async () =>
            {
                await Requester.RemoveFavoriteFriend(this, friendIri);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(RemoveFavoriteFriend) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetFavoriteFriendsList(string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetFavoriteFriendsList));

            StartAsyncTask(async () =>
            {
                IDatas<IUserOnLineInfoStatus> response = await Requester.GetFavoriteFriendsList(this, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFavoriteFriendsList) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SearchFavoriteFriends(string keyword, string onlineStatus, string service, long requestTime, CompletedCallback<IDatas<IUserOnLineInfoStatus>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchFavoriteFriends));

            StartAsyncTask(async () =>
            {
                IDatas<IUserOnLineInfoStatus> response = await Requester.SearchFavoriteFriends(this, keyword, onlineStatus, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchFavoriteFriends) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetFriendNickName(string iri, string nickName, long requestTime, CompletedCallback<IUser> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetFriendNickName));

            StartAsyncTask(async () =>
            {
                IUser response = await Requester.SetFriendNickName(this, iri, nickName);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetFriendNickName) + "::onCompleted");
            }, requestTime, onFailed);
        }

        // UserSetting
        public void SetMessageNotification(bool messageNotification, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetMessageNotification));

            StartAsyncTask(async () =>
            {
                IUserStatus response = await Requester.SetMessageNotification(this, messageNotification);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetMessageNotification) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetListFriend(bool listFriend, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetListFriend));

            StartAsyncTask(async () =>
            {
                IUserStatus response = await Requester.SetListFriend(this, listFriend);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetListFriend) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get friends of this friend who is also my friend API wrapper
        /// </summary>
        /// <param name="friendIris">list of IRIs of friends</param>
        /// <param name="service">service name</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetFriendMutualFriends(IEnumerable<string> friendIris, string service, long requestTime,
            CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetFriendMutualFriends));
            StartAsyncTask(async () =>
            {
                IDatas<IUserFriendInfos> response = await Requester.GetFriendMutualFriends(this, friendIris, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFriendMutualFriends) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetFriendMutualFriendsAndRelatedFriends(int from, int size, IEnumerable<string> iris, string service, long requestTime,
            CompletedCallback<IDatas<IUserFriendInfos>> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetFriendMutualFriendsAndRelatedFriends));
            StartAsyncTask(async () =>
            {
                // Paging values and IRIs are forwarded in the same order as this method's
                // parameters.
                IDatas<IUserFriendInfos> response = await Requester.GetFriendMutualFriendsAndRelatedFriends(this, from, size, iris, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFriendMutualFriendsAndRelatedFriends) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// patch user name API wrapper
        /// </summary>
        /// <param name="newName">new user name</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void PatchUserName(string newName, long requestTime, CompletedCallback<IUserStatus> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(PatchUserName));
            StartAsyncTask(async () =>
            {
                IUserStatus response = await Requester.PatchUserName(this, newName);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(PatchUserName) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get friend list API wrapper
        /// </summary>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetFriendList(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(GetFriendList));
            StartAsyncTask(async () =>
            {
                // service is optional and comes after the callbacks. It is forwarded as given,
                // including null.
                IUsers response = await Requester.GetFriendList(this, from, size, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetFriendList) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get user profile API wrapper if friend or reqested as friend
        /// </summary>
        /// <param name="user">Friend or user sent Friend request</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetUserProfile(IUserRelationship user, long requestTime, CompletedCallback<IUserProfile> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(GetUserProfile));
            StartAsyncTask(async () =>
            {
                // The requester returns a UserProfile, which is handed to a callback typed on
                // IUserProfile.
                UserProfile response = await Requester.GetUserProfile(this, user, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetUserProfile) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        ///  remove friend API wrapper
        /// </summary>
        /// <param name="user">remove target</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void RemoveFriend(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RemoveFriend));

            StartAsyncTask(async () =>
            {
                await Requester.RemoveFriend(this, user);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(RemoveFriend) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// add friend request API wrapper
        /// </summary>
        /// <param name="user">friend request recieved User</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SendFriendRequest));

            StartAsyncTask(async () =>
            {
                await Requester.SendFndReq(this, user);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(SendFriendRequest) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// undo send friend request API wrapper
        /// </summary>
        /// <param name="user">friend request recieved User</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void UndoSendFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(UndoSendFriendRequest));
            StartAsyncTask(async () =>
            {
                await Requester.UndoSendFriendRequest(this, user);
                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(UndoSendFriendRequest) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get recieved friend requests(pending) API wrapper
        /// </summary>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetReceivedFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetReceivedFriendRequests));
            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.GetReceivedFriendRequests(this, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetReceivedFriendRequests) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get sended friend requests  API wrapper
        /// </summary>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetSendedFriendRequests(int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetSendedFriendRequests));
            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.GetSendedFriendRequests(this, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetSendedFriendRequests) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get friend requests wrapper for request time
        /// </summary>
        /// <param name="fromSend">page start offset from 0 of sended requests</param>
        /// <param name="sizeSend">number of sended requests for retrieval per page</param>
        /// <param name="fromReceive">page start offset from 0 of received requests</param>
        /// <param name="sizeReceive">number of received requests for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetFriendRequests(int fromSend, int sizeSend, int fromReceive, int sizeReceive, long requestTime, CompletedCallback<IFriendSendReceiveRequests> onCompleted, FailedCallback onFailed)
        {
            // Combines GetReceivedFriendRequests and GetSendedFriendRequests into one callback.
            // Both get the same requestTime, and each sub-call also writes its own start and
            // completion log lines.
            _logger.Log(_tag, nameof(GetFriendRequests));
            // Both flags become true on success and on failure, so the wait below ends once each
            // sub-request has reported back either way. They are captured locals shared by the
            // four callbacks and the polling lambda.
            bool isSended = false;
            bool isReceived = false;
            // Filled by the two success callbacks and handed to onCompleted only when neither half
            // failed.
            FriendSendReceiveRequests friendSendReceiveRequests = new FriendSendReceiveRequests();
            // Holds the error to report. If both sub-requests fail, the failure callback that runs
            // later overwrites the earlier one, so onFailed receives only one error.
            ErrorResponse? failedResponse = null;

            // Both sub-requests start here, before the wait task, so they run at the same time.
            // The received list is requested first, but either one may finish first.
            GetReceivedFriendRequests(fromReceive, sizeReceive, requestTime, (session, requestTime, response) =>
            {
                friendSendReceiveRequests.Receive = response;
                // The flag is set after Receive is assigned. This guarantees the field already
                // holds the response when the wait sees the half as done.
                isReceived = true;
            }, (session, requestTime, errorResponse) =>
            {
                // The failure path must also mark this half as done. Without it, the wait
                // condition below would stay false.
                failedResponse = errorResponse;
                isReceived = true;
            });

            GetSendedFriendRequests(fromSend, sizeSend, requestTime, (session, requestTime, response) =>
                {
                    friendSendReceiveRequests.Send = response;
                    isSended = true;
                },
                (session, requestTime, errorResponse) =>
                {
                    // Same rule as the received side: store the error, then mark the half as done
                    // so the wait can finish.
                    failedResponse = errorResponse;
                    isSended = true;
                });

            // wait until requests finish
            StartAsyncTask(async () =>
            {
                // UniTask.WaitUntil re-checks the condition on the player loop, so the result is
                // read only after both halves have called one of their callbacks.
                await UniTask.WaitUntil(() => isSended && isReceived);

                // Any single failure fails the whole call. A half that succeeded is dropped and
                // onCompleted is not invoked. For example, if the received list loads and the sent
                // list fails, the caller gets only the sent-side error through onFailed.
                if (failedResponse != null)
                {
                    onFailed?.Invoke(this, requestTime, failedResponse);
                    return;
                }

                // This point is reached only when both halves succeeded, so both Send and Receive
                // are set on the object passed on.
                _logger.Log(_tag, nameof(GetFriendRequests) + "::onCompleted");
                onCompleted?.Invoke(this, requestTime, friendSendReceiveRequests);
            }, requestTime, onFailed);
        }

        /// <summary>
        /// accept friend request API wrapper
        /// </summary>
        /// <param name="user">friend request recieved User</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void AcceptFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(AcceptFriendRequest));

            StartAsyncTask(async () =>
            {
                await Requester.AcceptFndReq(this, user);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(AcceptFriendRequest) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// reject friend request API wrapper
        /// </summary>
        /// <param name="user">friend request recieved User</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void RejectFriendRequest(IUserRelationship user, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RejectFriendRequest));

            StartAsyncTask(async () =>
            {
                await Requester.RejectFndReq(this, user);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(RejectFriendRequest) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get notes API of target(friend or chat) wrapper
        /// </summary>
        /// <param name="targetIri">IRI of target</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetNotesWithIri(string targetIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetNotesWithIri));

            StartAsyncTask(async () =>
            {
                INotes response = await Requester.GetNotesWithIri(this, targetIri, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetNotesWithIri) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get notes after targeted note API of target(friend or chat) wrapper
        /// </summary>
        /// <param name="targetIri">IRI of target</param>
        /// <param name="noteIri">IRI of note</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetNotesAfterNote(string targetIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetNotesAfterNote));

            StartAsyncTask(async () =>
            {
                INotes response = await Requester.GetNotesAfterNote(this, targetIri, noteIri, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetNotesAfterNote) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get notes before targeted note API of target(friend or chat) wrapper
        /// </summary>
        /// <param name="targetIri">IRI of target</param>
        /// <param name="noteIri">IRI of note</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetNotesBeforeNote(string targetIri, string noteIri, int from, int size, long requestTime, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetNotesBeforeNote));

            StartAsyncTask(async () =>
            {
                INotes response = await Requester.GetNotesBeforeNote(this, targetIri, noteIri, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetNotesBeforeNote) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get chats API wrapper
        /// </summary>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetChats(int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetChats));

            StartAsyncTask(async () =>
            {
                IChats response = await Requester.GetChats(this, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetChats) + "::onCompleted");
            }, requestTime, onFailed);
        }
        public void GetChat(string targetIri, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetChat));

            StartAsyncTask(async () =>
            {
                IChat response = await Requester.GetChat(this, targetIri);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// create group chat API wrapper.
        /// </summary>
        /// <param name="name">group chat name</param>
        /// <param name="summary">group chat summary</param>
        /// <param name="users">friends to invite</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void CreateGroupChat(string name, string summary, IUserRelationship[] users, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(CreateGroupChat));

            StartAsyncTask(async () =>
            {
                IChat response = await Requester.CreateGroupChat(this, name, summary, users);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(CreateGroupChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// create note API wrapper
        /// </summary>
        /// <param name="targetIri">target who receieved note</param>
        /// <param name="msg">message for note</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void CreateNote(string targetIri, string msg, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(CreateNote));

            StartAsyncTask(async () =>
            {
                await Requester.CreateNote(this, targetIri, msg);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(CreateNote) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// remove group chat member API wrapper
        /// </summary>
        /// <param name="chat">target chat infomation</param>
        /// <param name="user">user to be removed</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void RemoveGroupChatMember(IChat chat, IUserRelationship user, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(RemoveGroupChatMember));

            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await Requester.RemoveGroupChatMember(this, chat, user);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(RemoveGroupChatMember) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// create group chat member to invite API wrapper
        /// </summary>
        /// <param name="chat">target chat infomation</param>
        /// <param name="users">users to invite</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void CreateGroupChatMember(IChat chat, IUserRelationship[] users, long requestTime, CompletedCallback<IGroupChatMemberResponse> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(CreateGroupChatMember));

            StartAsyncTask(async () =>
            {
                IGroupChatMemberResponse response = await Requester.CreateGroupChatMember(this, chat, users);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(CreateGroupChatMember) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// patch chat name, summary API wrapper
        /// </summary>
        /// <param name="name">group chat name</param>
        /// <param name="summary">group chat summary</param>
        /// <param name="chat">group chat infomation</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void PatchChat(string name, string summary, IChat chat, long requestTime, CompletedCallback<IChat> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(PatchChat));

            StartAsyncTask(async () =>
            {
                // Argument order differs from this method: the requester takes chat first, then
                // name and summary.
                IChat response = await Requester.PatchChat(this, chat, name, summary);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(PatchChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get group chat member API wrapper
        /// </summary>
        /// <param name="chat">chat info</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetGroupChatMembers(IChat chat, int from, int size,
            long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetGroupChatMembers));

            StartAsyncTask(async () =>
            {
                // The requester takes from and size before chat, which is a different order from
                // this method's own parameters.
                IUsers response = await Requester.GetGroupChatMembers(this, from, size, chat);
                await UniTask.Yield(); // 다음 프레임으로 넘겨서, involveUser 전일때 갔다오는 타이밍 맞추기
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetGroupChatMembers) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// leave group chat API wrapper
        /// </summary>
        /// <param name="chat">The chat to leave</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void LeaveGroupChat(IChat chat, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(LeaveGroupChat));

            StartAsyncTask(async () =>
            {
                await Requester.LeaveGroupChat(this, chat);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(LeaveGroupChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// read notes API of target wrapper
        /// </summary>
        /// <param name="targetIri">IRI of target</param>
        /// <param name="note">note to mark as read</param>
        public void ReadNotes(string targetIri, INote note, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(ReadNotes));

            StartAsyncTask(async () =>
            {
                await Requester.ReadNotes(this, targetIri, note);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(ReadNotes) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search group chats by name wrapper
        /// </summary>
        /// <param name="keyword">search keyword for group chat name</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchGroupChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchGroupChatsName));

            StartAsyncTask(async () =>
            {
                IChats response = await Requester.SearchGroupChatsName(this, keyword, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchGroupChatsName) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search private chats by friend name wrapper
        /// </summary>
        /// <param name="keyword">search keyword for group chat name</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchPrivateChatsName(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchPrivateChatsName));

            StartAsyncTask(async () =>
            {
                IChats response = await Requester.SearchPrivateChatsName(this, keyword, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchPrivateChatsName) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search notes with note content
        /// </summary>
        /// <param name="keyword">search keyword for notes</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchNotesContent(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchNotesContent));

            StartAsyncTask(async () =>
            {
                IChats response = await Requester.SearchNotesContent(this, keyword, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchNotesContent) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search friends by id API wrapper
        /// </summary>
        /// <param name="keyword">search keyword for user id</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchFriendsByID(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(SearchFriendsByID));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchFriendsByID(this, keyword, from, size, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchFriendsByID) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search friends by id and name API wrapper
        /// </summary>
        /// <param name="keyword">search keyword for user id and name</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchFriends(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(SearchFriends));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchFriends(this, keyword, from, size, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchFriends) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search friends by name API wrapper
        /// </summary>
        /// <param name="keyword">search keyword for user name</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchUnfriends(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(SearchUnfriends));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchUnfriends(this, keyword, from, size, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchUnfriends) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search users API wrapper
        /// </summary>
        /// <param name="keyword">search keyword for user id and name</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchUsers(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(SearchUsers));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchUsers(this, keyword, from, size, service);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchUsers) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search received friend request API wrapper
        /// </summary>
        /// <param name="keyword">search keyword</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchReceivedFriendRequests(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchReceivedFriendRequests));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchReceivedFriendRequests(this, keyword, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchReceivedFriendRequests) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// search sended friend request API wrapper
        /// </summary>
        /// <param name="keyword">search keyword</param>
        /// <param name="from">page start offset from 0</param>
        /// <param name="size">number of records for retrieval per page</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void SearchSendedFriendRequests(string keyword, int from, int size, long requestTime, CompletedCallback<IUsers> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchSendedFriendRequests));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchSendedFriendRequests(this, keyword, from, size);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchSendedFriendRequests) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// get current user API wrapper
        /// </summary>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetCurrentUser(long requestTime,
            CompletedCallback<IUserRelationship> onCompleted, FailedCallback onFailed, string service = null)
        {
            _logger.Log(_tag, nameof(GetCurrentUser));

            StartAsyncTask(async () =>
            {
                string __account_id = AccountID;
                // The requester returns a UserRelationship, which is handed to a callback typed on
                // IUserRelationship.
                UserRelationship response = await Requester.GetUser(this, service);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetCurrentUser) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetIsusedCommunityService(long requestTime,
            CompletedCallback<ICommunityServiceUsed> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetIsusedCommunityService));
            StartAsyncTask(async () =>
            {
                string __account_id = AccountID;
                ICommunityServiceUsed response = await Requester.GetIsusedCommunityService(this);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetIsusedCommunityService) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetIsusedCommunityService(bool _isUsed, long requestTime,
            CompletedCallback<ICommunityServiceUsed> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetIsusedCommunityService));
            StartAsyncTask(async () =>
            {
                string __account_id = AccountID;
                ICommunityServiceUsed response = await Requester.SetIsusedCommunityService(this, _isUsed);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetIsusedCommunityService) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void UpdateUserSearchable(bool searchable, long requestTime, CompletedCallback<IUserSearchable> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(UpdateUserSearchable));
            StartAsyncTask(async () =>
            {
                IUserSearchable response = await Requester.UpdateUserSearchable(this, searchable);
                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(UpdateUserSearchable) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// delete user($BRARIBEX_TOKEN bound user) API wrapper
        /// </summary>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void DeleteUser(long requestTime, CompletedCallback<bool> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(DeleteUser));

            StartAsyncTask(async () =>
            {
                // The bool from the requester is passed on as is. A false result still goes to
                // onCompleted, not to onFailed; only a thrown failure reaches onFailed.
                bool response = await Requester.DeleteUser(this);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(DeleteUser) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetUsersInfoList(IUser[] users, string _service, long requestTime, CompletedCallback<UserOnLineInfoList> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetUsersInfoList));

            // IRIs are extracted on the calling thread before the task starts. A null users array
            // throws here, outside StartAsyncTask, so onFailed is not reached for it.
            var iris = users.Select(ele => ele.Iri).ToArray();

            StartAsyncTask(async () =>
            {
                // iris was built before the task started, so later changes to the users array do
                // not affect this request.
                UserOnLineInfoList response = await Requester.GetUsersInfoList(this, iris, _service);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetUsersInfoList) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// GetUserRelationship API warpper for reuse. If there is a target user, return <see cref="IUserRelationship"/>.
        /// Else, invoke onFailed.
        /// </summary>
        /// <param name="targetUserIri">target user for get <see cref="IUserRelationship"/></param>
        /// <param name="_service">Service field</param>
        ///  <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        public void GetUserRelationship(string targetUserIri, long requestTime, CompletedCallback<IUserRelationship> onCompleted, FailedCallback onFailed, string _service = null)
        {
            _logger.Log(_tag, nameof(GetUserRelationship));

            // The single target IRI is wrapped in a one-element array because GetUsersInfoList
            // takes a list of IRIs.
            string[] iris = new string[] { targetUserIri };

            StartAsyncTask(async () =>
            {
                // Two requests run in order. The first gets online info for the single IRI, and
                // its Data is the input of the second, which gets relationships. If the first
                // throws, the second never starts.
                UserOnLineInfoList usersInfo = await Requester.GetUsersInfoList(this, iris, _service);
                var usersRelationship = await Requester.GetUsersRelationships(this, usersInfo.Data, _service);
                // Exactly one relationship is required. A result of zero or of more than one ends
                // in onFailed, not onCompleted.
                if (usersRelationship.Count() == 1)
                {
                    onCompleted?.Invoke(this, requestTime, usersRelationship.First());
                    _logger.Log(_tag, nameof(GetUserRelationship) + "::onCompleted");
                }
                else
                {
                    // This error is built here, not received from the server. errorType marks it
                    // as SDK_ERROR, and Code carries the string form of
                    // SDKErrorCodes.InternalError.
                    ErrorResponse errorResponse = new ErrorResponse();
                    errorResponse.errorType = ErrorResponse.ErrorType.SDK_ERROR;
                    errorResponse.Code = SDKErrorCodes.InternalError.ToString();

                    // onFailed is called directly here, not through OnAsyncTaskFail, and the task
                    // then returns normally instead of throwing.
                    onFailed?.Invoke(this, requestTime, errorResponse);
                    // Only the requestTime is logged for this case; the error contents are not.
                    _logger.Log(_tag, $"{nameof(GetUserRelationship)}: ErrorResponseException: " +
                    $"requestTime: {requestTime}");
                }

            }, requestTime, onFailed);
        }

        /// <summary>
        /// heartBeat API warpper.
        /// </summary>
        /// <param name="_service">Service field</param>
        /// <param name="requestTime">Request time like UTC milltime</param>
        /// <param name="completed">Callback for API call</param>
        /// <param name="onFailed">Fail function for API call</param>
        public void SendHeartBeat(string _service, long requestTime, CompletedCallback<IUserHeartBeatStatus> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SendHeartBeat));

            StartAsyncTask(async () =>
            {
                // The heartbeat status is passed to the completion callback unchanged. A failure
                // goes through onFailed like every other wrapper.
                IUserHeartBeatStatus response = await Requester.SendHeartBeat(this, _service);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SendHeartBeat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        /// <summary>
        /// The users array is passed straight to the requester. Unlike GetUsersInfoList, no IRIs
        /// are extracted here first.
        /// </summary>
        public void GetUsersOnlineLocationsAndStatuses(IUser[] users, string _service, long requestTime, CompletedCallback<OnlineLocationsAndStatuses> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetUsersOnlineLocationsAndStatuses));

            StartAsyncTask(async () =>
            {
                var response = await Requester.GetUsersOnlineLocationsAndStatuses(this, users, _service);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetUsersOnlineLocationsAndStatuses) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetUserOnlineLocationAndStatus(string _onlineLocation, string _onlineStatus, string _onlineLocationUrl, string _service, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetUserOnlineLocationAndStatus));

            StartAsyncTask(async () =>
            {
                // All four values are forwarded as given. Completion carries no payload, only the
                // requestTime.
                await Requester.SetUserOnlineLocationAndStatus(this, _onlineLocation, _onlineStatus, _onlineLocationUrl, _service);

                completed?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(SetUserOnlineLocationAndStatus) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetUserShowLocationSetting(bool showOnlineLocation, long requestTime, CompletedCallback<ShowOnlineLocationResp> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetUserShowLocationSetting));

            StartAsyncTask(async () =>
            {
                // The settings response is passed to the callback as returned. The boolean sent is
                // not echoed separately.
                var response = await Requester.SetUserShowLocationSetting(this, showOnlineLocation);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetUserShowLocationSetting) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetUserShowStatusSetting(bool showOnlineStatus, long requestTime, CompletedCallback<ShowOnlineStatusResp> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetUserShowStatusSetting));

            StartAsyncTask(async () =>
            {
                var response = await Requester.SetUserShowStatusSetting(this, showOnlineStatus);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetUserShowStatusSetting) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void HideChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(HideChat));

            StartAsyncTask(async () =>
            {
                await Requester.HideChat(this, chatIri);

                completed?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(HideChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void MuteChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(MuteChat));

            StartAsyncTask(async () =>
            {
                await Requester.MuteChat(this, chatIri);

                completed?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(MuteChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void UnmuteChat(string chatIri, long requestTime, CompletedCallback completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(UnmuteChat));

            StartAsyncTask(async () =>
            {
                await Requester.UnmuteChat(this, chatIri);

                completed?.Invoke(this, requestTime);
                _logger.Log(_tag, nameof(UnmuteChat) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetMutedChats(int from, int size, long requestTime, CompletedCallback<IChats> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetMutedChats));

            StartAsyncTask(async () =>
            {
                // Paging values are forwarded unchanged. The muted chats come back as a single
                // IChats value.
                IChats response = await Requester.GetMutedChats(this, from, size);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetMutedChats) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SearchUsersSameLocation(string keyword, int from, int size, string service, long requestTime, CompletedCallback<IUsers> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchUsersSameLocation));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchUsersSameLocation(this, keyword, from, size, service);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchUsersSameLocation) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SearchUsersOnline(string keyword, int from, int size, string service, long requestTime, CompletedCallback<IUsers> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchUsersOnline));

            StartAsyncTask(async () =>
            {
                IUsers response = await Requester.SearchUsersOnline(this, keyword, from, size, service);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchUsersOnline) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void SearchMixChats(string keyword, int from, int size, long requestTime, CompletedCallback<IChats> completed, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SearchMixChats));

            StartAsyncTask(async () =>
            {
                IChats response = await Requester.SearchMixChats(this, keyword, from, size);

                completed?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SearchMixChats) + "::onCompleted");
            }, requestTime, onFailed);
        }
        /// <summary>
        /// upload image to the server and return the file key.
        /// </summary>
        /// <param name="fileData">byte data of the image</param>
        /// <param name="requestTime">request time, UTC milliseconds from 1970</param>
        /// <param name="onCompleted">callback function for API call</param>
        /// <param name="onFailed">callback function for API call failure</param>
        /// <param name="onProgress">callback function for progress</param>
        public void UploadImage(string fileKey, byte[] fileData, long requestTime, CompletedCallback<string> onCompleted, FailedCallback onFailed, ProgressCallback onProgress)
        {
            _logger.Log(_tag, nameof(UploadImage));

            StartAsyncTask(async () =>
            {
                // Progress values from the requester are forwarded together with this session and
                // the original requestTime. A null onProgress simply drops them.
                await Requester.UploadImage(this, fileKey, fileData, (float progress) =>
                {
                    onProgress?.Invoke(this, requestTime, progress);
                });

                // The completion value is the fileKey the caller passed in, not a value read from
                // the upload result. Callers reuse that same key to refer to the uploaded image.
                onCompleted?.Invoke(this, requestTime, fileKey);
                _logger.Log(_tag, nameof(UploadImage) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void CreateFileNote(string targetIri, FileNodeData[] files, long requestTime, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // Logs under the text "CreateMediaNote" rather than the method name, so log searches
            // for this call must use that text.
            _logger.Log(_tag, "CreateMediaNote");

            StartAsyncTask(async () =>
            {
                await Requester.CreateFileNote(this, targetIri, files);

                onCompleted?.Invoke(this, requestTime);
                _logger.Log(_tag, "CreateMediaNote::onCompleted");
            }, requestTime, onFailed);
        }

        public void SetUploadSetting(bool uploadAccept, long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(SetUploadSetting));

            StartAsyncTask(async () =>
            {
                // The setting returned by the requester is what reaches the callback, not the
                // uploadAccept value passed in.
                var response = await Requester.SetUploadSetting(this, uploadAccept);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(SetUploadSetting) + "::onCompleted");
            }, requestTime, onFailed);
        }

        public void GetUploadSetting(long requestTime, CompletedCallback<IUserUploadSetting> onCompleted, FailedCallback onFailed)
        {
            _logger.Log(_tag, nameof(GetUploadSetting));

            StartAsyncTask(async () =>
            {
                var response = await Requester.GetUploadSetting(this);

                onCompleted?.Invoke(this, requestTime, response);
                _logger.Log(_tag, nameof(GetUploadSetting) + "::onCompleted");
            }, requestTime, onFailed);
        }
    } // class FriendGraphSession
} // namespace FriendGraph
