// Stand-in for the community service (the friend graph backend): accounts, friends, friend requests, chats and notes in memory, over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FriendGraphService;

/// <summary>
/// A local community service. The client's host is <see cref="Host"/> ("127.0.0.1:port", plain http and ws).
/// Requests carry the account's token in the "AuthKey" header; the account's notification sockets get the service's pushes
/// (friend requests, new friends, notes).
/// </summary>
public sealed class CommunityServer : IDisposable
{
    const string Api = "/api/community-service/v1";
    const string BusinessApi = "/api/community-business";   // the business community: the same service for an organisation's members
    const string AvatarsPath = "/api/user-profile-sync/v1/avatars/get";
    const string Friend = "FRIEND", Favorite = "FAVORITE", None = "NONE", SendRequest = "SEND_REQUEST", ReceiveRequest = "RECEIVE_REQUEST";
    const string PrivateChat = "PRIVATE_CHAT", GroupChat = "GROUP_CHAT";
    const string Online = "ONLINE", Offline = "OFFLINE";
    static readonly TimeSpan HeartbeatLifetime = TimeSpan.FromSeconds(60);

    sealed class Account
    {
        public string Id, Token, Name, PreferredUsername, Summary = "", OrgId;
        public bool Searchable = true, ShowOnlineStatus = true, ShowOnlineLocation = true, ListFriend = true, MessageNotification = true, UploadAccept, IsUsed;
        public string OnlineStatus = Offline, OnlineLocation = "", OnlineLocationUrl = "";
        public DateTime LastHeartbeat;
    }

    sealed class Note
    {
        public string Iri, SenderId, Content;
        public long Time;
    }

    sealed class Chat
    {
        public string Iri, Type, Name = "", Summary = "";
        public readonly List<string> Members = new List<string>();
        public readonly List<Note> Notes = new List<Note>();
        public readonly Dictionary<string, int> ReadUpTo = new Dictionary<string, int>();   // account -> index of the last note read
        public readonly HashSet<string> HiddenFor = new HashSet<string>();
        public readonly HashSet<string> MutedFor = new HashSet<string>();
    }

    sealed class HttpError : Exception
    {
        public readonly int Status;
        public readonly string Code;
        public HttpError(int status, string code, string message) : base(message) { Status = status; Code = code; }
    }

    readonly object _lock = new object();
    readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
    readonly Dictionary<(string, string), long> _friends = new Dictionary<(string, string), long>();          // (lower id, higher id) -> since
    readonly Dictionary<(string from, string to), long> _requests = new Dictionary<(string, string), long>();
    readonly HashSet<(string owner, string target)> _favorites = new HashSet<(string, string)>();
    readonly Dictionary<(string owner, string target), string> _nickNames = new Dictionary<(string, string), string>();
    readonly Dictionary<string, Chat> _chats = new Dictionary<string, Chat>();
    readonly Dictionary<string, (string Owner, string Name, List<string> Members)> _groups = new Dictionary<string, (string, string, List<string>)>();
    readonly List<WebSocket> _sockets = new List<WebSocket>();
    readonly Dictionary<WebSocket, string> _socketAccounts = new Dictionary<WebSocket, string>();
    readonly List<(string Account, string Message)> _outbox = new List<(string, string)>();   // pushes of the request in hand
    readonly CancellationTokenSource _stop = new CancellationTokenSource();
    HttpListener _listener;
    long _clock;
    bool _business;   // the request in hand came to the business community

    public int Port { get; private set; }
    /// <summary>Host name and port, as the client's host setting takes it.</summary>
    public string Host => "127.0.0.1:" + Port;
    /// <summary>Number of notification sockets open now.</summary>
    public int OpenSockets { get { lock (_lock) return _sockets.Count(s => s.State == WebSocketState.Open); } }

    /// <summary>Register an account of the platform: its id, the token its client signs in with, and its display name.</summary>
    public void AddAccount(string accountId, string token, string name)
    {
        lock (_lock)
        {
            _accounts[accountId] = new Account { Id = accountId, Token = token, Name = name, PreferredUsername = accountId };
        }
    }

    /// <summary>Make an account a member of an organisation (its business community).</summary>
    public void SetOrg(string accountId, string orgId)
    {
        lock (_lock) _accounts[accountId].OrgId = orgId;
    }

    /// <summary>The iri the service gives an account.</summary>
    public string IriOf(string accountId) => $"http://{Host}{Api}/users/{accountId}";

    public void Start()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException) when (attempt < 5)
            {
                listener.Close();
                continue;
            }
            _listener = listener;
            Port = port;
            break;
        }
        Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        if (_listener == null) return;
        _stop.Cancel();
        WebSocket[] sockets;
        lock (_lock) sockets = _sockets.ToArray();
        foreach (var socket in sockets)
        {
            try
            {
                if (socket.State == WebSocketState.Open)
                    socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "service stopping", CancellationToken.None).Wait(2000);
            }
            catch (Exception) { }
        }
        try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
        _listener = null;
    }

    async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(context));
        }
    }

    async Task Serve(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath.TrimEnd('/');
        if (request.IsWebSocketRequest)
        {
            await ServeSocket(context, path).ConfigureAwait(false);
            return;
        }

        int status = 200;
        string answer;
        var pushes = new List<(WebSocket Socket, string Message)>();
        try
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            JObject json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            lock (_lock)
            {
                answer = Handle(request.HttpMethod, path, request, json);
                pushes = _outbox.SelectMany(p => _socketAccounts.Where(a => a.Value == p.Account).Select(a => (a.Key, p.Message))).ToList();
            }
        }
        catch (HttpError e)
        {
            status = e.Status;
            answer = new JObject { ["Msg"] = e.Message, ["Code"] = e.Code }.ToString(Formatting.None);
        }
        catch (JsonException e)
        {
            status = 400;
            answer = new JObject { ["Msg"] = e.Message, ["Code"] = "40001" }.ToString(Formatting.None);
        }
        finally
        {
            lock (_lock) _outbox.Clear();
        }
        foreach (var (socket, message) in pushes)
        {
            try
            {
                lock (socket) socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait(2000);
            }
            catch (Exception) { }
        }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            context.Response.Close();
        }
        catch (Exception) { }
    }

    async Task ServeSocket(HttpListenerContext context, string path)
    {
        string accountId = context.Request.QueryString["X-BRARIBEX-Account-Id"];
        if (path == BusinessApi + "/v2/ws")
        {
            string token = context.Request.QueryString["authkey"];
            lock (_lock) accountId = _accounts.Values.FirstOrDefault(a => a.Token == token)?.Id;
            path = Api + "/ws";
        }
        bool known;
        lock (_lock) known = accountId != null && _accounts.ContainsKey(accountId);
        if (path != Api + "/ws" || !known)
        {
            context.Response.StatusCode = 404;
            context.Response.Close();
            return;
        }
        WebSocket socket = (await context.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket;
        lock (_lock)
        {
            _sockets.Add(socket);
            _socketAccounts[socket] = accountId;
        }
        var buffer = new byte[4096];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), _stop.Token).ConfigureAwait(false);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                }
            }
        }
        catch (Exception) { }
        finally
        {
            lock (_lock)
            {
                _sockets.Remove(socket);
                _socketAccounts.Remove(socket);
            }
            socket.Dispose();
        }
    }

    // ---- requests

    string Handle(string method, string path, HttpListenerRequest request, JObject body)
    {
        if (path == AvatarsPath && method == "POST")
        {
            Caller(request);
            return Avatars(body);
        }
        _business = path.StartsWith(BusinessApi + "/v");
        if (_business) path = Api + path.Substring(path.IndexOf('/', BusinessApi.Length + 1));
        if (!path.StartsWith(Api + "/")) throw NotFound(path);
        string route = method + " " + path.Substring(Api.Length);

        if (route == "POST /user") return CreateUser(body);
        Account me = Caller(request);
        switch (route)
        {
            case "GET /user": return UserJson(me, me).ToString();
            case "PATCH /user":
                me.Name = Text(body, "name");
                return UserJson(me, me).ToString();
            case "DELETE /user": return DeleteUser(me);
            case "GET /isused": return new JObject { ["isused"] = me.IsUsed, ["userId"] = me.Id }.ToString();
            case "POST /isused":
                me.IsUsed = Flag(body, _business ? "isused" : "isUsed");
                return new JObject { ["isused"] = me.IsUsed, ["userId"] = me.Id }.ToString();
            case "POST /searchable": me.Searchable = Flag(body, "searchable"); return UserJson(me, me).ToString();
            case "POST /setting/friend": me.ListFriend = Flag(body, "listFriend"); return UserJson(me, me).ToString();
            case "POST /setting/message/notification": me.MessageNotification = Flag(body, "messageNotification"); return UserJson(me, me).ToString();
            case "POST /setting/upload": me.UploadAccept = Flag(body, "uploadAccept"); return UserJson(me, me).ToString();
            case "GET /setting/upload": return UserJson(me, me).ToString();
            case "POST /setting/location":
                me.ShowOnlineLocation = Flag(body, "showOnlineLocation");
                return new JObject { ["showOnlineLocation"] = me.ShowOnlineLocation }.ToString();
            case "POST /setting/status":
                me.ShowOnlineStatus = Flag(body, "showOnlineStatus");
                return new JObject { ["showOnlineStatus"] = me.ShowOnlineStatus }.ToString();

            case "POST /status/heartbeat":
                me.LastHeartbeat = DateTime.UtcNow;
                me.OnlineStatus = Online;
                if (string.IsNullOrEmpty(me.OnlineLocation)) me.OnlineLocation = "__UNKNOWN__";
                return OnlineJson(me, me).ToString();
            case "POST /status":
                me.OnlineStatus = Text(body, "onlineStatus") == Online ? Online : Offline;
                me.OnlineLocation = (string)body["onlineLocation"] ?? "";
                me.OnlineLocationUrl = (string)body["onlineLocationUrl"] ?? "";
                me.LastHeartbeat = default;
                return "{}";
            case "POST /status/list":
                return Container(Iris(body, "targets").Select(AccountOf).Where(u => u != null && IsFriend(me, u)).Select(u => OnlineJson(u, me))).ToString();
            case "POST /users/get":
                return Container(Iris(body, "userIris").Select(AccountOf).Where(u => u != null).Select(u => OnlineJson(u, me))).ToString();

            case "GET /friends": return Ranged(Friends(me).Select(u => UserJson(u, me)), request).ToString();
            case "GET /friend/receive-requests": return Ranged(Received(me).Select(u => UserJson(u, me)), request).ToString();
            case "GET /friend/send-requests": return Ranged(Sent(me).Select(u => UserJson(u, me)), request).ToString();
            case "POST /friend": return SendFriendRequest(me, Target(body, "targetIri"));
            case "DELETE /friend":
            {
                Account target = Target(body, "targetIri");
                if (!_friends.Remove(Pair(me, target))) throw new HttpError(400, "40027", "not a friend");
                _favorites.Remove((me.Id, target.Id));
                _favorites.Remove((target.Id, me.Id));
                return "{}";
            }
            case "POST /friend/send-request":
            {
                Account target = Target(body, "targetIri");
                if (Text(body, "verb") != "UNDO") throw new HttpError(400, "40013", "unknown verb");
                if (!_requests.Remove((me.Id, target.Id))) throw new HttpError(400, "40016", "no such sent request");
                return "{}";
            }
            case "POST /friend/receive-request":
            {
                Account from = Target(body, "targetUserIri");
                string action = Text(body, "action");
                if (action != "ACCEPT" && action != "REJECT") throw new HttpError(400, "40013", "unknown action");
                if (!_requests.Remove((from.Id, me.Id))) throw new HttpError(400, "40017", "no such received request");
                if (action == "ACCEPT")
                {
                    _friends[Pair(me, from)] = Now();
                    PushUsers(from, WsFriendList, me);
                    PushUsers(me, WsFriendList, from);
                }
                return "{}";
            }
            case "POST /friends/status/get":
                return Container(Iris(body, "userIris").Select(AccountOf).Where(u => u != null).Select(u => UserJson(u, me))).ToString();
            case "POST /friend/nickname":
            {
                Account friend = Target(body, "friendIri");
                if (!IsFriend(me, friend)) throw new HttpError(400, "40027", "not a friend");
                _nickNames[(me.Id, friend.Id)] = (string)body["nickName"] ?? "";
                return UserJson(friend, me).ToString();
            }
            case "POST /friend/favorite":
            case "POST /friend/unfavorite":
            {
                Account friend = Target(body, "targetIri");
                if (!IsFriend(me, friend)) throw new HttpError(400, "40027", "not a friend");
                if (route.EndsWith("/favorite")) _favorites.Add((me.Id, friend.Id));
                else _favorites.Remove((me.Id, friend.Id));
                return "{}";
            }
            case "POST /friend/mutual":
                return Container(Iris(body, "iris").Select(AccountOf).Where(u => u != null).Select(u =>
                {
                    JObject mutual = RangedFrom(Friends(me).Where(f => IsFriend(f, u)).Select(f => UserJson(f, me)), 0, 0);
                    mutual["userIri"] = IriOf(u.Id);
                    return mutual;
                })).ToString();
            case "GET /friend/favorites":
                return Container(Friends(me).Where(u => _favorites.Contains((me.Id, u.Id))).Select(u => OnlineJson(u, me))).ToString();

            case "POST /search/users":
                return Search(me, body, _accounts.Values.Where(u => u != me && u.Searchable && (!_business || u.OrgId == ((string)body["orgId"] ?? me.OrgId))));
            case "POST /org/members/get":
            {
                string org = Text(body, "orgId");
                if (me.OrgId != org) throw new HttpError(403, "40301", "not a member of the organisation");
                return RangedFrom(_accounts.Values.Where(u => u.OrgId == org).Select(u => UserJson(u, me)), Int(body, "from", 0), Int(body, "size", 50)).ToString();
            }
            case "POST /search/user/friends": return Search(me, body, Friends(me));
            case "POST /search/user/non-friends": return Search(me, body, _accounts.Values.Where(u => u != me && u.Searchable && !IsFriend(me, u)));
            case "POST /search/friend/receive-requests": return Search(me, body, Received(me));
            case "POST /search/friend/send-requests": return Search(me, body, Sent(me));

            case "GET /chats":
                return Ranged(ChatsOf(me).Where(c => !c.HiddenFor.Contains(me.Id) && (c.Type == GroupChat || c.Notes.Count > 0)).Select(c => ChatJson(c, me)), request).ToString();
            case "POST /chat/get": return ChatJson(ChatFor(me, Text(body, "targetActorIri"), create: true), me).ToString();
            case "POST /chat/note": return AddNote(me, body);
            case "POST /chat/notes/get": return NotesPage(me, body, null);
            case "POST /chat/notes/get/afterTargetNoteIri": return NotesPage(me, body, true);
            case "POST /chat/notes/get/beforeTargetNoteIri": return NotesPage(me, body, false);
            case "POST /chat/notes/read":
            {
                Chat chat = ChatFor(me, Text(body, "targetActorIri"), create: false);
                int index = chat.Notes.FindIndex(n => n.Iri == Text(body, "noteIri"));
                if (index < 0) throw new HttpError(404, "40011", "no such note");
                chat.ReadUpTo[me.Id] = Math.Max(index, chat.ReadUpTo.TryGetValue(me.Id, out int old) ? old : -1);
                return "{}";
            }
            case "POST /chat/hide": ChatFor(me, Text(body, "targetActorIri"), create: false).HiddenFor.Add(me.Id); return "{}";
            case "POST /chat/mute": ChatFor(me, Text(body, "targetActorIri"), create: false).MutedFor.Add(me.Id); return "{}";
            case "POST /chat/unmute": ChatFor(me, Text(body, "targetActorIri"), create: false).MutedFor.Remove(me.Id); return "{}";
            case "GET /chat/mute": return Ranged(ChatsOf(me).Where(c => c.MutedFor.Contains(me.Id)).Select(c => ChatJson(c, me)), request).ToString();

            case "POST /category":
            {
                string id = "category-" + Now();
                var members = Iris(body, "memberIris").Select(AccountOf).Where(u => u != null && IsFriend(me, u)).Select(u => u.Id).ToList();
                _groups[id] = (me.Id, Text(body, "name"), members);
                return FriendGroupJson(id, me, withMembers: true).ToString();
            }
            case "GET /category":
            {
                string id = request.QueryString["categoryId"];
                if (id == null || !_groups.TryGetValue(id, out var group) || group.Owner != me.Id) throw new HttpError(404, "40011", "no such category");
                return FriendGroupJson(id, me, withMembers: true).ToString();
            }
            case "GET /categories":
                return Container(_groups.Where(g => g.Value.Owner == me.Id).Select(g => FriendGroupJson(g.Key, me, withMembers: false))).ToString();

            case "POST /chat/group": return CreateGroup(me, body);
            case "PATCH /chat/group":
            {
                Chat chat = Group(me, Text(body, "targetActorIri"));
                if (body["name"] != null) chat.Name = (string)body["name"];
                if (body["summary"] != null) chat.Summary = (string)body["summary"];
                return ChatJson(chat, me).ToString();
            }
            case "POST /chat/group/members/get":
            {
                Chat chat = Group(me, Text(body, "targetActorIri"));
                return RangedFrom(chat.Members.Select(id => UserJson(_accounts[id], me)), Int(body, "from", 0), Int(body, "size", 50)).ToString();
            }
            case "POST /chat/group/members":
            case "DELETE /chat/group/members":
                return GroupMembers(me, Group(me, Text(body, "targetActorIri")), Iris(body, "memberIris"), add: method == "POST");
        }
        throw NotFound(path);
    }

    // ---- notifications over the account's sockets ({req: {kind, code}, res: {ok}, data}), sent once the request is answered

    const int WsFriendList = 1, WsFriendReceiveRequest = 2, WsFriendSendRequest = 3, WsNoteUpdate = 4;

    void Push(string accountId, int code, JObject data)
    {
        var message = new JObject
        {
            ["req"] = new JObject { ["id"] = Guid.NewGuid().ToString(), ["kind"] = 1, ["code"] = code },
            ["res"] = new JObject { ["ok"] = true, ["time"] = Now() },
            ["data"] = data,
        };
        _outbox.Add((accountId, message.ToString(Formatting.None)));
    }

    // A user added to one of the account's lists (friends, received or sent requests).
    void PushUsers(Account to, int code, Account user) =>
        Push(to.Id, code, new JObject { ["verb"] = "ADD", ["objectUserList"] = new JArray(UserJson(user, to)) });

    static HttpError NotFound(string path) => new HttpError(404, "404", "no such path: " + path);

    Account Caller(HttpListenerRequest request)
    {
        string token = request.Headers["AuthKey"];
        if (string.IsNullOrEmpty(token)) throw new HttpError(401, "40041", "authkey not found");
        Account account = _accounts.Values.FirstOrDefault(a => a.Token == token);
        if (account == null) throw new HttpError(401, "40042", "authkey is not valid");
        return account;
    }

    string CreateUser(JObject body)
    {
        string id = (string)body["accountID"];
        if (id == null || !_accounts.TryGetValue(id, out Account account)) throw new HttpError(404, "40007", "user not found");
        account.Name = Text(body, "name");
        account.PreferredUsername = Text(body, "preferredUsername");
        account.Summary = (string)body["summary"] ?? "";
        if (body["searchable"] != null) account.Searchable = (bool)body["searchable"];
        if (body["showOnlineLocation"] != null) account.ShowOnlineLocation = (bool)body["showOnlineLocation"];
        if (body["showOnlineStatus"] != null) account.ShowOnlineStatus = (bool)body["showOnlineStatus"];
        return UserJson(account, account).ToString();
    }

    string DeleteUser(Account me)
    {
        foreach (var key in _friends.Keys.Where(k => k.Item1 == me.Id || k.Item2 == me.Id).ToList()) _friends.Remove(key);
        foreach (var key in _requests.Keys.Where(k => k.from == me.Id || k.to == me.Id).ToList()) _requests.Remove(key);
        foreach (var chat in _chats.Values) chat.Members.Remove(me.Id);
        _accounts.Remove(me.Id);
        return "true";
    }

    string SendFriendRequest(Account me, Account target)
    {
        if (target == me) throw new HttpError(400, "40009", "cannot befriend oneself");
        if (IsFriend(me, target)) throw new HttpError(400, "40015", "already friends");
        if (_requests.ContainsKey((me.Id, target.Id))) throw new HttpError(400, "40015", "request already sent");
        if (_requests.Remove((target.Id, me.Id)))
        {
            _friends[Pair(me, target)] = Now();
            PushUsers(target, WsFriendList, me);
            PushUsers(me, WsFriendList, target);
        }
        else
        {
            _requests[(me.Id, target.Id)] = Now();
            PushUsers(target, WsFriendReceiveRequest, me);
            PushUsers(me, WsFriendSendRequest, target);
        }
        return "{}";
    }

    string Search(Account me, JObject body, IEnumerable<Account> pool)
    {
        string keyword = ((string)body["keyword"] ?? "").Trim();
        var found = pool.Where(u => keyword.Length == 0
            || u.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
            || u.PreferredUsername.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
            || u.Id.Equals(keyword, StringComparison.OrdinalIgnoreCase));
        return RangedFrom(found.Select(u => UserJson(u, me)), Int(body, "from", 0), Int(body, "size", DefaultPageSize)).ToString();
    }

    string Avatars(JObject body)
    {
        // No avatar pictures are kept here: known accounts come back with empty picture urls.
        var ids = body["tellemexIds"] is JArray a ? a.Select(t => (string)t) : Enumerable.Empty<string>();
        var avatars = new JArray(ids.Where(id => id != null && _accounts.ContainsKey(id))
            .Select(id => new JObject { ["HeadIconDataUrl"] = "", ["SnapshotDataUrl"] = "", ["TellemexId"] = id }));
        return new JObject { ["data"] = new JObject { ["Avatars"] = avatars }, ["error"] = "", ["version"] = "1" }.ToString();
    }

    // ---- chats

    IEnumerable<Chat> ChatsOf(Account me) =>
        _chats.Values.Where(c => c.Members.Contains(me.Id)).OrderByDescending(c => c.Notes.Count > 0 ? c.Notes[^1].Time : 0);

    string PrivateChatIri(Account a, Account b)
    {
        var pair = Pair(a, b);
        return $"http://{Host}{Api}/chats/{pair.Item1}-{pair.Item2}";
    }

    /// <summary>The chat a target iri names for me: a user's iri is our private chat, a group's iri that group.</summary>
    Chat ChatFor(Account me, string targetIri, bool create)
    {
        Account other = AccountOf(targetIri);
        if (other != null)
        {
            if (other == me) throw new HttpError(400, "40009", "cannot chat with oneself");
            string iri = PrivateChatIri(me, other);
            if (!_chats.TryGetValue(iri, out Chat chat))
            {
                if (!create) throw new HttpError(404, "40011", "no such chat");
                chat = new Chat { Iri = iri, Type = PrivateChat };
                chat.Members.Add(me.Id);
                chat.Members.Add(other.Id);
                _chats[iri] = chat;
            }
            return chat;
        }
        if (targetIri != null && _chats.TryGetValue(targetIri, out Chat group) && group.Members.Contains(me.Id)) return group;
        throw new HttpError(404, "40011", "no such chat: " + targetIri);
    }

    Chat Group(Account me, string iri)
    {
        Chat chat = ChatFor(me, iri, create: false);
        if (chat.Type != GroupChat) throw new HttpError(400, "40012", "not a group chat");
        return chat;
    }

    string AddNote(Account me, JObject body)
    {
        string content = Text(body, "content");
        string target = Text(body, "targetActorIri");
        Account other = AccountOf(target);
        if (other != null && !(_business ? other.OrgId == me.OrgId : IsFriend(me, other))) throw new HttpError(400, "40027", "target is not a friend");
        Chat chat = ChatFor(me, target, create: true);
        var note = new Note { Iri = $"http://{Host}{Api}/notes/{Guid.NewGuid():N}", SenderId = me.Id, Content = content, Time = Now() };
        chat.Notes.Add(note);
        chat.ReadUpTo[me.Id] = chat.Notes.Count - 1;
        chat.HiddenFor.Clear();
        foreach (string member in chat.Members.Where(m => m != me.Id && _accounts.ContainsKey(m)))
        {
            Push(member, WsNoteUpdate, new JObject
            {
                ["verb"] = "ADD",
                ["targetActorIri"] = chat.Type == PrivateChat ? IriOf(me.Id) : chat.Iri,
                ["note"] = NoteJson(chat, note, _accounts[member]),
            });
        }
        return NoteJson(chat, note, me).ToString();
    }

    string NotesPage(Account me, JObject body, bool? after)
    {
        Chat chat = ChatFor(me, Text(body, "targetActorIri"), create: true);
        IEnumerable<Note> notes = chat.Notes;
        if (after.HasValue)
        {
            int index = chat.Notes.FindIndex(n => n.Iri == Text(body, "noteIri"));
            if (index < 0) throw new HttpError(404, "40011", "no such note");
            notes = after.Value ? chat.Notes.Skip(index) : chat.Notes.Take(index);
        }
        // newest first
        return RangedFrom(notes.Reverse().Select(n => NoteJson(chat, n, me)), Int(body, "from", 0), Int(body, "size", DefaultPageSize)).ToString();
    }

    string CreateGroup(Account me, JObject body)
    {
        var chat = new Chat { Iri = $"http://{Host}{Api}/groups/{Guid.NewGuid():N}", Type = GroupChat, Name = (string)body["name"] ?? "", Summary = (string)body["summary"] ?? "" };
        chat.Members.Add(me.Id);
        foreach (Account member in Iris(body, _business ? "iriList" : "memberIris").Select(AccountOf))
        {
            if (member == null) throw new HttpError(404, "40011", "no such user");
            if (!chat.Members.Contains(member.Id)) chat.Members.Add(member.Id);
        }
        _chats[chat.Iri] = chat;
        return ChatJson(chat, me).ToString();
    }

    string GroupMembers(Account me, Chat chat, IEnumerable<string> iris, bool add)
    {
        var success = new JArray();
        var duplicate = new JArray();
        var fail = new JArray();
        foreach (string iri in iris)
        {
            Account user = AccountOf(iri);
            if (user == null) fail.Add(iri);
            else if (add && chat.Members.Contains(user.Id) || !add && !chat.Members.Contains(user.Id)) duplicate.Add(iri);
            else
            {
                if (add) chat.Members.Add(user.Id);
                else chat.Members.Remove(user.Id);
                success.Add(iri);
            }
        }
        return new JObject { ["success"] = success, ["duplicate"] = duplicate, ["fail"] = fail }.ToString();
    }

    // ---- answers

    JObject UserJson(Account u, Account viewer)
    {
        string status = None;
        long since = 0;
        if (u != viewer)
        {
            if (_friends.TryGetValue(Pair(u, viewer), out since)) status = _favorites.Contains((viewer.Id, u.Id)) ? Favorite : Friend;
            else if (_requests.TryGetValue((viewer.Id, u.Id), out since)) status = SendRequest;
            else if (_requests.TryGetValue((u.Id, viewer.Id), out since)) status = ReceiveRequest;
        }
        JObject json = OnlineJson(u, viewer);
        json["isused"] = u.IsUsed;
        json["uploadAccept"] = u.UploadAccept;
        json["searchable"] = u.Searchable;
        json["listFriend"] = u.ListFriend;
        json["messageNotification"] = u.MessageNotification;
        json["showOnlineLocation"] = u.ShowOnlineLocation;
        json["showOnlineStatus"] = u.ShowOnlineStatus;
        json["summary"] = u.Summary;
        json["userId"] = u.Id;
        json["orgIds"] = u.OrgId == null ? new JArray() : new JArray(u.OrgId);
        json["createTime"] = since;
        json["headIconDataUrl"] = "";
        json["snapshotDataUrl"] = "";
        json["status"] = status;
        json["favorite"] = status == Favorite;
        return json;
    }

    JObject InfoJson(Account u, Account viewer) => new JObject
    {
        ["name"] = u.Name,
        ["domainName"] = Host,
        ["preferredUsername"] = u.PreferredUsername,
        ["userIri"] = IriOf(u.Id),
        ["nickName"] = viewer != null && _nickNames.TryGetValue((viewer.Id, u.Id), out string nick) ? nick : "",
    };

    // Online status and location are shown to oneself and to friends, as far as the user allows.
    JObject OnlineJson(Account u, Account viewer)
    {
        JObject json = InfoJson(u, viewer);
        bool visible = u == viewer || IsFriend(u, viewer);
        bool online = u.OnlineStatus == Online && (u.LastHeartbeat == default || DateTime.UtcNow - u.LastHeartbeat < HeartbeatLifetime);
        json["onlineStatus"] = visible && (u.ShowOnlineStatus || u == viewer) ? (online ? Online : Offline) : null;
        json["onlineLocation"] = visible && online && (u.ShowOnlineLocation || u == viewer) ? u.OnlineLocation : null;
        json["onlineLocationUrl"] = visible && online && (u.ShowOnlineLocation || u == viewer) ? u.OnlineLocationUrl : null;
        return json;
    }

    JObject ChatJson(Chat chat, Account viewer)
    {
        Account other = chat.Type == PrivateChat ? _accounts.GetValueOrDefault(chat.Members.First(id => id != viewer.Id)) : null;
        var members = chat.Members.Where(id => chat.Type == GroupChat || id != viewer.Id).Where(_accounts.ContainsKey).Select(id => UserJson(_accounts[id], viewer));
        int read = chat.ReadUpTo.TryGetValue(viewer.Id, out int r) ? r : -1;
        var json = new JObject
        {
            ["member"] = RangedFrom(members, 0, int.MaxValue),
            ["name"] = other != null ? other.Name : chat.Name,
            ["summary"] = chat.Summary,
            ["type"] = chat.Type,
            ["actorIri"] = other != null ? IriOf(other.Id) : chat.Iri,
            ["readStatus"] = new JObject
            {
                ["unreadCount"] = chat.Notes.Skip(read + 1).Count(n => n.SenderId != viewer.Id),
                ["lastNoteIri"] = read >= 0 ? chat.Notes[read].Iri : "",
            },
        };
        if (chat.Notes.Count > 0) json["note"] = NoteJson(chat, chat.Notes[^1], viewer);
        return json;
    }

    JObject NoteJson(Chat chat, Note note, Account viewer)
    {
        int index = chat.Notes.IndexOf(note);
        Account sender = _accounts.GetValueOrDefault(note.SenderId);
        JObject receiver;
        if (chat.Type == PrivateChat)
        {
            string receiverId = chat.Members.First(id => id != note.SenderId);
            receiver = _accounts.TryGetValue(receiverId, out Account r) ? InfoJson(r, viewer) : new JObject();
        }
        else
        {
            receiver = new JObject { ["name"] = chat.Name, ["domainName"] = Host, ["preferredUsername"] = "", ["userIri"] = chat.Iri, ["nickName"] = "" };
        }
        return new JObject
        {
            ["content"] = note.Content,
            ["noteIri"] = note.Iri,
            ["createTime"] = note.Time,
            ["sender"] = sender != null ? InfoJson(sender, viewer) : new JObject(),
            ["receiver"] = receiver,
            ["readNum"] = chat.Members.Count(id => id != note.SenderId && chat.ReadUpTo.TryGetValue(id, out int read) && read >= index),
            ["files"] = new JArray(),
        };
    }

    // A friend group: its members as user infos, or as their iris in a list of groups.
    JObject FriendGroupJson(string id, Account me, bool withMembers)
    {
        var group = _groups[id];
        var members = group.Members.Select(m => _accounts.GetValueOrDefault(m)).Where(u => u != null);
        return new JObject
        {
            ["categoryId"] = id,
            ["name"] = group.Name,
            ["membersNum"] = group.Members.Count,
            ["members"] = withMembers ? new JArray(members.Select(u => OnlineJson(u, me))) : new JArray(members.Select(u => IriOf(u.Id))),
        };
    }

    static JObject Container(IEnumerable<JObject> items) => new JObject { ["data"] = new JArray(items) };

    const int DefaultPageSize = 20;

    static JObject RangedFrom(IEnumerable<JObject> items, int from, int size)
    {
        var all = items.ToList();
        from = Math.Max(0, from);
        size = size > 0 ? size : DefaultPageSize;
        var page = all.Skip(from).Take(size).ToList();
        // the page size asked for (the client reads on while from + size <= total)
        return new JObject { ["data"] = new JArray(page), ["total"] = all.Count, ["from"] = from, ["size"] = size };
    }

    static JObject Ranged(IEnumerable<JObject> items, HttpListenerRequest request)
    {
        int from = int.TryParse(request.QueryString["from"], out int f) ? f : 0;
        int size = int.TryParse(request.QueryString["size"], out int s) ? s : DefaultPageSize;
        return RangedFrom(items, from, size);
    }

    // ---- state helpers

    long Now()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        _clock = Math.Max(now, _clock + 1);
        return _clock;
    }

    static (string, string) Pair(Account a, Account b) => string.CompareOrdinal(a.Id, b.Id) < 0 ? (a.Id, b.Id) : (b.Id, a.Id);

    bool IsFriend(Account a, Account b) => a != b && _friends.ContainsKey(Pair(a, b));

    IEnumerable<Account> Friends(Account me) =>
        _friends.Where(f => f.Key.Item1 == me.Id || f.Key.Item2 == me.Id).OrderBy(f => f.Value)
            .Select(f => _accounts.GetValueOrDefault(f.Key.Item1 == me.Id ? f.Key.Item2 : f.Key.Item1)).Where(u => u != null);

    IEnumerable<Account> Received(Account me) =>
        _requests.Where(r => r.Key.to == me.Id).OrderByDescending(r => r.Value).Select(r => _accounts.GetValueOrDefault(r.Key.from)).Where(u => u != null);

    IEnumerable<Account> Sent(Account me) =>
        _requests.Where(r => r.Key.from == me.Id).OrderByDescending(r => r.Value).Select(r => _accounts.GetValueOrDefault(r.Key.to)).Where(u => u != null);

    /// <summary>The account a user iri names (the iri's last segment under /users/), or null.</summary>
    Account AccountOf(string iri)
    {
        if (string.IsNullOrEmpty(iri)) return null;
        // the community's iri, or the business community's (host/users/id)
        foreach (string prefix in new[] { $"http://{Host}{Api}/users/", $"http://{Host}/users/" })
        {
            if (iri.StartsWith(prefix)) return _accounts.GetValueOrDefault(iri.Substring(prefix.Length));
        }
        return null;
    }

    Account Target(JObject body, string field)
    {
        Account account = AccountOf(Text(body, field));
        if (account == null) throw new HttpError(404, "40007", "user not found: " + (string)body[field]);
        return account;
    }

    static IEnumerable<string> Iris(JObject body, string field) =>
        body[field] is JArray array ? array.Select(t => (string)t).ToList() : throw new HttpError(400, "40001", field + " must be a list");

    static string Text(JObject body, string field)
    {
        string value = body[field]?.Type == JTokenType.String ? (string)body[field] : null;
        if (string.IsNullOrEmpty(value)) throw new HttpError(400, "40001", field + " is missing");
        return value;
    }

    static bool Flag(JObject body, string field) =>
        body[field]?.Type == JTokenType.Boolean ? (bool)body[field] : throw new HttpError(400, "40001", field + " must be true or false");

    static int Int(JObject body, string field, int fallback) => body[field]?.Type == JTokenType.Integer ? (int)body[field] : fallback;
}
