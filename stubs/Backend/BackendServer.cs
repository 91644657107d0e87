// Stand-in for the meeting backend (area selector, meeting rooms, bulletin, account, free usage, health and log shipper): a small HTTP server on 127.0.0.1 that answers from what it was given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend;

/// <summary>
/// The meeting backend on a free local port. A run or test starts it, calls <see cref="WriteServerConfig"/> with the
/// app's persistent data folder, and gives it the accounts and rooms it should know. Paths are the ones the app sends:
/// [BaseUrl]api/[service]/v[n]/[api] (the service prefix is not checked), the health check at [BaseUrl], the
/// device and role APIs at [BaseUrl]api/meetingentrance/v1/user/..., the admin console's user APIs at [BaseUrl]omc/user/..., and the log shipper's upload at [BaseUrl]upload.
/// Answers of the app's web request layer are {"data": ..., "error": null}; a failure has a non-null "error".
/// </summary>
public partial class BackendServer : IDisposable
{
    private readonly object gate = new object();
    private HttpListener listener;
    private Task loop;

    private readonly List<Account> accounts = new List<Account>();
    private readonly List<Room> rooms = new List<Room>();
    private readonly List<UploadedLog> uploadedLogs = new List<UploadedLog>();
    private readonly List<RequestRecord> requests = new List<RequestRecord>();
    private readonly List<JObject> roomScenes = new List<JObject>();
    private readonly List<JObject> serverAreas = new List<JObject>();
    private readonly List<JObject> monitorCriteria = new List<JObject>();
    private readonly List<JObject> signageObjects = new List<JObject>();

    private string serverVersion = "0.0";
    private string clientLatestVersion = "0.0";
    private string metaServerVersion = "0.0";
    private string metaClientVersion = "0.0";
    private JObject maintenance = new JObject { ["title"] = "", ["content"] = "", ["startTime"] = 0L, ["endTime"] = 0L };
    private bool healthy = true;
    private string roomKey = "0123456789abcdef0123456789abcdef";
    private string roomIv = "0123456789abcdef";
    private long nextRoomNumber = 100000001;
    private long nextId = 1;

    public string BaseUrl { get; private set; }

    /// <summary>The login server URL the config points at (the app's LoginServerUrl).</summary>
    public string LoginServerUrl => BaseUrl + "api/meetingareaselector/v1/";

    /// <summary>Where the account's user/role and user/device APIs are served (the app's user API domain).</summary>
    public string UserApiDomain => BaseUrl;

    /// <summary>Where the log shipper's "upload" is served.</summary>
    public string LogShipperUrl => BaseUrl;

    public string Start()
    {
        if (listener != null) return BaseUrl;
        for (int attempt = 0; ; attempt++)
        {
            int port = FreePort();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try
            {
                l.Start();
            }
            catch (HttpListenerException) when (attempt < 5)
            {
                l.Close();
                continue;
            }
            listener = l;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            break;
        }
        loop = Task.Run(ListenLoop);
        Community.Start();
        return BaseUrl;
    }

    public void Dispose()
    {
        var l = listener;
        listener = null;
        if (l != null)
        {
            try { l.Stop(); } catch (ObjectDisposedException) { }
            l.Close();
        }
        try { loop?.Wait(2000); } catch (AggregateException) { }
        Community.Dispose();
    }

    /// <summary>Writes ServerLocationConfig.txt into the folder, every URL of the "local" set pointing at this server.</summary>
    public string WriteServerConfig(string folder)
    {
        if (BaseUrl == null) throw new InvalidOperationException("Start the server first.");
        Directory.CreateDirectory(folder);
        var set = new JObject
        {
            ["location"] = "local",
            ["loginServerUrl"] = LoginServerUrl,
            ["accessAvatarDataUrl"] = LoginServerUrl,
            ["cloudStorageStatusUrl"] = LoginServerUrl,
            ["meetingareaselectorUrl"] = BaseUrl,
            ["customSceneUrl"] = BaseUrl + "api/customscene/v1/",
            ["proxyUrl"] = BaseUrl + "api/vrmeetingproxy/v1/",
            ["omcUrl"] = BaseUrl + "omc/",
            ["photonServer"] = "",
            ["omcEnterPublicSpaceUrlPrefix"] = BaseUrl + "omc/",
            ["logShipperUrl"] = LogShipperUrl,
            ["communityServiceUrl"] = "http://" + Community.Host + "/",
            ["aiNpcUrl"] = BaseUrl + "api/ai-npc/v1/chat/completions",
            ["speechToTextUrl"] = BaseUrl + "api/speech/v1/speech:recognize",
            ["naturalLanguageUrl"] = BaseUrl + "api/language/v1/documents:analyzeSentiment",
        };
        var config = new JObject { ["active"] = "local", ["serverSets"] = new JArray(set) };
        string path = Path.Combine(folder, "ServerLocationConfig.txt");
        File.WriteAllText(path, config.ToString(Formatting.Indented));
        return path;
    }

    #region What the backend is given

    /// <summary>Adds an account that signs in with the token (sent as the AuthKey header). Paid type Free.</summary>
    public Account AddAccount(string accountId, string token, string name = null)
    {
        lock (gate)
        {
            var account = new Account { Id = accountId, Token = token, Name = name ?? accountId };
            accounts.RemoveAll(a => a.Id == accountId);
            accounts.Add(account);
            Community.AddAccount(accountId, token, account.Name);
            return account;
        }
    }

    public Account GetAccount(string accountId)
    {
        lock (gate) return accounts.FirstOrDefault(a => a.Id == accountId);
    }

    /// <summary>Sets the account's role: "free", "lite", "personal", "enterprise" or "xr-suite".</summary>
    public void SetPaidType(string accountId, string paidType)
    {
        lock (gate) Need(accountId).PaidType = paidType;
    }

    /// <summary>The account signs in again elsewhere: the old token gets 401 (multiple login), the new one works.</summary>
    public void SignInElsewhere(string accountId, string newToken)
    {
        lock (gate)
        {
            var account = Need(accountId);
            account.OldTokens.Add(account.Token);
            account.Token = newToken;
        }
    }

    /// <summary>The server version (meetingarea/getserverversion and getserverandlatestclientversions), "major.minor".</summary>
    public void SetServerVersion(string server, string clientLatest = null)
    {
        lock (gate)
        {
            serverVersion = server;
            clientLatestVersion = clientLatest ?? server;
        }
    }

    /// <summary>The bulletin's version meta info: the lowest allowed client version and the recommended one.</summary>
    public void SetVersionMetaInfo(string server, string client)
    {
        lock (gate)
        {
            metaServerVersion = server;
            metaClientVersion = client;
        }
    }

    /// <summary>A maintenance notice (times in Unix seconds); the app shows it while now is inside the window.</summary>
    public void SetMaintenance(string title, string content, long startTime, long endTime)
    {
        lock (gate) maintenance = new JObject { ["title"] = title, ["content"] = content, ["startTime"] = startTime, ["endTime"] = endTime };
    }

    public void AddMonitorCriteria(string type, int slideWindowSize, float threshold, int samplingTime)
    {
        lock (gate) monitorCriteria.Add(new JObject { ["type"] = type, ["SlideWindowSize"] = slideWindowSize, ["Threshold"] = threshold, ["SamplingTime"] = samplingTime });
    }

    /// <summary>When false, the health check answers 503.</summary>
    public void SetHealthy(bool isHealthy)
    {
        lock (gate) healthy = isHealthy;
    }

    /// <summary>The AES key and IV (ASCII, 16/24/32 and 16 characters) the join answer gives for rooms without their own.</summary>
    public void SetRoomCipher(string key, string iv)
    {
        lock (gate)
        {
            roomKey = key;
            roomIv = iv;
        }
    }

    /// <summary>Adds a meeting room joined by its room ID and password (participant code); the host code makes the user host.</summary>
    public Room AddRoom(string roomId, string password, string creator = null, string hostCode = null, long startTime = 0, long endTime = 0,
        string description = "", string customScene = "", bool isPersonalOffice = false)
    {
        lock (gate)
        {
            var room = new Room
            {
                Id = nextId++,
                RoomId = roomId,
                Token = Guid.NewGuid().ToString("N"),
                Password = password,
                HostCode = hostCode,
                Creator = creator ?? "",
                OwnerName = creator != null ? (accounts.FirstOrDefault(a => a.Id == creator)?.Name ?? creator) : "",
                StartTime = startTime,
                EndTime = endTime,
                Description = description ?? "",
                CustomScene = customScene ?? "",
                IsPersonalOffice = isPersonalOffice,
            };
            rooms.Add(room);
            return room;
        }
    }

    public Room GetRoom(string roomId)
    {
        lock (gate) return rooms.FirstOrDefault(r => r.RoomId == roomId);
    }

    public IReadOnlyList<Room> Rooms
    {
        get { lock (gate) return rooms.ToList(); }
    }

    public void AddDevice(string accountId, string sn, string name, string type)
    {
        lock (gate)
        {
            string now = DateTime.UtcNow.ToString("o");
            Need(accountId).Devices.Add(new Device { SN = sn, Name = name, Type = type, CreatedAt = now, UpdatedAt = now });
        }
    }

    /// <summary>The account's saved data text (as a set request stores it); service "personalinfoinviverse" or "personalinfoinchurch".</summary>
    public void SetPersonalData(string accountId, string text, string service = "personalinfoinviverse")
    {
        lock (gate) Need(accountId).PersonalData[service] = text;
    }

    public string GetPersonalData(string accountId, string service = "personalinfoinviverse")
    {
        lock (gate) return Need(accountId).PersonalData.TryGetValue(service, out var text) ? text : null;
    }

    /// <summary>Free-user remaining usage in seconds.</summary>
    public void SetRemainingUsage(string accountId, int seconds)
    {
        lock (gate) Need(accountId).RemainingUsage = seconds;
    }

    public void SetBookingLimit(string accountId, int hours)
    {
        lock (gate) Need(accountId).BookingLimit = hours;
    }

    public Avatar AddAvatar(string accountId, long id, string data, int dataType = 0, bool current = true)
    {
        lock (gate)
        {
            var account = Need(accountId);
            var avatar = new Avatar { Id = id, Data = data, DataType = dataType, BinaryDataUrl = "", UpdateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            account.Avatars.RemoveAll(a => a.Id == id);
            account.Avatars.Add(avatar);
            if (current) account.CurrentAvatarId = id;
            return avatar;
        }
    }

    /// <summary>A scene that can be booked (areamapping's customScenes).</summary>
    public void AddRoomScene(string customSceneKey, string title, string description = "")
    {
        lock (gate) roomScenes.Add(new JObject { ["customSceneKey"] = customSceneKey, ["title"] = title, ["description"] = description });
    }

    /// <summary>A server area (areamapping's data) and the country codes it serves.</summary>
    public void AddServerArea(string area, string description, params string[] countryCodes)
    {
        lock (gate) serverAreas.Add(new JObject { ["area"] = area, ["description"] = description, ["countryCode"] = new JArray(countryCodes) });
    }

    public IReadOnlyList<UploadedLog> UploadedLogs
    {
        get { lock (gate) return uploadedLogs.ToList(); }
    }

    public IReadOnlyList<RequestRecord> Requests
    {
        get { lock (gate) return requests.ToList(); }
    }

    #endregion

    #region Serving

    private async Task ListenLoop()
    {
        while (true)
        {
            var l = listener;
            if (l == null || !l.IsListening) return;
            HttpListenerContext context;
            try
            {
                context = await l.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(context));
        }
    }

    private void Serve(HttpListenerContext context)
    {
        try
        {
            byte[] body;
            using (var ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var request = new Req(context.Request, body);
            Reply reply;
            lock (gate)
            {
                requests.Add(new RequestRecord
                {
                    Method = request.Method,
                    Path = request.Path,
                    Query = context.Request.Url.Query,
                    AuthKey = request.AuthKey,
                    Body = request.IsText ? request.Text : "(" + body.Length + " bytes)",
                });
                reply = Route(request);
            }
            byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Body ?? "");
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception ex)
        {
            try
            {
                context.Response.StatusCode = 500;
                byte[] bytes = Encoding.UTF8.GetBytes(Fail(ex.Message).Body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    private static readonly HashSet<string> AccountApis = new HashSet<string>
    {
        "user/role", "multiplelogincheck/checkvalidlogin",
        "personalinfoinviverse/getpersonaldata", "personalinfoinchurch/getpersonaldata",
        "personalinfoinviverse/setpersonaldata", "personalinfoinchurch/setpersonaldata",
        "freeuserusage/getuserremainginusage", "freeuserusage/consumeuserusage",
        "newgenavatar/getavatarlist", "newgenavatar/getcurrentavatarlist",
        "meetingarea/joinroom", "meetingarea/joinroombytoken", "meetingarea/leaveroom",
        "meeting", "meetingarea/getmeetingbytellemexid", "meetingarea/getmeetingbyinvitedtellemexid",
        "meetingarea/createrecurringmeeting", "meetingarea/createpersonalmeeting", "meetingarea/checktimeslot",
        "meetingarea/areamapping", "meetingarea/getpersonalofficelist",
        "meetingarea/addselfasinviteduserofmeetingroom", "meetingarea/removeselffrominviteduserofmeetingroom",
        "meetingarea/retrieveselfininviteduserofmeetingroom", "meetingarea/updateroomownername",
        "spacesignage/addsignageobject", "recorduseraction/recordagreetermofuse",
    };

    private static readonly Regex ServicePrefix = new Regex("^api/[^/]+/v[0-9]+/", RegexOptions.IgnoreCase);

    private Reply Route(Req q)
    {
        string api = ServicePrefix.Replace(q.Path, "");
        string key = api.ToLowerInvariant();

        if (key.StartsWith("user/device"))
        {
            return UserDevice(q, api);
        }
        if (key.StartsWith("omc/"))
        {
            return Omc(q, key.Substring(4).TrimEnd('/'));
        }

        switch (key)
        {
            // the health check and the log shipper
            case "health_vsync_meetingareaselector":
                return healthy ? Ok(new JValue("Healthy")) : new Reply(503, Fail("Service unavailable").Body);
            case "health/checkspeed":
                return healthy ? Ok(new JObject { ["areaKey"] = q.Json["areaKey"] }) : new Reply(503, Fail("Service unavailable").Body);
            case "upload":
                return UploadLog(q);

            // versions and bulletin
            case "meetingarea/getserverversion":
                return Ok(new JObject { ["serverVersion"] = serverVersion, ["clientLatestVersion"] = clientLatestVersion });
            case "meetingarea/getserverandlatestclientversions":
                return Raw(new JObject
                {
                    ["version"] = serverVersion,
                    ["data"] = new JObject { ["serverVersion"] = serverVersion, ["clientLatestVersion"] = clientLatestVersion },
                    ["error"] = null,
                });
            case "bulletin/getversionmetainfo":
                return Ok(new JObject { ["ServerVersion"] = metaServerVersion, ["ClinetVersion"] = metaClientVersion });
            case "bulletin/getmaintenancemetainfo":
                return Ok(maintenance.DeepClone());
            case "bulletin/getappmonitorcriteria":
                return Ok(new JObject { ["criteria"] = new JArray(monitorCriteria.Select(c => c.DeepClone())) });
        }

        // the routes of each area of the app, in their own files (BackendServer.<Area>.cs); null when not theirs
        Reply areaReply = RouteSignIn(q, key) ?? RouteAvatar(q, key) ?? RouteCommunicate(q, key) ?? RouteContent(q, key)
            ?? RouteMeeting(q, key) ?? RouteSettings(q, key) ?? RouteLocation(q, key) ?? RouteSpeech(q, key);
        if (areaReply != null)
        {
            return areaReply;
        }

        if (!AccountApis.Contains(key))
        {
            return new Reply(404, Fail("Not found: " + q.Path).Body);
        }

        // everything below needs a signed-in account
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }

        switch (key)
        {
            case "user/role":
                return Raw(new JObject { ["userId"] = account.Id, ["role"] = account.PaidType });
            case "multiplelogincheck/checkvalidlogin":
                return Ok(new JValue(true));
            case "recorduseraction/recordagreetermofuse":
                account.AgreedTermOfUse = true;
                return Ok(new JValue(true));

            case "personalinfoinviverse/getpersonaldata":
            case "personalinfoinchurch/getpersonaldata":
                return GetPersonalData(account, key.Substring(0, key.IndexOf('/')));
            case "personalinfoinviverse/setpersonaldata":
            case "personalinfoinchurch/setpersonaldata":
                return SetPersonalData(account, key.Substring(0, key.IndexOf('/')), q);

            case "freeuserusage/getuserremainginusage":
                return Ok(new JObject { ["remaingUsage"] = account.RemainingUsage });
            case "freeuserusage/consumeuserusage":
                account.RemainingUsage = Math.Max(0, account.RemainingUsage - ((int?)q.Json["consumeUsage"] ?? 0));
                return Ok(new JObject { ["remaingUsage"] = account.RemainingUsage });

            case "newgenavatar/getavatarlist":
            case "newgenavatar/getcurrentavatarlist":
                return Ok(AvatarList(account));

            case "meetingarea/joinroom":
                return JoinRoom(account, rooms.FirstOrDefault(r => r.RoomId == (string)q.Json["roomId"]), (string)q.Json["password"]);
            case "meetingarea/joinroombytoken":
                return JoinRoom(account, rooms.FirstOrDefault(r => r.Token == (string)q.Json["roomToken"]), (string)q.Json["password"]);
            case "meetingarea/leaveroom":
            {
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["token"]);
                if (room == null) return Fail("Invalid token");
                room.Present.Remove(account.Id);
                return Ok(new JValue(true));
            }

            case "meeting":
                return MeetingList(account, q);
            case "meetingarea/getmeetingbytellemexid":
                return Raw(new JArray(rooms.Where(r => r.Creator == account.Id).Select(MeetingJson)));
            case "meetingarea/getmeetingbyinvitedtellemexid":
                return Raw(new JArray(rooms.Where(r => r.Invited.Contains(account.Id)).Select(MeetingJson)));
            case "meetingarea/createrecurringmeeting":
                return BookMeeting(account, q);
            case "meetingarea/createpersonalmeeting":
                return BookPersonalSpace(account, q);
            case "meetingarea/checktimeslot":
                return CheckTimeSlot(account, q);
            case "meetingarea/areamapping":
                return Raw(new JObject
                {
                    ["customScenes"] = new JArray(roomScenes.Select(s => s.DeepClone())),
                    ["data"] = new JArray(serverAreas.Select(a => a.DeepClone())),
                });
            case "meetingarea/getpersonalofficelist":
            {
                // the user's own offices (the offices he was invited to are getmeetingbyinvitedtellemexid's)
                string area = (string)q.Json["areaKey"];
                return Raw(new JArray(rooms.Where(r => r.IsPersonalOffice && r.Creator == account.Id
                    && (string.IsNullOrEmpty(area) || r.AreaKey == area)).Select(MeetingJson)));
            }
            case "meetingarea/addselfasinviteduserofmeetingroom":
            {
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["token"]);
                if (room == null) return Fail("Invalid token");
                room.Invited.Add(account.Id);
                return Ok(MeetingJson(room));
            }
            case "meetingarea/removeselffrominviteduserofmeetingroom":
            {
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["token"]);
                if (room == null) return Fail("Invalid token");
                room.Invited.Remove(account.Id);
                return Ok(new JValue(true));
            }
            case "meetingarea/retrieveselfininviteduserofmeetingroom":
            {
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["token"]);
                if (room == null) return Fail("Invalid token");
                return Ok(new JObject { ["isInvited"] = room.Invited.Contains(account.Id) });
            }
            case "meetingarea/updateroomownername":
            {
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["token"]);
                if (room == null) return Fail("Invalid token");
                if (room.Creator != account.Id) return Fail("Invalid request");
                room.OwnerName = (string)q.Json["ownerName"] ?? "";
                return Ok(MeetingJson(room));
            }
            case "spacesignage/addsignageobject":
            {
                // one signage instance a signage object of the room: the latest media replaces the former one
                var room = rooms.FirstOrDefault(r => r.Token == (string)q.Json["roomToken"]);
                if (room == null) return Fail("Invalid token");
                string objId = (string)q.Json["signageObjId"] ?? "";
                signageObjects.RemoveAll(o => (string)o["roomToken"] == room.Token && (string)o["signageObjId"] == objId);
                var signage = new JObject
                {
                    ["id"] = nextId++, ["signageObjId"] = objId, ["roomToken"] = room.Token,
                    ["mediaUrl"] = (string)q.Json["mediaUrl"] ?? "", ["ownerId"] = account.Id, ["extraData"] = (string)q.Json["extraData"] ?? "",
                };
                signageObjects.Add(signage);
                return Ok(signage.DeepClone());
            }
        }

        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    private Reply UserDevice(Req q, string api)
    {
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, new JObject { ["code"] = 401, ["msg"] = "Invalid token" }.ToString(Formatting.None));
        }

        // user/device, or user/device/{type}/{sn} (the type may be empty)
        string[] parts = api.Split('/');
        if (parts.Length == 2)
        {
            if (q.Method == "GET")
            {
                return Raw(new JArray(account.Devices.Select(DeviceJson)));
            }
            if (q.Method == "POST")
            {
                string sn = (string)q.Json["sn"];
                if (string.IsNullOrEmpty(sn)) return new Reply(400, new JObject { ["code"] = 400, ["msg"] = "sn is required" }.ToString(Formatting.None));
                string now = DateTime.UtcNow.ToString("o");
                var device = account.Devices.FirstOrDefault(d => d.SN == sn);
                if (device == null)
                {
                    device = new Device { SN = sn, CreatedAt = now };
                    account.Devices.Add(device);
                }
                device.Name = (string)q.Json["name"] ?? "";
                device.Type = (string)q.Json["type"] ?? "";
                device.UpdatedAt = now;
                return Raw(DeviceJson(device));
            }
        }
        else if (parts.Length == 4)
        {
            string type = Uri.UnescapeDataString(parts[2]);
            string sn = Uri.UnescapeDataString(parts[3]);
            var device = account.Devices.FirstOrDefault(d => d.SN == sn && d.Type == type);
            if (device == null)
            {
                return new Reply(404, new JObject { ["code"] = 404, ["msg"] = "Device not found" }.ToString(Formatting.None));
            }
            if (q.Method == "GET")
            {
                return Raw(DeviceJson(device));
            }
            if (q.Method == "DELETE")
            {
                account.Devices.Remove(device);
                return Raw(new JObject());
            }
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    // The business admin console's user APIs (the config's omcUrl): the account's own record and its data collection settings.
    private Reply Omc(Req q, string api)
    {
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, new JObject { ["Code"] = "401", ["Msg"] = "Invalid token" }.ToString(Formatting.None));
        }
        switch (api)
        {
            case "user/me":
                return Raw(new JObject
                {
                    ["userinfos"] = new JObject { ["acc_id"] = account.Id, ["name"] = account.Name, ["status"] = "active", ["agree_legal"] = account.AgreeLegal },
                });
            case "user/agree_la":
                account.AgreeLegal = true;
                return Raw(new JObject { ["message"] = "ok" });
            case "user/get_data_collect":
                return Raw(new JArray(account.DataCollect.Select(d => new JObject { ["type"] = d.Key, ["toggle"] = d.Value })));
            case "user/set_data_collect":
            {
                var settings = JToken.Parse(q.Text) as JArray;
                if (settings == null || settings.Any(t => (string)t["type"] == null || (int?)t["agree_value"] == null))
                {
                    return new Reply(400, new JObject { ["Code"] = "400", ["Msg"] = "Invalid request" }.ToString(Formatting.None));
                }
                foreach (var setting in settings)
                {
                    account.DataCollect[(string)setting["type"]] = (int)setting["agree_value"];
                }
                return Raw(new JObject { ["message"] = "ok" });
            }
        }
        return OmcSpace(q, api) ?? RouteCommunicate(q, "omc/" + api) ?? new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    private Reply GetPersonalData(Account account, string service)
    {
        account.PersonalData.TryGetValue(service, out var text);
        return Ok(text == null ? JValue.CreateNull() : new JValue(text));
    }

    private Reply SetPersonalData(Account account, string service, Req q)
    {
        var data = q.Json["data"];
        if (data == null || data.Type == JTokenType.Null) return Fail("Invalid request");
        account.PersonalData[service] = data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
        return Ok(new JValue(true));
    }

    private JObject AvatarList(Account account)
    {
        return new JObject
        {
            ["CurrentAvatarId"] = account.CurrentAvatarId,
            ["Avatars"] = new JArray(account.Avatars.Select(AvatarJson)),
        };
    }

    private Reply JoinRoom(Account account, Room room, string password)
    {
        if (room == null)
        {
            return JoinFailed("InvalidMeetingRoomId", null);
        }
        bool isHost = !string.IsNullOrEmpty(room.HostCode) && password == room.HostCode;
        if (!isHost && password != room.Password)
        {
            return JoinFailed("InvalidPassword", room.RoomId);
        }
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (room.StartTime > 0 && now < room.StartTime)
        {
            return JoinFailed("MeetingRoomNotStart", room.RoomId);
        }
        if (room.EndTime > 0 && now > room.EndTime)
        {
            return JoinFailed("MeetingRoomExpired", room.RoomId);
        }
        room.Present.Add(account.Id);
        return Ok(new JObject
        {
            ["id"] = room.Id.ToString(),
            ["token"] = room.Token,
            ["lastAccessTime"] = now,
            ["roomId"] = room.RoomId,
            ["password"] = password,
            ["guestCode"] = "",
            ["description"] = room.Description,
            ["success"] = true,
            ["isHost"] = isHost,
            ["customScene"] = room.CustomScene,
            ["error"] = null,
            ["areaAddress"] = BaseUrl,
            ["area"] = room.AreaKey,
            ["areaList"] = new JArray(new JObject { ["area"] = room.AreaKey, ["address"] = BaseUrl }),
            ["key"] = room.Key ?? roomKey,
            ["iv"] = room.Iv ?? roomIv,
            ["maxNumberCanJoin"] = room.MaxNumberCanJoin,
            ["webViewServer"] = "",
            ["virtualDesktopServer"] = "",
            ["webViewStreamingUrl"] = "",
            ["isPersonal"] = room.IsPersonal,
            ["isPersonalOffice"] = room.IsPersonalOffice,
            ["ownerName"] = room.OwnerName,
            ["creator"] = room.Creator,
            ["roomType"] = room.RoomType,
            ["startTime"] = room.StartTime,
            ["endTime"] = room.EndTime,
            ["displayGroup"] = displayGroups.TryGetValue(room.Token, out var displayGroup) ? displayGroup : "",
            ["ugcSceneId"] = -1,
        });
    }

    // A refused join answers the join's fields too, with no room behind them: no area address and no areas.
    private static Reply JoinFailed(string error, string roomId)
    {
        return Ok(new JObject { ["success"] = false, ["error"] = error, ["roomId"] = roomId ?? "", ["areaAddress"] = "", ["areaList"] = new JArray() });
    }

    private Reply MeetingList(Account account, Req q)
    {
        long from = long.TryParse(q.Query("startTime"), out var s) ? s : long.MinValue;
        long to = long.TryParse(q.Query("endTime"), out var e) ? e : long.MaxValue;
        var list = rooms.Where(r => (r.Creator == account.Id || r.Invited.Contains(account.Id))
                                    && (r.EndTime == 0 || r.EndTime >= from)
                                    && r.StartTime <= to)
            .OrderBy(r => r.StartTime)
            .Select(MeetingJson);
        return Raw(new JArray(list));
    }

    private Reply BookMeeting(Account account, Req q)
    {
        var f = q.Form;
        long.TryParse(f.GetValueOrDefault("startTimeStamp"), out long start);
        long.TryParse(f.GetValueOrDefault("endTimeStamp"), out long end);
        if (start <= 0 || end <= start)
        {
            return new Reply(400, new JObject { ["code"] = 400, ["msg"] = "Invalid booking time" }.ToString(Formatting.None));
        }
        string recurringType = (f.GetValueOrDefault("recurringType") ?? "none").ToLowerInvariant();
        int.TryParse(f.GetValueOrDefault("recurringLength"), out int count);
        if (recurringType == "none" || count < 1) count = 1;

        var created = new JArray();
        var startDate = DateTimeOffset.FromUnixTimeSeconds(start);
        for (int i = 0; i < count; i++)
        {
            DateTimeOffset at = recurringType switch
            {
                "daily" => startDate.AddDays(i),
                "weekly" => startDate.AddDays(7 * i),
                "monthly" => startDate.AddMonths(i),
                _ => startDate,
            };
            long roomStart = at.ToUnixTimeSeconds();
            var room = NewBookedRoom(account, f);
            room.StartTime = roomStart;
            room.EndTime = roomStart + (end - start);
            room.Description = f.GetValueOrDefault("description") ?? "";
            room.IsRecurring = count > 1;
            created.Add(MeetingJson(room));
        }
        return Raw(created);
    }

    private Reply BookPersonalSpace(Account account, Req q)
    {
        var f = q.Form;
        string area = f.GetValueOrDefault("areaKey") ?? "us01";
        var room = rooms.FirstOrDefault(r => r.IsPersonalOffice && r.Creator == account.Id && r.AreaKey == area);
        if (room == null)
        {
            room = NewBookedRoom(account, f);
            room.IsPersonalOffice = true;
            room.IsPersonal = true;
        }
        else if (!string.IsNullOrEmpty(f.GetValueOrDefault("customScene")))
        {
            room.CustomScene = f["customScene"];
        }
        return Raw(MeetingJson(room));
    }

    private Room NewBookedRoom(Account account, Dictionary<string, string> form)
    {
        var random = new Random();
        var room = new Room
        {
            Id = nextId++,
            RoomId = (nextRoomNumber++).ToString(),
            Token = Guid.NewGuid().ToString("N"),
            Password = random.Next(100000, 1000000).ToString(),
            HostCode = random.Next(100000, 1000000).ToString(),
            Creator = account.Id,
            OwnerName = account.Name,
            AreaKey = form.GetValueOrDefault("areaKey") ?? "us01",
            CustomScene = form.GetValueOrDefault("customScene") ?? "",
        };
        rooms.Add(room);
        return room;
    }

    private Reply CheckTimeSlot(Account account, Req q)
    {
        long from = long.TryParse(q.Query("start"), out var s) ? s : long.MinValue;
        long to = long.TryParse(q.Query("end"), out var e) ? e : long.MaxValue;
        double hours = rooms.Where(r => r.Creator == account.Id && !r.IsPersonalOffice && r.EndTime > 0 && r.StartTime < to && r.EndTime > from)
            .Sum(r => (r.EndTime - r.StartTime) / 3600.0);
        return Raw(new JObject { ["limit"] = account.BookingLimit, ["created"] = (float)hours });
    }

    private Reply UploadLog(Req q)
    {
        var log = new UploadedLog();
        FormReader.Read(q.ContentType, q.Body, log.Fields, log.Files);
        if (log.Files.Count == 0)
        {
            return new Reply(400, new JObject { ["error"] = "No file" }.ToString(Formatting.None));
        }
        uploadedLogs.Add(log);
        return new Reply(200, new JObject { ["result"] = "ok", ["files"] = log.Files.Count }.ToString(Formatting.None));
    }

    private static JObject MeetingJson(Room r)
    {
        return new JObject
        {
            ["id"] = r.Id,
            ["roomId"] = r.RoomId,
            ["token"] = r.Token,
            ["description"] = r.Description,
            ["hostCode"] = r.HostCode ?? "",
            ["partCode"] = r.Password ?? "",
            ["creator"] = r.Creator,
            ["ownerName"] = r.OwnerName,
            ["startTime"] = r.StartTime,
            ["endTime"] = r.EndTime,
            ["isRecurring"] = r.IsRecurring,
            ["customScene"] = r.CustomScene,
            ["isPersonalOffice"] = r.IsPersonalOffice,
            ["areaKey"] = r.AreaKey,
        };
    }

    private static JObject DeviceJson(Device d)
    {
        return new JObject { ["sn"] = d.SN, ["name"] = d.Name, ["type"] = d.Type, ["created_at"] = d.CreatedAt, ["updated_at"] = d.UpdatedAt };
    }

    private Account FindAccount(string token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        return accounts.FirstOrDefault(a => a.Token == token);
    }

    private Account Need(string accountId)
    {
        return accounts.FirstOrDefault(a => a.Id == accountId) ?? throw new ArgumentException("No account " + accountId);
    }

    private static Reply Ok(JToken data) => Raw(new JObject { ["data"] = data, ["error"] = null });

    private static Reply Fail(string error) => Raw(new JObject { ["data"] = null, ["error"] = error });

    private static Reply Raw(JToken body) => new Reply(200, body.ToString(Formatting.None));

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private class Reply
    {
        public readonly int Status;
        public readonly string Body;
        public byte[] Bytes;

        public Reply(int status, string body)
        {
            Status = status;
            Body = body;
        }
    }

    private class Req
    {
        public readonly string Method;
        public readonly string Path;
        public readonly string AuthKey;
        public readonly string ContentType;
        public readonly byte[] Body;
        private readonly System.Collections.Specialized.NameValueCollection query;
        private JObject json;
        private Dictionary<string, string> form;

        public Req(HttpListenerRequest r, byte[] body)
        {
            Method = r.HttpMethod.ToUpperInvariant();
            Path = Uri.UnescapeDataString(r.Url.AbsolutePath).Trim('/');
            AuthKey = r.Headers["AuthKey"];
            ContentType = r.ContentType ?? "";
            Body = body;
            query = r.QueryString;
        }

        public bool IsText => !ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);

        public string Text => Encoding.UTF8.GetString(Body);

        public string Query(string name) => query[name];

        /// <summary>The body as a JSON object (empty when it isn't one).</summary>
        public JObject Json
        {
            get
            {
                if (json == null)
                {
                    try
                    {
                        json = Body.Length > 0 && IsText ? JToken.Parse(Text) as JObject : null;
                    }
                    catch (JsonException)
                    {
                        json = null;
                    }
                    json ??= new JObject();
                }
                return json;
            }
        }

        /// <summary>The body's form fields (multipart or url-encoded).</summary>
        public Dictionary<string, string> Form
        {
            get
            {
                if (form == null)
                {
                    form = new Dictionary<string, string>();
                    FormReader.Read(ContentType, Body, form, new List<UploadedFile>());
                }
                return form;
            }
        }
    }

    #endregion
}
