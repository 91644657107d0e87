/*
 * Wraps the community-service REST API in async UniTask calls for users, friends, chats, notes,
 * settings and friend groups. Each public method builds an endpoint under HostNameCommunity and
 * packs its arguments into a request object. It sends that through the base class's GET, POST,
 * PATCH or DELETE helpers and reads the JSON reply into a model, mostly with Unity's
 * JsonUtility.FromJsonOverwrite. Many read methods then enrich the users they return:
 * GetUsersRelationships clones each user and fills in missing friendship status, head icons and,
 * when a service is given, online location and status, each through further requests. Chat results
 * get the same enrichment per member, either by replacing the member list or by editing the
 * members in place. UploadImage takes two steps: a POST returns a target URL, then the raw bytes
 * are PUT to that URL while progress is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using FriendGraph.Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph
{
    // The class is to manage the interactions of HTTP requests. (include REST APIs)
    /// <summary>
    /// IMPORTANT NOTE: The system call to Operating System (EX: Windows, Android) may fail, will throw the @see ErrorResponseException.
    /// </summary>
    public partial class HttpRequestManager : AbstractHttpRequestManager
    {
        /// <summary>
        /// Supplies the auth header for session-based requests. The token is read from the session
        /// certification and passed to Utility.CheckBRARIBEXToken first. It is then sent unchanged
        /// as the "AuthKey" header, so the header is set only after that check returns.
        /// </summary>
        protected override void ConfigRequestAuthHeader(IUserCertification sessionCertification, UnityWebRequest req)
        {
            string unityToken = sessionCertification.BRARIBEXToken;
            Utility.CheckBRARIBEXToken(unityToken);

            req.SetRequestHeader("AuthKey", unityToken);
        }

        /// <summary>
        /// to update user's name
        /// </summary>
        /// <param name="session"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public async UniTask<IUserStatus> PatchUserName(FriendGraphSession session, string newName)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/user";
            // The body is written with Newtonsoft.Json, but the reply below is read with
            // JsonUtility. JsonUtility fills only the fields that UserStatus exposes to Unity
            // serialization, and any field missing from the reply keeps its default.
            string patch = JsonConvert.SerializeObject(new PatchUpdateNameReq<string>(newName), Formatting.Indented);
            // With response: true the helper returns the reply body as a string. It is parsed into
            // a new UserStatus, so no earlier object state can leak into the result.
            string resString = await PatchJsonRequest(session, api, patch, response: true);
            UserStatus userRes = new UserStatus();
            JsonUtility.FromJsonOverwrite(resString, userRes);
            return userRes;
        }

        /// <summary>
        /// to update user's nickName of a friend
        /// </summary>
        /// <param name="session"></param>
        /// <param name="iri"></param>
        /// <param name="nickName"></param>
        /// <returns></returns>
        public async UniTask<IUser> SetFriendNickName(FriendGraphSession session, string iri, string nickName)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/friend/nickname";
            // The constructor takes the new nickname first and the friend's Iri second, which is
            // the reverse of this method's parameter order.
            PatchUpdateNickNameReq<string, string> req = new PatchUpdateNickNameReq<string, string>(nickName, iri);
            // The typed helper fills the supplied UserInfo instance from the reply and returns it.
            // The caller receives that concrete UserInfo through the IUser interface.
            return await PostJsonRequestWithResponse<UserInfo>(session, api, req, new UserInfo());
        }

        /// <summary>
        /// to click message and mail notification button
        /// </summary>
        /// <param name="session"></param>
        /// <param name="messageNotification"></param>
        /// <returns></returns>
        public async UniTask<IUserStatus> SetMessageNotification(FriendGraphSession session, bool messageNotification)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/message/notification";
            // The single boolean becomes the body, and the server's updated settings come back
            // parsed into a new UserStatus.
            PostJsonNotificationReq<bool> req = new PostJsonNotificationReq<bool>(messageNotification);
            return await PostJsonRequestWithResponse<UserStatus>(session, api, req, new UserStatus());
        }

        /// <summary>
        /// 列出與用戶有關聯或相同好友的列表。
        /// </summary>
        /// <param name="session"></param>
        /// <param name="iris"></param>
        /// <returns></returns>
        public async UniTask<IDatas<IUserFriendInfos>> GetFriendMutualFriends(
            FriendGraphSession session, IEnumerable<string> iris, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/friend/mutual";
            // iris is materialized with ToArray so it serializes as a JSON array. A null iris
            // throws ArgumentNullException here, before any request is sent.
            UserFriendMutualFriendReq<string[], string> req = new UserFriendMutualFriendReq<string[], string>(iris.ToArray(), service);
            // The reply goes into a DataContainer of UserFriendInfos exposed as IUserFriendInfos.
            // Unlike the user searches, no status or head-icon enrichment is applied to these
            // entries.
            return await PostJsonRequestWithResponse(session, api, req,
                new DataContainer<UserFriendInfos, IUserFriendInfos>());
        }

        /// <summary>
        /// Works like GetFriendMutualFriends but against the friend/friend endpoint. from and size
        /// travel in the body together with the iris and service, and the raw container is returned
        /// without enrichment.
        /// </summary>
        public async UniTask<IDatas<IUserFriendInfos>> GetFriendMutualFriendsAndRelatedFriends(
            FriendGraphSession session, int from, int size, IEnumerable<string> iris, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/friend/friend";
            UserFriendRelatedFriendsReq<int, int, string[], string> req =
                new UserFriendRelatedFriendsReq<int, int, string[], string>(from, size, iris.ToArray(), service);
            return await PostJsonRequestWithResponse(session, api, req,
                new DataContainer<UserFriendInfos, IUserFriendInfos>());
        }

        /// <summary>
        /// to stop or allow show user's friend List to others
        /// </summary>
        /// <param name="session"></param>
        /// <param name="listFriend"></param>
        /// <returns></returns>
        public async UniTask<IUserStatus> SetListFriend(FriendGraphSession session, bool listFriend)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/friend";
            // A single boolean controls whether the friend list is shown. The reply is read into a
            // new UserStatus and returned as IUserStatus.
            PostJsonListFriendReq<bool> req = new PostJsonListFriendReq<bool>(listFriend);
            return await PostJsonRequestWithResponse<UserStatus>(session, api, req, new UserStatus());
        }

        /// <summary>
        /// Create a user via API
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="name"></param>
        /// <param name="preferredUsername"></param>
        /// <param name="summary"></param>
        /// <param name="searchable"></param>
        /// <param name="showOnlineLocation"></param>
        /// <param name="showOnlineStatus"></param>
        /// <returns></returns>
        /// <exception cref="ErrorResponseException"></exception>
        public async UniTask<UserStatus> CreateUser(
            string accountID,
            string name,
            string preferredUsername,
            string summary,
            bool? searchable = null,
            bool? showOnlineLocation = null,
            bool? showOnlineStatus = null)
        {
            // Same endpoint as PatchUserName and GetUser, but here a POST creates the account.
            string url = $"{HostNameCommunity}/api/community-service/v1/user";

            // Writing the body by hand lets CreateUserRequestBase leave out unset flags entirely
            // rather than emit them as null.
            StringBuilder sb = new StringBuilder();
            // The writer wraps a StringWriter over sb, and the using block disposes that chain. sb
            // is read only after WriteEndObject has closed the JSON object.
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartObject();
                writer.WritePropertyName("accountID");
                writer.WriteValue(accountID);
                // For example, CreateUser("a1", "Ann", "ann", "hi", searchable: true) produces
                // accountID "a1", name "Ann", preferredUsername "ann", summary "hi" and searchable
                // true. showOnlineLocation and showOnlineStatus are absent from the object.
                CreateUserRequestBase(writer, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
                writer.WriteEndObject();
            }

            string body = sb.ToString();

            // The method takes no FriendGraphSession, so null is passed as the session. The reply
            // is read into a new UserStatus.
            return await PostJsonRequestWithResponse<UserStatus>(null, url, body, new UserStatus());
        }

        /// <summary>
        /// Create a user with e-mail and password via API
        /// </summary>
        /// <param name="email"></param>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <param name="preferredUsername"></param>
        /// <param name="summary"></param>
        /// <param name="searchable"></param>
        /// <param name="showOnlineLocation"></param>
        /// <param name="showOnlineStatus"></param>
        /// <returns></returns>
        /// <exception cref="ErrorResponseException"></exception>
        public async UniTask<UserStatus> CreateUser(
            string email,
            string name,
            string password,
            string preferredUsername,
            string summary,
            bool? searchable = null,
            bool? showOnlineLocation = null,
            bool? showOnlineStatus = null)
        {
            // The two CreateUser overloads are told apart by how many leading strings a call has.
            // Four strings followed by optional flags select the accountID version; five strings,
            // as in CreateUser("mail", "Ann", "pw", "ann", "hi"), select this email and password
            // version.
            string url = $"{HostNameCommunity}/api/community-service/v1/user";

            StringBuilder sb = new StringBuilder();
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartObject();
                // email and password are written before the shared fields, so they appear first in
                // the body. Both are written exactly as given.
                writer.WritePropertyName("email");
                writer.WriteValue(email);
                writer.WritePropertyName("password");
                writer.WriteValue(password);
                CreateUserRequestBase(writer, name, preferredUsername, summary, searchable, showOnlineLocation, showOnlineStatus);
                writer.WriteEndObject();
            }

            string body = sb.ToString();

            return await PostJsonRequestWithResponse<UserStatus>(null, url, body, new UserStatus());
        }

        /// <summary>
        /// helper, to get others user icon
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="session"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        async UniTask FillHeadIconDataUrl<T>(FriendGraphSession session, IEnumerable<T> data) where T : IHeadIconDataUrl, IIri
        {
            // Only items whose HeadIconDataUrl is null or empty are looked up, each Iri turned
            // into an account id by Utility.IriToAccountId. ToArray materializes the selection,
            // and data is enumerated again below.
            string[] accountIds = data.Where(ele => string.IsNullOrEmpty(ele.HeadIconDataUrl))
                .Select(x => Utility.IriToAccountId(x.Iri)).ToArray();
            // One batched avatar request covers every missing id. No early return guards it, so
            // the request is also sent when accountIds is empty.
            var avatarList = await GetUserAvatars(session, accountIds);
            // Every item, not just those that were missing, is matched against the reply by
            // account id. A match overwrites HeadIconDataUrl and no match leaves the item
            // untouched. For example, with A (icon set) and B (no icon), only B is requested; if
            // the reply holds B's avatar, B gets that icon and A keeps its own.
            foreach (var item in data)
            {
                var accuntId = Utility.IriToAccountId(item.Iri);
                // List.Find returns the first avatar whose id equals this item's account id, or
                // null if none does.
                var avatar = avatarList.data.Avatars.Find(a => a.TellemexId == accuntId);
                if (avatar != null)
                {
                    item.HeadIconDataUrl = avatar.HeadIconDataUrl;
                }
            }
        }

        /// <summary>
        /// Replaces the container's list instead of editing it. GetUsersRelationships returns new
        /// UserRelationship copies, so any reference a caller kept to an old element stays
        /// unenriched.
        /// </summary>
        internal async UniTask FillUsersStatusHeadIcon(FriendGraphSession session,
            IConcreteDatas<UserRelationship> userDatas)
        {
            // Snapshot of the current elements. These are passed as IUser and cloned, never
            // modified.
            var users = userDatas.GetConcreteData();
            var res = await GetUsersRelationships(session, users);
            userDatas.SetConcreteData(res.ToList());
        }

        /// <summary>
        /// to get user own data, include all kind of online, heartbeat status
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public async UniTask<UserRelationship> GetUser(FriendGraphSession session, string service = null)
        {
            // Fetches the signed-in user's own record and sends it through the same pipeline as
            // other users: wrapped in a one-element array, cloned to a UserRelationship, then
            // given status, icon and, with a service, online info.
            string reqApi = $"{HostNameCommunity}/api/community-service/v1/user";

            string user = await GetJsonRequest(session, reqApi);
            UserStatus status = new UserStatus();
            // FromJsonOverwrite into a fresh UserStatus. Fields absent from the reply stay at
            // their defaults.
            JsonUtility.FromJsonOverwrite(user, status);

            var datas = new UserStatus[] { status };
            var res = await GetUsersRelationships(session, datas, service);
            var users = res.ToList();

            // This second online-info pass uses the same service that GetUsersRelationships
            // already used. FillUserOnlineInfos only requests users still missing a status or a
            // location, so it sends nothing when the first pass filled both.
            if (service != null)
            {
                await this.FillUserOnlineInfos(session, users, service);
            }

            if (users.Count == 0)
            {
                throw new Exception("GetUser: return 0 user!");
            }

            return users[0];
        }

        public async UniTask<IUserHeartBeatStatus> SendHeartBeat(FriendGraphSession session, string service)
        {
            // Reports the caller as active for the given service. The reply is parsed into
            // UserOnLineInfoStatus and exposed as IUserHeartBeatStatus.
            string api = $"{HostNameCommunity}/api/community-service/v1/status/heartbeat";
            SetUserLocationHeartbeatReq<string> req = new SetUserLocationHeartbeatReq<string>(service);

            return await PostJsonRequestWithResponse<UserOnLineInfoStatus>(session, api, req, new UserOnLineInfoStatus());
        }

        /// <summary>
        /// To get the online information (Location, Status) about the specified users (List) the logined user has added in the friend list.
        /// If the other user didn't allowed any loced user view detail online information about him, the Locaiton and the Status about the "other user" will be null.
        ///
        /// The attribute "Locaiton" and "Status" have three kind of conditions.
        ///
        /// "Locaiton"
        /// 1. not allow viewing: (null)
        /// 2. Online but unknown Location: "__UNKNOWN__"
        /// 3. Online and Locaiton: (EX: __TELLEMEX_APP_ID__) 
        /// 
        /// "Status"
        ///  1. not allow viewing: (null)
        ///  2. Offline: "OFFLINE",
        ///  3. Online: "ONLINE"
        /// 
        /// If the other user not in the logined user's friend list, will return empty array.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="users"></param>
        /// <returns></returns>
        public async UniTask<OnlineLocationsAndStatuses> GetUsersOnlineLocationsAndStatuses(
            FriendGraphSession session, IUser[] users, string _service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/status/list";

            // Only the Iri of each user is sent. The users array is kept so that local profile
            // data can be merged into the reply below.
            string[] targets = users.Select(ele => ele.Iri).ToArray();
            PostJsonListActiveLocationReq<string, string[]> req = new PostJsonListActiveLocationReq<string, string[]>(_service, targets);
            var onlines = await PostJsonRequestWithResponse<OnlineLocationsAndStatuses>(session, api, req,
                new OnlineLocationsAndStatuses());

            // A List copy lets Find match reply entries back to local users by Iri.
            var localUsers = users.ToList();

            // In each returned entry the server's online fields survive, while every other field
            // the local user serializes is taken from that local user.
            foreach (var newOnlineData in onlines.Data)
            {
                // Makes a separate copy of the server's online values through a JSON round trip.
                // The overwrite below can replace those values with the local user's, which may be
                // empty.
                var oldData = JsonUtility.FromJson<UserOnLineInfoStatus>(JsonUtility.ToJson(newOnlineData));
                var ou = localUsers.Find((IUser u) =>
                {
                    return u.Iri == newOnlineData.Iri;
                });

                // Entries with no matching local user are returned exactly as the server sent
                // them.
                if (ou != null)
                {
                    // Copies each field found in the local user's JSON onto the reply entry, such
                    // as its name or icon. Fields the local object does not serialize keep the
                    // server's values.
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(ou), newOnlineData);

                    // Restores the three server-side online values captured before the overwrite.
                    // For example, a local OnlineStatus of "" replaces the reply's "ONLINE" during
                    // the overwrite, and this step puts "ONLINE" back.
                    newOnlineData.OnlineLocation = oldData.OnlineLocation;
                    newOnlineData.OnlineLocationUrl = oldData.OnlineLocationUrl;
                    newOnlineData.OnlineStatus = oldData.OnlineStatus;
                }
            }

            return onlines;
        }

        public async UniTask<ShowOnlineLocationResp> SetUserShowLocationSetting(FriendGraphSession session, bool _showOnlineLocation)
        {
            // A single boolean flag is posted, and the reply is read into a new
            // ShowOnlineLocationResp.
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/location";
            PostJsonShowLocationReq<bool> req = new PostJsonShowLocationReq<bool>(_showOnlineLocation);

            return await PostJsonRequestWithResponse<ShowOnlineLocationResp>(session, api, req,
                new ShowOnlineLocationResp());
        }

        public async UniTask<ShowOnlineStatusResp> SetUserShowStatusSetting(FriendGraphSession session, bool _showOnlineStatus)
        {
            // Mirrors SetUserShowLocationSetting for the status visibility flag, against the
            // setting/status endpoint.
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/status";
            PostJsonShowStatusReq<bool> req = new PostJsonShowStatusReq<bool>(_showOnlineStatus);

            return await PostJsonRequestWithResponse<ShowOnlineStatusResp>(session, api, req,
                new ShowOnlineStatusResp());
        }

        /// <summary>
        /// Only works when (1) the user allow others view his online location and (2) do not enable the heaertbeat.
        /// To override the auto-reporting mechanism (HeartBeat) from Client.
        /// If the other user have enable the heartbeat, the online location and the Status will show "UNKNOWN".
        /// </summary>
        /// <param name="session"></param>
        /// <param name="onlineLocation"></param>
        /// <param name="onlineStatus"></param>
        /// <param name="onlineLocationUrl"></param>
        /// <returns></returns>
        public async UniTask SetUserOnlineLocationAndStatus(FriendGraphSession session, string onlineLocation,
            string onlineStatus, string onlineLocationUrl, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/status";
            // The request fields are filled in the order location, status, location URL, service.
            // No reply is read.
            PostJsonUserLocationAndStatusReq<string, string, string, string> req =
                new PostJsonUserLocationAndStatusReq<string, string, string, string>(
                    onlineLocation, onlineStatus, onlineLocationUrl, service);
            await PostJsonRequest(session, api, req);
        }

        public async UniTask<UserOnLineInfoList> GetUsersInfoList(FriendGraphSession session, string[] userIris, string _service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/users/get";
            // The service comes first in this request and the Iri list second. The reply is
            // returned without status or icon enrichment.
            PostJsonGetUsersByIriListReq<string, string[]> req =
                new PostJsonGetUsersByIriListReq<string, string[]>(_service, userIris);
            return await PostJsonRequestWithResponse<UserOnLineInfoList>(session, api, req, new UserOnLineInfoList());
        }

        ///
        /// <summary>
        /// to delete user's account
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public async UniTask<bool> DeleteUser(FriendGraphSession session)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/user";

            // Without the response flag, whatever string the helper returns is the only thing
            // parsed below.
            string res = await DeleteJsonRequest(session, url);
            bool isBool;
            // bool.TryParse ignores case and surrounding whitespace, so "true" or " True " gives
            // true. "false", an empty or null string, or a JSON object all give false, so a false
            // result can mean either a refusal or an unreadable reply.
            return bool.TryParse(res, out isBool) ? isBool : false;
        }

        /// <summary>
        /// to send one friend request
        /// </summary>
        /// <param name="session"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public async UniTask SendFndReq(FriendGraphSession session, IUser target)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/friend";
            // The body carries only the target's Iri. The same SendFriendRequest shape is reused
            // by RemoveFriend and by the favorite-friend endpoints.
            SendFriendRequest<string> req = new SendFriendRequest<string>(target.Iri);
            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to cancel this friend request, which user send
        /// </summary>
        /// <param name="session"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public async UniTask UndoSendFriendRequest(FriendGraphSession session, IUser target)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/friend/send-request";
            // The action is always "UNDO". The target's Iri identifies which pending request is
            // withdrawn.
            UndoSendFriendRequest<string, string> req = new UndoSendFriendRequest<string, string>("UNDO", target.Iri);
            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to accept a friend request from others user
        /// </summary>
        /// <param name="session"></param>
        /// <param name="iuser"></param>
        /// <returns></returns>
        public async UniTask AcceptFndReq(FriendGraphSession session, IUser iuser)
        {
            // Shares AcceptOrRejectFndReq with RejectFndReq; the two differ only in the action
            // string sent.
            await AcceptOrRejectFndReq(session, iuser, true);
        }

        /// <summary>
        /// to reject a friend request from others user
        /// </summary>
        /// <param name="session"></param>
        /// <param name="iuser"></param>
        /// <returns></returns>
        public async UniTask RejectFndReq(FriendGraphSession session, IUser iuser)
        {
            await AcceptOrRejectFndReq(session, iuser, false);
        }

        /// <summary>
        /// to get the friend list
        /// </summary>
        /// <param name="session"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> GetFriendList(FriendGraphSession session, int from, int size,string service = null)
        {
            // Paging values go in the query string here, whereas the search endpoints send them in
            // a POST body.
            string api = $"{HostNameCommunity}/api/community-service/v1/friends";

            Dictionary<string, string> query = new Dictionary<string, string>();
            query.Add("from", from.ToString());
            query.Add("size", size.ToString());

            // service is added only when non-null, so without it the parameter is absent from the
            // URL rather than sent empty.
            if (service != null)
            {
                query.Add("service", service);
            }

            string data = await GetJsonRequest(session, api, query);

            Users users = new Users();
            JsonUtility.FromJsonOverwrite(data, users);

            // Enrichment runs without a service, so it fills status and head icons but not online
            // info.
            await FillUsersStatusHeadIcon(session, users);
            return users;
        }

        /// <summary>
        /// to get a user's profile, include friendship status, head icon and snapshot
        /// </summary>
        /// <param name="session"></param>
        /// <param name="user"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        public async UniTask<UserProfile> GetUserProfile(FriendGraphSession session, IUser user, string service = null)
        {
            // A JSON round trip copies the given user's fields into a new UserProfile, so the
            // fills below never change the caller's object.
            string jsonString = JsonUtility.ToJson(user, true);
            UserProfile profile = new UserProfile();
            JsonUtility.FromJsonOverwrite(jsonString, profile);

            UserProfile[] users = new UserProfile[] { profile };
            // Status is filled first, then icons, then optional online info. Each fill works on
            // the same one-element array, whose only element is profile.
            await FillUserStatus(session, users);
            await FillHeadIconDataUrl(session, users);

            if (service != null)
            {
                await this.FillUserOnlineInfos(session, users, service);
            }

            // A second avatar lookup for this user is what supplies SnapshotDataUrl, which
            // FillHeadIconDataUrl never sets. When an avatar is found it also overwrites the head
            // icon, so each call can send two avatar requests.
            string[] accountIds = new string[] { Utility.IriToAccountId(user.Iri) };
            var avatarList = await GetUserAvatars(session, accountIds);
            var accuntId = Utility.IriToAccountId(user.Iri);
            var avatar = avatarList.data.Avatars.Find(a => a.TellemexId == accuntId);
            if (avatar != null)
            {
                profile.HeadIconDataUrl = avatar.HeadIconDataUrl;
                profile.SnapshotDataUrl = avatar.SnapshotDataUrl;
            }

            return profile;
        }

        /// <summary>
        /// to get the friendship status of the given users
        /// </summary>
        /// <param name="session"></param>
        /// <param name="userIris"></param>
        /// <returns></returns>
        public async UniTask<IUsersFriendshipStatus> GetUsersFriendshipStatus(FriendGraphSession session, string[] userIris)
        {
            UsersFriendshipStatus res = new UsersFriendshipStatus();
            // An empty Iri array returns an empty UsersFriendshipStatus without sending a request.
            if (userIris.Length == 0)
                return res;

            string api = $"{HostNameCommunity}/api/community-service/v1/friends/status/get";
            // The iri-array body shape of GetGroupChatsListReq is used for this status lookup.
            GetGroupChatsListReq<string[]> req = new GetGroupChatsListReq<string[]>(userIris);
            // The same res instance that the empty-input path would return is filled from the
            // reply.
            return await PostJsonRequestWithResponse<UsersFriendshipStatus>(session, api, req, res);
        }

        /// <summary>
        /// to handle partial data missing
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="datas"></param>
        /// <returns></returns>
        async UniTask FillUserStatus<T>(FriendGraphSession session, IEnumerable<T> datas) where T : IFriendshipStatus
        {
            // A user counts as incomplete when Status is null or empty or CreateTime is 0, and
            // only those Iris are sent. For example, with A (Status set, CreateTime 5) and B
            // (Status empty, CreateTime 7), only B's Iri is requested.
            var noStatusUsers = datas.Where(ele => string.IsNullOrEmpty(ele.Status) || ele.CreateTime == 0)
                .Select(x => x.Iri).ToArray();

            // Returning here avoids a request when every user already has both fields.
            if (noStatusUsers.Length == 0)
                return;

            var friendshipStatus = await GetUsersFriendshipStatus(session, noStatusUsers);
            // Every item is matched by Iri against the reply, including items that were complete.
            // A match overwrites Status and CreateTime together, and unmatched items keep what
            // they had.
            foreach (var data in datas)
            {
                var tagertData = data;
                var newData = friendshipStatus.Data.Find(y =>
                {
                    return y.Iri == tagertData.Iri;
                });

                if (newData != null)
                {
                    data.Status = newData.Status;
                    data.CreateTime = newData.CreateTime;
                }
            }
        }

        async UniTask FillUserOnlineInfos<T>(FriendGraphSession session, IEnumerable<T> data, string _service) where T : IOnlineLocation, IOnlineStatus, IUser
        {
            // A user counts as incomplete when either OnlineStatus or OnlineLocation is null or
            // empty. The documented null location for users who hide it therefore makes such users
            // count as incomplete on every call. The cast produces the IUser array that
            // GetUsersOnlineLocationsAndStatuses takes.
            var noOnLineInfos = data.Where(ele => string.IsNullOrEmpty(ele.OnlineStatus) || string.IsNullOrEmpty(ele.OnlineLocation))
                .Select(x => (IUser)x).ToArray();

            if (noOnLineInfos.Length == 0)
                return;

            // The returned entries already carry local profile fields plus the server's online
            // fields, as merged in GetUsersOnlineLocationsAndStatuses.
            var newUsers = await GetUsersOnlineLocationsAndStatuses(session, noOnLineInfos, _service);

            foreach (var u in data)
            {
                var x = u;
                var newUserOnline = newUsers.Data.Find(y =>
                {
                    return y.Iri == x.Iri;
                });

                if (newUserOnline != null)
                {
                    // Overwrites every serialized field of the local item from the merged entry,
                    // which brings OnlineLocationUrl with it. Location and status are then
                    // assigned explicitly through the interfaces.
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(newUserOnline, true), x);
                    x.OnlineLocation = newUserOnline.OnlineLocation;
                    x.OnlineStatus = newUserOnline.OnlineStatus;
                }
            }
        }

        public async UniTask<IUserUploadSetting> SetUploadSetting(FriendGraphSession session, bool uploadAccept)
        {
            // POST to this path changes the upload setting, and GET on the same path reads it in
            // GetUploadSetting.
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/upload";
            PostJsonNoteUploadReq<bool> req = new PostJsonNoteUploadReq<bool>(uploadAccept);

            return await PostJsonRequestWithResponse<UserStatus>(session, api, req, new UserStatus());
        }

        public async UniTask<IUserUploadSetting> GetUploadSetting(FriendGraphSession session)
        {
            // Same path as SetUploadSetting; a GET here only reads the current value into a new
            // UserStatus.
            string api = $"{HostNameCommunity}/api/community-service/v1/setting/upload";

            string result = await GetJsonRequest(session, api);
            UserStatus status = new UserStatus();
            JsonUtility.FromJsonOverwrite(result, status);

            return status;
        }

        ///
        /// <summary>
        /// to get the friends list received friendship request
        /// </summary>
        /// <param name="session"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> GetReceivedFriendRequests(FriendGraphSession session, int from, int size)
        {
            // Unlike GetFriendList, the received requests are returned without status or head-icon
            // enrichment.
            string url = $"{HostNameCommunity}/api/community-service/v1/friend/receive-requests";
            Dictionary<string, string> query = new Dictionary<string, string>();

            query.Add("from", from.ToString());
            query.Add("size", size.ToString());

            string result = await GetJsonRequest(session, url, query);

            var data = new Users();
            JsonUtility.FromJsonOverwrite(result, data);
            return data;
        }

        /// <summary>
        /// to get the friends list that you send friendship request
        /// </summary>
        /// <param name="session"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> GetSendedFriendRequests(FriendGraphSession session, int from, int size)
        {
            // Same query shape as GetReceivedFriendRequests, against the send-requests endpoint,
            // and likewise returned without enrichment.
            string url = $"{HostNameCommunity}/api/community-service/v1/friend/send-requests";
            Dictionary<string, string> query = new Dictionary<string, string>();

            query.Add("from", from.ToString());
            query.Add("size", size.ToString());

            string result = await GetJsonRequest(session, url, query);

            var data = new Users();
            JsonUtility.FromJsonOverwrite(result, data);
            return data;
        }

        /// <summary>
        /// to remove a friend from user's friend list
        /// </summary>
        /// <param name="session"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public async UniTask RemoveFriend(FriendGraphSession session, IUser target)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/friend";

            // The friend's Iri travels in the body of a DELETE, reusing the SendFriendRequest
            // shape that SendFndReq posts to the same URL.
            string jsonPost = JsonConvert.SerializeObject(new SendFriendRequest<string>(target.Iri), Formatting.Indented);
            await DeleteJsonRequest(session, url, jsonPost);
        }

        /// <summary>
        /// to remove a user from group chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chat"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public async UniTask<IGroupChatMemberResponse> RemoveGroupChatMember(FriendGraphSession session, IChat chat, IUser user)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/group/members";

            // The body holds the chat's TargetIri and a one-element member array.
            // CreateGroupChatMember POSTs the same request type to the same URL, so the HTTP verb
            // decides between adding and removing.
            string jsonPost = JsonConvert.SerializeObject(new UpdateGroupChatMembersReq<string, string[]>(chat.TargetIri, new string[] { user.Iri }), Formatting.Indented);

            // With response: true the DELETE returns its body, which is parsed into a new
            // GroupChatMemberResponse.
            string res = await DeleteJsonRequest(session, url, jsonPost, response: true);

            GroupChatMemberResponse data = new GroupChatMemberResponse();
            JsonUtility.FromJsonOverwrite(res, data);
            return data;
        }

        /// <summary>
        /// to leave from a group chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chat"></param>
        /// <returns></returns>
        public async UniTask LeaveGroupChat(FriendGraphSession session, IChat chat)
        {
            // The user's own Iri is not on the session here, so it is read from the user endpoint
            // first. The two requests run in sequence; if the first throws, no removal is
            // attempted, and the removal result is discarded.
            UserRelationship user = new UserRelationship();

            string url = $"{HostNameCommunity}/api/community-service/v1/user";
            string result = await GetJsonRequest(session, url);
            JsonUtility.FromJsonOverwrite(result, user);

            await RemoveGroupChatMember(session, chat, user);
        }

        /// <summary>
        /// to update the group chat name or summary
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chat"></param>
        /// <param name="name"></param>
        /// <param name="summary"></param>
        /// <returns></returns>
        public async UniTask<IChat> PatchChat(FriendGraphSession session, IChat chat, string name, string summary)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/group";

            // The constructor order is name, summary, then the chat's TargetIri, and the body is
            // sent as an already serialized string.
            string jsonPost = JsonConvert.SerializeObject(new UpdateGroupChat<string, string, string>(name, summary, chat.TargetIri), Formatting.Indented);
            var respString = await PatchJsonRequest(session, url, jsonPost, response: true);

            Chat chatRes = new Chat();
            JsonUtility.FromJsonOverwrite(respString, chatRes);

            // The member list of the parsed chat is replaced with enriched copies before the chat
            // is returned.
            await FillUsersStatusHeadIcon(session, chatRes.ChatMembers);

            return chatRes;
        }

        /// <summary>
        /// read a note
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetActorIri"></param>
        /// <param name="note"></param>
        /// <returns></returns>
        public async UniTask ReadNotes(FriendGraphSession session, string targetActorIri, INote note)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/notes/read";
            // The chat target's Iri comes first in the request and the note's Iri second.
            ReadNoteReq<string, string> req = new ReadNoteReq<string, string>(targetActorIri, note.Iri);
            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to get group chat join member
        /// </summary>
        /// <param name="session"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <param name="chat"></param>
        /// <returns></returns>
        public async UniTask<IUsers> GetGroupChatMembers(FriendGraphSession session, int _from, int _size, IChat chat)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/chat/group/members/get";
            // The fields are passed as from, size, then the chat's TargetIri. The members are
            // enriched with status and head icons before return.
            GetGroupChatMemberListReq<int, int, string> req = new GetGroupChatMemberListReq<int, int, string>(_from, _size, chat.TargetIri);
            var users = await PostJsonRequestWithResponse<Users>(session, api, req, new Users());
            await FillUsersStatusHeadIcon(session, users);
            return users;
        }

        /// <summary>
        /// 回傳指定 note(含)之後的訊息，按照文件實作順序為由新到舊，from size,
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <param name="noteIri"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        public async UniTask<INotes> GetNotesAfterNote(FriendGraphSession session, string targetIri, string noteIri, int _from, int _size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/chat/notes/get/afterTargetNoteIri";
            // Takes the same four fields as GetNotesBeforeNote, in the order from, size, target
            // Iri, note Iri; only the endpoint differs. GetNotesWithIri uses the three-field
            // variant without a note Iri.
            GetNoteListReq<int, int, string, string> req = new GetNoteListReq<int, int, string, string>(_from, _size, targetIri, noteIri);
            return await PostJsonRequestWithResponse<Notes>(session, api, req, new Notes());
        }

        /// <summary>
        /// 回傳指定 note之「前」訊息，按照文件實作順序為由新到舊，from size,
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <param name="noteIri"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        public async UniTask<INotes> GetNotesBeforeNote(FriendGraphSession session, string targetIri, string noteIri, int _from, int _size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/chat/notes/get/beforeTargetNoteIri";
            GetNoteListReq<int, int, string, string> req = new GetNoteListReq<int, int, string, string>(_from, _size, targetIri, noteIri);
            return await PostJsonRequestWithResponse<Notes>(session, api, req, new Notes());
        }

        /// <summary>
        /// Get note list with Iri, from size
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        public async UniTask<INotes> GetNotesWithIri(FriendGraphSession session, string targetIri, int _from, int _size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/chat/notes/get";
            // Plain page of notes for the target, with no reference note.
            GetNoteListReq<int, int, string> req = new GetNoteListReq<int, int, string>(_from, _size, targetIri);
            return await PostJsonRequestWithResponse<Notes>(session, api, req, new Notes());
        }

        /// <summary>
        /// to create a group chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="_name"></param>
        /// <param name="_summary"></param>
        /// <param name="users"></param>
        /// <returns></returns>
        public async UniTask<IChat> CreateGroupChat(FriendGraphSession session, string _name, string _summary, IUserRelationship[] users)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/group";
            // Only each user's Iri is sent; the other relationship fields are ignored.
            var iriList = users.Select(e => e.Iri).ToList();
            PostJsonCreateGroupChatReq<string, string, List<string>> req = new PostJsonCreateGroupChatReq<string, string, List<string>>(_name, _summary, iriList);

            var chat = await PostJsonRequestWithResponse<Chat>(session, url, req, new Chat());
            // The members of the created chat are replaced with enriched copies, filled with
            // status and head icons.
            await FillUsersStatusHeadIcon(session, chat.ChatMembers);

            return chat;
        }

        /// <summary>
        /// to add members to group chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chat"></param>
        /// <param name="users"></param>
        /// <returns></returns>
        public async UniTask<IGroupChatMemberResponse> CreateGroupChatMember(FriendGraphSession session, IChat chat, IUserRelationship[] users)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/group/members";
            // The local variable api holds the chat's TargetIri, not a URL, and becomes the first
            // request field.
            var api = chat.TargetIri;

            var pushMems = users.Select(x => x.Iri).ToArray();
            UpdateGroupChatMembersReq<string, string[]> req = new UpdateGroupChatMembersReq<string, string[]>(api, pushMems);
            return await PostJsonRequestWithResponse<GroupChatMemberResponse>(session, url, req, new GroupChatMemberResponse());
        }

        /// <summary>
        /// to create a text note to a chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public async UniTask CreateNote(FriendGraphSession session, string targetIri, string msg)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/note";
            // The message text comes first in the request and the target Iri second.
            PostJsonTextMessageReq<string, string> req = new PostJsonTextMessageReq<string, string>(msg, targetIri);

            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to get user's all chat data
        /// </summary>
        /// <param name="session"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> GetChats(FriendGraphSession session, int from, int size)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chats";
            Dictionary<string, string> query = new Dictionary<string, string>();
            query.Add("from", from.ToString());
            query.Add("size", size.ToString());

            string chatsResp = await GetJsonRequest(session, url, query);

            Chats chats = new Chats();
            JsonUtility.FromJsonOverwrite(chatsResp, chats);

            // Members are enriched in place, with each distinct user requested once across all
            // returned chats.
            await FillChatMembersStatusHeadIcon(session, chats);

            return chats;
        }

        /// <summary>
        /// to get a chat
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <returns></returns>
        public async UniTask<IChat> GetChat(FriendGraphSession session, string targetIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/get";

            PostJsonGetChatInfoReq<string> req = new PostJsonGetChatInfoReq<string>(targetIri);

            var chat = await PostJsonRequestWithResponse<Chat>(session, url, req, new Chat());
            await FillUsersStatusHeadIcon(session, chat.ChatMembers);
            return chat;
        }

        /// <summary>
        /// to set a chat hide from chat list
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chatIri"></param>
        /// <returns></returns>
        public async UniTask HideChat(FriendGraphSession session, string chatIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/hide";
            // HideChat, MuteChat and UnmuteChat all send the same one-field body with the chat's
            // Iri and differ only by endpoint. MuteChat POSTs to the chat/mute path that
            // GetMutedChats reads with GET.
            PostJsonGetChatInfoReq<string> req = new PostJsonGetChatInfoReq<string>(chatIri);

            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to set a chat mute know message
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chatIri"></param>
        /// <returns></returns>
        public async UniTask MuteChat(FriendGraphSession session, string chatIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/mute";
            PostJsonGetChatInfoReq<string> req = new PostJsonGetChatInfoReq<string>(chatIri);

            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to set a chat  mute cancel
        /// </summary>
        /// <param name="session"></param>
        /// <param name="chatIri"></param>
        /// <returns></returns>
        public async UniTask UnmuteChat(FriendGraphSession session, string chatIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/unmute";
            PostJsonGetChatInfoReq<string> req = new PostJsonGetChatInfoReq<string>(chatIri);

            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// to get Mute chat list
        /// </summary>
        /// <param name="session"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> GetMutedChats(FriendGraphSession session, int from, int size)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/mute";
            Dictionary<string, string> query = new Dictionary<string, string>();
            query.Add("from", from.ToString());
            query.Add("size", size.ToString());

            string chatsResp = await GetJsonRequest(session, url, query);

            Chats chats = new Chats();
            // Unlike GetChats, muted chats are returned without member enrichment.
            JsonUtility.FromJsonOverwrite(chatsResp, chats);

            return chats;
        }

        /// <summary>
        /// to upload an image
        /// </summary>
        /// <param name="session"></param>
        /// <param name="fileKey"></param>
        /// <param name="fileData"></param>
        /// <param name="onProgress"></param>
        /// <returns></returns>
        /// <exception cref="ErrorResponseException"></exception>
        public async UniTask UploadImage(FriendGraphSession session, string fileKey, byte[] fileData,
            Action<float> onProgress)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/chat/note/upload";
            _logger.Log(_tag, "UploadImage: fileKey: " + fileKey);

            // First step: post the file key to obtain the URL the bytes will be PUT to.
            PostJsonUploadImageReq<string> uploadImageReq = new PostJsonUploadImageReq<string>(fileKey);
            // respTmp serves only as the type template for DeserializeAnonymousType, giving typed
            // access to the reply's url field. A reply without that field yields a null or empty
            // url, which the check below rejects.
            UploadImageResp<string> respTmp = new UploadImageResp<string>(string.Empty);
            string reqJson = JsonConvert.SerializeObject(uploadImageReq, Formatting.Indented);
            // Passing true as the fourth argument makes PostJsonRequest return the reply body,
            // which is then deserialized.
            var s3SignedUrl = JsonConvert
                .DeserializeAnonymousType(await PostJsonRequest(session, api, reqJson, true), respTmp).url;
            _logger.Log(_tag, "UploadImage: fileKey: " + fileKey + ", url: " + s3SignedUrl);

            // A missing URL stops the upload with an SDK InternalError before any data is sent.
            if (string.IsNullOrEmpty(s3SignedUrl))
            {
                throw ErrorResponseException.SDKException(SDKErrorCodes.InternalError,
                    "UploadImage failed: fileKey: " + fileKey + ", url: " + s3SignedUrl);
            }

            using UnityWebRequest www = UnityWebRequest.Put(s3SignedUrl, fileData);
            try
            {
                // UniTask reports the operation's progress through this wrapper as a value from 0
                // to 1. Each report is logged and then forwarded to onProgress, which may be null.
                var pdMedia = Progress.Create<float>(x =>
                {
                    _logger.Log(_tag, "UploadImage: fileKey: " + fileKey + ", Progress: " + x);
                    onProgress?.Invoke(x);
                });

                _logger.Log(_tag, "UploadImage: Put fileKey: " + fileKey + ", url: " + s3SignedUrl);
                // A buffer download handler is attached so the reply text can be logged after the
                // PUT completes.
                www.downloadHandler = new DownloadHandlerBuffer();
                // UniTask raises UnityWebRequestException when the request ends with an error
                // result; the first catch handles that case.
                await www.SendWebRequest().ToUniTask(pdMedia);

                _logger.Log(_tag, "UploadImage: fileKey: " + fileKey + ",res code: " + www.responseCode);
                // Any response code above Constants.HTTPStatusCodeOK that arrives without an error
                // result is still turned into an exception by HandleUnityWebRequestException.
                if (www.responseCode > Constants.HTTPStatusCodeOK)
                    throw HandleUnityWebRequestException(new UnityWebRequestException(www));
                _logger.Log(_tag, "UploadImage: fileKey: " + fileKey + ",res text: " + www.downloadHandler.text);
            }
            catch (UnityWebRequestException ex)
            {
                // Result and Text are logged before the exception is converted, so they stay
                // visible even after the conversion.
                _logger.LogError(_tag, "UploadImage: fileKey: " + fileKey +
                                       "\nResult: " + ex.Result + "\nText: " + ex.Text);
                throw HandleUnityWebRequestException(ex);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// to send a file
        /// </summary>
        /// <param name="session"></param>
        /// <param name="targetIri"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public async UniTask CreateFileNote(FriendGraphSession session, string targetIri, FileNodeData[] files)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/chat/note/file";
            // The file descriptors are serialized as they are, together with the target Iri.
            PostJsonFileMessageReq<string, FileNodeData[]> req = new PostJsonFileMessageReq<string, FileNodeData[]>(targetIri, files);

            await PostJsonRequest(session, url, req);
        }

        /// <summary>
        /// search users by ID
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchFriendsByID(FriendGraphSession session, string keyword, int from, int size,
            string service = null)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/user/friendsbyid";
            // The user searches differ only in endpoint. Passing a service switches
            // SearchUsersBase to the request body that carries it.
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        /// search users by name
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchFriends(FriendGraphSession session, string keyword, int from, int size,
            string service = null)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/user/friends";
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        /// to get users who are not your friend by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchUnfriends(FriendGraphSession session, string keyword, int from, int size,
            string service = null)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/user/non-friends";
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        /// to search all user by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchUsers(FriendGraphSession session, string keyword, int from, int size,
            string service = null)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/users";
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        ///  to get group chat by keyword
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> SearchGroupChatsName(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/group-chats";
            // The chat searches differ only in endpoint and all share SearchChats.
            return await SearchChats(session, api, keyword, from, size);
        }

        /// <summary>
        /// to search chats by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> SearchNotesContent(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/notes";
            return await SearchChats(session, api, keyword, from, size);
        }

        /// <summary>
        /// to search chat by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> SearchPrivateChatsName(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/private-chats";
            return await SearchChats(session, api, keyword, from, size);
        }

        /// <summary>
        /// to search the users sended friendship request by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchReceivedFriendRequests(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/friend/receive-requests";
            // No service is passed here, so the plain search body without a service is used.
            return await SearchUsersBase(session, api, keyword, from, size);
        }

        /// <summary>
        ///  to search my friend who i sended friendship request by keyword
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchSendedFriendRequests(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/friend/send-requests";
            return await SearchUsersBase(session, api, keyword, from, size);
        }

        /// <summary>
        /// to make this app can search your account or not
        /// </summary>
        /// <param name="session"></param>
        /// <param name="_searchable"></param>
        /// <returns></returns>
        public async UniTask<IUserSearchable> UpdateUserSearchable(FriendGraphSession session, bool _searchable)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/searchable";
            // The reply is read into a new UserStatus and exposed as IUserSearchable.
            PostJsonSearchableReq<bool> req = new PostJsonSearchableReq<bool>(_searchable);

            return await PostJsonRequestWithResponse<UserStatus>(session, api, req, new UserStatus());
        }

        /// <summary>
        /// to search users same location
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchUsersSameLocation(FriendGraphSession session, string keyword, int from, int size, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/users/location";
            // service goes into the request body. Enrichment in SearchUsersBase still adds only
            // status and head icons, not online info.
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        /// to search users wehh online
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        public async UniTask<IUsers> SearchUsersOnline(FriendGraphSession session, string keyword, int from, int size, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/users/status";
            return await SearchUsersBase(session, api, keyword, from, size, service);
        }

        /// <summary>
        /// to search chats by key word
        /// </summary>
        /// <param name="session"></param>
        /// <param name="keyword"></param>
        /// <param name="from"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public async UniTask<IChats> SearchMixChats(FriendGraphSession session, string keyword, int from,
            int size)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/mix-chats";
            return await SearchChats(session, api, keyword, from, size);
        }

        /// <summary>
        ///  to wheatear the app user user this SDK
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public async UniTask<ICommunityServiceUsed> GetIsusedCommunityService(FriendGraphSession session)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/isused";

            // The reply is parsed into a new CommunityServiceUsed. Fields absent from it keep
            // their defaults.
            string result = await GetJsonRequest(session, api);
            CommunityServiceUsed data = new CommunityServiceUsed();
            JsonUtility.FromJsonOverwrite(result, data);

            return data;
        }

        /// <summary>
        /// to set this app user is used this SDK or not
        /// </summary>
        /// <param name="session"></param>
        /// <param name="isUsed"></param>
        /// <returns></returns>
        public async UniTask<ICommunityServiceUsed> SetIsusedCommunityService(FriendGraphSession session, bool isUsed)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/isused";
            // Same path as GetIsusedCommunityService; here a POST sets the flag and returns the
            // updated value.
            PostJsonIsUesdReq<bool> req = new PostJsonIsUesdReq<bool>(isUsed);

            return await PostJsonRequestWithResponse<CommunityServiceUsed>(session, api, req,
                new CommunityServiceUsed());
        }

        /// <summary>
        /// Writes the shared create-user fields into an object the caller has already opened and
        /// will close afterwards. The three strings are always written, so a null becomes a JSON
        /// null. Each flag is written only when HasValue, so false is sent as false and null leaves
        /// the property out.
        /// </summary>
        static void CreateUserRequestBase(
            JsonWriter writer,
            string name,
            string preferredUsername,
            string summary,
            bool? searchable = null,
            bool? showOnlineLocation = null,
            bool? showOnlineStatus = null)
        {
            writer.WritePropertyName("name");
            writer.WriteValue(name);
            writer.WritePropertyName("preferredUsername");
            writer.WriteValue(preferredUsername);
            writer.WritePropertyName("summary");
            writer.WriteValue(summary);
            if (searchable.HasValue)
            {
                writer.WritePropertyName("searchable");
                writer.WriteValue(searchable);
            }

            if (showOnlineLocation.HasValue)
            {
                writer.WritePropertyName("showOnlineLocation");
                writer.WriteValue(showOnlineLocation);
            }

            if (showOnlineStatus.HasValue)
            {
                writer.WritePropertyName("showOnlineStatus");
                writer.WriteValue(showOnlineStatus);
            }
        }

        /// <summary>
        /// helper, to search users by keyword
        /// </summary>
        /// <param name="session"></param>
        /// <param name="apiUrl"></param>
        /// <param name="_keyword"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        async UniTask<IUsers> SearchUsersBase(FriendGraphSession session, string apiUrl, string _keyword, int _from,
            int _size, string _service = null)
        {
            // Typed as object so that either request class can be handed to
            // PostJsonRequestWithResponse.
            object req = null;

            if (_service != null)
            {
                // The constructor order is from, keyword, size, service, which differs from this
                // method's parameter order.
                req = new PostJsonSearchUserByServiceReq<int, string, int, string>(_from, _keyword, _size, _service);
            }
            else
            {
                req = new PostJsonSearchUserReq<int, string, int>(_from, _keyword, _size);
            }

            Users users = await PostJsonRequestWithResponse<Users>(session, apiUrl, req, new Users());
            // Enrichment runs without a service even when one was given, so only status and head
            // icons are filled.
            await FillUsersStatusHeadIcon(session, users);
            return users;
        }

        /// <summary>
        /// helper, to search chats by keyword 
        /// </summary>
        /// <param name="session"></param>
        /// <param name="apiUrl"></param>
        /// <param name="_keyword"></param>
        /// <param name="_from"></param>
        /// <param name="_size"></param>
        /// <returns></returns>
        async UniTask<IChats> SearchChats(FriendGraphSession session, string apiUrl, string _keyword, int _from,
            int _size)
        {
            // Chat searches reuse the user-search body of from, keyword and size.
            PostJsonSearchUserReq<int, string, int> req = new PostJsonSearchUserReq<int, string, int>(_from, _keyword, _size);

            Chats chats =
                await PostJsonRequestWithResponse<Chats>(session, apiUrl, req, new Chats());

            // Members are enriched in place across all returned chats, with each distinct Iri
            // requested once.
            await FillChatMembersStatusHeadIcon(session, chats);

            return chats;
        }

        /// <summary>
        /// helper, to accpet or reject user recive friendship request
        /// </summary>
        /// <param name="session"></param>
        /// <param name="iuser"></param>
        /// <param name="accept"></param>
        /// <returns></returns>
        async UniTask AcceptOrRejectFndReq(FriendGraphSession session, IUser iuser, bool accept)
        {
            // Despite its name, targetAccountId holds the user's Iri, and that Iri is sent as
            // targetUserIri.
            string targetAccountId = iuser.Iri;
            var body = new Dictionary<string, string>
            {
                { "action", accept ? "ACCEPT" : "REJECT" },
                { "targetUserIri", targetAccountId }
            };
            // This JSON text only feeds the log line below. The dictionary itself is what gets
            // passed to PostJsonRequest.
            var jsonPost = JsonConvert.SerializeObject(body, Formatting.Indented);

            _logger.Log(_tag, "AcceptOrRejectFndReq: " + jsonPost);

            string api = $"{HostNameCommunity}/api/community-service/v1/friend/receive-request";
            await PostJsonRequest(session, api, body);
        }

        async UniTask FillChatMembersStatusHeadIcon(FriendGraphSession session,
            IConcreteDatas<Chat> chats)
        {
            // Maps each Iri to the first member object seen with it. This deduplicates members
            // across chats so each user is fetched once.
            Dictionary<string, UserRelationship> userRelateMap = new Dictionary<string, UserRelationship>();

            var chatsList = chats.GetConcreteData();

            foreach (var chat in chatsList)
            {
                var users = chat.ChatMembers.GetConcreteData();
                foreach (var user in users)
                {
                    if (!userRelateMap.ContainsKey(user.Iri))
                    {
                        userRelateMap.Add(user.Iri, user);
                    }
                }
            }

            // A single enrichment call covers all distinct members. No service is given, so status
            // and head icons are filled but not online info.
            var newUsers = await GetUsersRelationships(session, userRelateMap.Values);
            Dictionary<string, UserRelationship> newUserRelateMap = new Dictionary<string, UserRelationship>();
            foreach (var ele in newUsers)
            {
                // Add would throw on a duplicate Iri. The keys are unique here because the input
                // keys were unique and each clone keeps its Iri.
                newUserRelateMap.Add(ele.Iri, ele);
            }

            // The enriched values are copied onto every member object, including the same user
            // appearing in several chats. For example, with chat A holding u1 and u2 and chat B
            // holding u2 and u3, three users are fetched and the single u2 result updates both u2
            // objects.
            foreach (var chat in chatsList)
            {
                var users = chat.ChatMembers.GetConcreteData();
                foreach (var user in users)
                {
                    UserRelationship data;
                    if (newUserRelateMap.TryGetValue(user.Iri, out data))
                    {
                        user.Status = data.Status;
                        user.HeadIconDataUrl = data.HeadIconDataUrl;
                        user.CreateTime = data.CreateTime;
                    }
                    else
                    {
                        // A member missing from the map keeps its old values; the miss is logged
                        // rather than thrown.
                        _logger.LogError(_tag,
                            "FillUsersStatusHeadIcon: cant find user data with iri: " + user.Iri +
                            " in newUserRelateMap.");
                    }
                }
            }
        }

        /// <summary>
        /// helper, to get user relationship 
        /// </summary>
        /// <param name="session"></param>
        /// <param name="users"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        public async UniTask<IEnumerable<UserRelationship>> GetUsersRelationships(FriendGraphSession session,
            IEnumerable<IUser> users, string service = null)
        {
            // The result list keeps the input's order and length, one clone for each input user.
            List<UserRelationship> userRelationships = new List<UserRelationship>();

            foreach (var cloneData in users)
            {
                var d = cloneData;
                // The JSON round trip creates an independent UserRelationship. Fields that
                // UserRelationship lacks are dropped, and fields the source lacks stay at their
                // defaults.
                var jsonString = JsonUtility.ToJson(d, true);
                UserRelationship userData = new UserRelationship();
                JsonUtility.FromJsonOverwrite(jsonString, userData);
                userRelationships.Add(userData);
            }

            // Status is filled first, then head icons, then online info if a service was given.
            // The status step skips its request when nothing is missing, while the icon step
            // always sends its avatar request.
            await FillUserStatus(session, userRelationships);
            await FillHeadIconDataUrl(session, userRelationships);

            if (service != null)
            {
                await this.FillUserOnlineInfos(session, userRelationships, service);
            }

            return userRelationships;
        }

        public async UniTask<IFriendGroupInfo> CreateFriendGroup(FriendGraphSession session, string name,
            string[] memberIris, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/category";
            // The constructor order is name, service, member Iris, which differs from this
            // method's parameter order.
            CreateFriendGroupReq<string, string, string[]> req =
                new CreateFriendGroupReq<string, string, string[]>(name, service, memberIris);
            return await PostJsonRequestWithResponse<FriendGroupInfo>(session, api, req, new FriendGroupInfo());
        }

        public async UniTask<IFriendGroupInfo> GetFriendGroup(FriendGraphSession session, string groupID,
            string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/category";

            // Both the category id and the service travel in the query string of the GET.
            var query = new Dictionary<string, string>
            {
                { "categoryId", groupID },
                { "service", service }
            };
            string result = await GetJsonRequest(session, api, query);

            FriendGroupInfo res = new FriendGroupInfo();
            JsonUtility.FromJsonOverwrite(result, res);
            return res;
        }

        public async UniTask<IDatas<IFriendGroup>> GetFriendGroupList(FriendGraphSession session)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/categories";
            string result = await GetJsonRequest(session, api);

            // The reply is read into a DataContainer of FriendGroup exposed as IFriendGroup.
            DataContainer<FriendGroup, IFriendGroup> res = new DataContainer<FriendGroup, IFriendGroup>();
            JsonUtility.FromJsonOverwrite(result, res);
            return res;
        }

        public async UniTask<IGroupChatMemberResponse> AddFriendGroupMembers(FriendGraphSession session,
            string groupID, string[] memberIris)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/category/member";
            // Adding members returns the GroupChatMemberResponse type that the group-chat member
            // calls also use.
            UpdateFriendGroupMembersReq<string, string[]> req =
                new UpdateFriendGroupMembersReq<string, string[]>(groupID, memberIris);
            return await PostJsonRequestWithResponse<GroupChatMemberResponse>(session, api, req,
                new GroupChatMemberResponse());
        }

        public async UniTask<IGroupChatMemberResponse> RemoveFriendGroupMembers(FriendGraphSession session,
            string groupID, string[] memberIris)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/category/member/remove";
            // Removal goes through RemoveFriendGroupMembersImp with this remove endpoint.
            return await RemoveFriendGroupMembersImp(session, groupID, memberIris, api);
        }

        public async UniTask<IFriendGroupInfo> RenameFriendGroup(FriendGraphSession session, string groupID,
            string name, string service)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/category";
            // The constructor order is group id, name, service. The request is serialized to a
            // string first, because PatchJsonRequest is called with a body string.
            PatchUpdateFriendGroupReq<string, string, string> req =
                new PatchUpdateFriendGroupReq<string, string, string>(groupID, name, service);
            string reqJson = JsonConvert.SerializeObject(req, Formatting.Indented);
            var respString = await PatchJsonRequest(session, url, reqJson, response: true);
            FriendGroupInfo res = new FriendGroupInfo();
            JsonUtility.FromJsonOverwrite(respString, res);
            return res;
        }

        public async UniTask RemoveFriendGroup(FriendGraphSession session, string groupID)
        {
            // The category id is placed in the URL text here, not passed through a query
            // dictionary as in GetFriendGroup, and no service is sent.
            string api = $"{HostNameCommunity}/api/community-service/v1/category?categoryId={groupID}";
            await DeleteJsonRequest(session, api);
        }

        public async UniTask<IDatas<IFriendGroup>> SearchFriendGroup(FriendGraphSession session, string keyword,
            string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/category";
            // The keyword comes first in the request and the service second.
            SearchFriendGroupsReq<string, string> req = new SearchFriendGroupsReq<string, string>(keyword, service);
            return await PostJsonRequestWithResponse<DataContainer<FriendGroup, IFriendGroup>>(session, api, req,
                new DataContainer<FriendGroup, IFriendGroup>());
        }

        public async UniTask<IDatas<IGroupChatInfo>> GetGroupChatsListWithSameMembers(FriendGraphSession session, string friendGroupID)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/category/check";
            // Checks group chats by friend-group (category) id; the overload below checks by a
            // list of user Iris against a different endpoint.
            GetGroupChatsListReqWithCategory<string> req = new GetGroupChatsListReqWithCategory<string>(friendGroupID);
            return await PostJsonRequestWithResponse<DataContainer<GroupChatInfo, IGroupChatInfo>>(session, api, req,
                new DataContainer<GroupChatInfo, IGroupChatInfo>());
        }

        public async UniTask<IDatas<IGroupChatInfo>> GetGroupChatsListWithSameMembers(FriendGraphSession session,
            string[] userIris)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/group/check";
            GetGroupChatsListReq<string[]> req = new GetGroupChatsListReq<string[]>(userIris);
            return await PostJsonRequestWithResponse<DataContainer<GroupChatInfo, IGroupChatInfo>>(session, api, req,
                new DataContainer<GroupChatInfo, IGroupChatInfo>());
        }

        public async UniTask AddFavoriteFriend(FriendGraphSession session, string friendIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/friend/favorite";
            // The favorite endpoints reuse the one-field SendFriendRequest body carrying the
            // friend's Iri.
            SendFriendRequest<string> req = new SendFriendRequest<string>(friendIri);
            await PostJsonRequest(session, url, req);
        }

        public async UniTask RemoveFavoriteFriend(FriendGraphSession session, string friendIri)
        {
            string url = $"{HostNameCommunity}/api/community-service/v1/friend/unfavorite";
            SendFriendRequest<string> req = new SendFriendRequest<string>(friendIri);
            await PostJsonRequest(session, url, req);
        }

        public async UniTask<IDatas<IUserOnLineInfoStatus>> GetFavoriteFriendsList(FriendGraphSession session,
            string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/friend/favorites";

            // service is the only query parameter, and the favorites are returned without
            // enrichment.
            var query = new Dictionary<string, string> {{"service", service}};
            string result = await GetJsonRequest(session, api, query);

            DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus> res =
                new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>();
            JsonUtility.FromJsonOverwrite(result, res);
            return res;
        }

        public async UniTask<IDatas<IUserOnLineInfoStatus>> SearchFavoriteFriends(FriendGraphSession session,
            string keyword, string onlineStatus, string service)
        {
            string api = $"{HostNameCommunity}/api/community-service/v1/search/friend/favorite";
            // onlineStatus is sent as a filter together with the keyword and service, in the order
            // keyword, status, service.
            SearchFavoriteFriendsReq<string, string, string> req =
                new SearchFavoriteFriendsReq<string, string, string>(keyword, onlineStatus, service);
            return await PostJsonRequestWithResponse<DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>>(
                session, api, req,
                new DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus>());
        }
    }
}
