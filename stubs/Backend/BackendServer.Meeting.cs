// Stand-in for the meeting backend: the routes of the meeting and the business platform (host control, tables, org, portal, calendar).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    // By room token: the room's host control data (as the host saved it) and each user's locks.
    private readonly Dictionary<string, string> hostControlData = new Dictionary<string, string>();
    private readonly Dictionary<string, Dictionary<string, JObject>> userLocks = new Dictionary<string, Dictionary<string, JObject>>();
    // By room token: the shared tables.
    private readonly Dictionary<string, List<JObject>> tables = new Dictionary<string, List<JObject>>();
    private readonly List<JObject> orgMeetings = new List<JObject>();
    private readonly List<JObject> publicSpaces = new List<JObject>();
    private readonly Dictionary<string, JObject> omcSpaces = new Dictionary<string, JObject>();
    private readonly Dictionary<string, JObject> omcBuildings = new Dictionary<string, JObject>();
    // By account id: the admin console's member record (its org) and the buildings it is a member of.
    private readonly Dictionary<string, JObject> omcMembers = new Dictionary<string, JObject>();
    private readonly Dictionary<string, string[]> omcMemberBuildings = new Dictionary<string, string[]>();
    private readonly JArray btnTagMap = new JArray();
    private readonly JArray deeplinkSettings = new JArray();
    // The dynamic (scheduled) sessions, the users registered to each (by session id) and each user's reminders.
    private readonly List<JObject> dynamicSessions = new List<JObject>();
    private readonly Dictionary<long, HashSet<string>> sessionUsers = new Dictionary<long, HashSet<string>>();
    private readonly List<JObject> reminders = new List<JObject>();
    // By account id: the public spaces visited (room tokens), the space joined last, and (the admin console's) the space used last.
    private readonly Dictionary<string, List<string>> visitedSpaces = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, JObject> lastJoinedSpaces = new Dictionary<string, JObject>();
    private readonly Dictionary<string, string> lastUsedOmcSpaces = new Dictionary<string, string>();
    // The admin console's record of guests entering its spaces: "room token/account id".
    private readonly HashSet<string> guestEntries = new HashSet<string>();
    private readonly Dictionary<string, string> orgOfAccount = new Dictionary<string, string>();
    // The admin console's mails about dynamic sessions (send_mail_template's input).
    private readonly List<JObject> sentMails = new List<JObject>();
    // By account id: the org and container (building) the user chose last.
    private readonly Dictionary<string, JObject> selectedOrgs = new Dictionary<string, JObject>();
    private readonly HashSet<string> lockedRooms = new HashSet<string>();

    // The lock names of the individual user lock requests, by their api.
    private static readonly Dictionary<string, string> UserLockApis = new Dictionary<string, string>
    {
        ["hostcontrol/setusersmute"] = "mute",
        ["hostcontrol/setuserslockteleport"] = "lockTeleport",
        ["hostcontrol/setuserslockshare"] = "lockShare",
        ["hostcontrol/setuserslocktoseat"] = "lockToSeat",
        ["hostcontrol/setuserslocksnapshot"] = "lockSnapshot",
        ["hostcontrol/setuserslockannotation"] = "lockAnnotation",
        ["hostcontrol/setuserslockemoji"] = "lockEmoji",
        ["hostcontrol/setuserslockdrawingpen"] = "lockDrawingPen",
        ["hostcontrol/setuserslocklaserpen"] = "lockLaserPen",
    };

    #region What the backend is given

    /// <summary>An org meeting: the room token's org, its type (OrgMeetingRoomType's name) and name.</summary>
    public void AddOrgMeeting(string roomToken, string orgId, string orgMeetingType, string name, string roomId = "", string customScene = "", string belongToContainer = "")
    {
        lock (gate) orgMeetings.Add(new JObject
        {
            ["id"] = nextId++, ["roomToken"] = roomToken, ["orgId"] = orgId, ["orgMeetingType"] = orgMeetingType, ["roomId"] = roomId,
            ["hostCode"] = "", ["partCode"] = rooms.FirstOrDefault(r => r.Token == roomToken)?.Password ?? "", ["ugcSceneId"] = -1, ["name"] = name, ["customScene"] = customScene,
            ["belongToContainer"] = belongToContainer, ["regionName"] = "", ["versionInfo"] = "",
        });
    }

    /// <summary>A public space (publicspace/retrievepublicspacebytoken answers it for its room token).</summary>
    public void AddPublicSpace(JObject space)
    {
        lock (gate) publicSpaces.Add(space);
    }

    /// <summary>The admin console's space record (omc/space/info), by its "space_id"; its "ownerList" ({acc_id, name}) gives is_owner.</summary>
    public void AddOmcSpace(JObject space)
    {
        lock (gate) omcSpaces[(string)space["space_id"]] = space;
    }

    /// <summary>The admin console's building record (omc/building/info), by its "building_id"; its "ownerList" gives is_owner.</summary>
    public void AddOmcBuilding(JObject building)
    {
        lock (gate) omcBuildings[(string)building["building_id"]] = building;
    }

    /// <summary>Makes an account a member of an organisation: in the admin console (omc/org/members) and its business community.</summary>
    public void SetOrg(string accountId, string orgId)
    {
        lock (gate) orgOfAccount[accountId] = orgId;
        Community.SetOrg(accountId, orgId);
    }

    /// <summary>Locks a meeting room (lockstatus/retrievemeetingroomlockstatus answers "lock" for its token).</summary>
    public void LockRoom(string roomToken)
    {
        lock (gate) lockedRooms.Add(roomToken);
    }

    /// <summary>The account as the admin console's member of the org and of the buildings (omc/user/info_byaccid, omc/user/buildings, omc/building/members).</summary>
    public void AddOmcMember(string accountId, string orgId, string orgName, params string[] buildingIds)
    {
        lock (gate)
        {
            omcMembers[accountId] = new JObject { ["acc_id"] = accountId, ["name"] = Need(accountId).Name, ["email"] = "", ["job_title"] = "",
                ["org"] = new JArray(new JObject { ["org_id"] = orgId, ["name"] = orgName, ["image"] = "" }) };
            omcMemberBuildings[accountId] = buildingIds;
        }
    }

    /// <summary>A portal button tag and the custom scene it leads to.</summary>
    public void AddBtnTagScene(string btnTag, string customScene)
    {
        lock (gate) btnTagMap.Add(new JObject { ["btnTag"] = btnTag, ["customScene"] = customScene });
    }

    /// <summary>A deep link of the portal, opened by the UI tag.</summary>
    public void AddDeeplinkSetting(string openByUiTag, string title, string uri)
    {
        lock (gate) deeplinkSettings.Add(new JObject { ["OpenByUiTag"] = openByUiTag, ["ShowObj"] = true, ["CanOpenPortal"] = true, ["Title"] = title, ["Uri"] = uri });
    }

    /// <summary>A dynamic session the account created (adddynamicsession's input) with the users registered to it (registeruservalidation).</summary>
    public void AddDynamicSession(string creatorId, JObject input, params string[] accountIds)
    {
        lock (gate)
        {
            AddSession(input, Need(creatorId));
            RegisterSessionUsers(dynamicSessions.Last(), accountIds, null, null);
        }
    }

    /// <summary>The dynamic sessions as the backend keeps them.</summary>
    public JObject[] GetDynamicSessions()
    {
        lock (gate) return dynamicSessions.Select(t => (JObject)t.DeepClone()).ToArray();
    }

    /// <summary>The mails the admin console sent about dynamic sessions: each one's session_id, action_type and emails.</summary>
    public JObject[] GetSentMails()
    {
        lock (gate) return sentMails.Select(m => (JObject)m.DeepClone()).ToArray();
    }

    /// <summary>The room's host control data as the host last saved it (null when none).</summary>
    public string GetHostControlData(string roomToken)
    {
        lock (gate) return hostControlData.TryGetValue(roomToken, out var data) ? data : null;
    }

    /// <summary>The user's saved lock (e.g. "mute", "lockTeleport") in the room.</summary>
    public bool GetUserLock(string roomToken, string userId, string lockName)
    {
        lock (gate) return userLocks.TryGetValue(roomToken, out var users) && users.TryGetValue(userId, out var status) && (bool)status[lockName];
    }

    /// <summary>Whether the admin console recorded the account entering the space of that room token as a guest.</summary>
    public bool GuestEntered(string roomToken, string accountId)
    {
        lock (gate) return guestEntries.Contains(roomToken + "/" + accountId);
    }

    /// <summary>The tables shared in the room, as gettables answers them.</summary>
    public JObject[] GetTables(string roomToken)
    {
        lock (gate) return tables.TryGetValue(roomToken, out var list) ? list.Select(t => (JObject)t.DeepClone()).ToArray() : new JObject[0];
    }

    #endregion

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteMeeting(Req q, string key);

    private partial Reply RouteMeeting(Req q, string key)
    {
        if (!key.StartsWith("hostcontrol/") && !key.StartsWith("meetingtable/") && !key.StartsWith("vfborgmeeting/")
            && !key.StartsWith("btntagvscustomscene/") && !key.StartsWith("altatroportal/") && !key.StartsWith("publicspace/")
            && !key.StartsWith("vfbdynamicsession") && !key.StartsWith("lastjoinedspace/") && !key.StartsWith("lockstatus/")
            && !key.StartsWith("vfbuserselectedorg/"))
        {
            return null;
        }
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }
        lock (gate)
        {
            return key.StartsWith("hostcontrol/") ? HostControl(q, key) : key.StartsWith("meetingtable/") ? MeetingTable(q, key)
                : key.StartsWith("vfbdynamicsession") ? DynamicSession(q, key, account) : Platform(q, key, account);
        }
    }

    private Reply HostControl(Req q, string key)
    {
        string token = (string)q.Json["token"] ?? "";
        if (key == "hostcontrol/gethostcontroldata")
        {
            return Ok(hostControlData.TryGetValue(token, out var saved) ? new JObject { ["id"] = 1, ["roomToken"] = token, ["hostControlData"] = saved } : null);
        }
        if (key == "hostcontrol/getindividualuserlockstatus")
        {
            userLocks.TryGetValue(token, out var users);
            var ids = (q.Json["slaveUserIds"] as JArray)?.Select(t => (string)t).ToList() ?? new List<string>();
            var status = users == null ? new JObject[0] : users.Where(u => ids.Count == 0 || ids.Contains(u.Key)).Select(u => u.Value).ToArray();
            return Ok(new JObject { ["usersStatus"] = new JArray(status) });
        }
        if (key == "hostcontrol/gethostcodevalid")
        {
            var room = rooms.FirstOrDefault(r => r.Token == token);
            return Ok(new JObject { ["isValid"] = room != null && room.HostCode == (string)q.Json["hostCode"] });
        }

        // the writes are the host's: the room's host code must come with them; the room's code clears what the host set
        var hostRoom = rooms.FirstOrDefault(r => r.Token == token);
        if (hostRoom == null || hostRoom.HostCode != (string)q.Json["hostCode"]
            && !(key == "hostcontrol/clearhostcontroldata" && hostRoom.Password == (string)q.Json["hostCode"]))
        {
            return Fail("ERROR_HOST_CONTROL_NOT_HOST");
        }
        switch (key)
        {
            case "hostcontrol/sethostcontroldata":
                hostControlData[token] = (string)q.Json["data"];
                return Ok(new JObject { ["roomToken"] = token, ["hostControlData"] = hostControlData[token] });
            case "hostcontrol/clearhostcontroldata":
                hostControlData.Remove(token);
                userLocks.Remove(token);
                return Ok(null);
        }
        if (!UserLockApis.TryGetValue(key, out string lockName))
        {
            return new Reply(404, Fail("Not found: " + q.Path).Body);
        }
        if (!userLocks.TryGetValue(token, out var roomUsers))
        {
            userLocks[token] = roomUsers = new Dictionary<string, JObject>();
        }
        foreach (var userId in (q.Json["slaveUserIds"] as JArray ?? new JArray()).Select(t => (string)t))
        {
            if (!roomUsers.TryGetValue(userId, out var status))
            {
                roomUsers[userId] = status = new JObject { ["userId"] = userId };
                foreach (var name in UserLockApis.Values)
                {
                    status[name] = false;
                }
            }
            status[lockName] = (bool?)q.Json["isLock"] ?? false;
        }
        return Ok(null);
    }

    private Reply MeetingTable(Req q, string key)
    {
        string token = (string)q.Json["token"] ?? "";
        if (!tables.TryGetValue(token, out var roomTables))
        {
            tables[token] = roomTables = new List<JObject>();
        }
        int tableIndex = (int?)q.Json["tableIndex"] ?? 0;
        var table = roomTables.FirstOrDefault(t => (int)t["TableIndex"] == tableIndex);
        string user = (string)q.Json["userGuid"];
        switch (key)
        {
            case "meetingtable/gettables":
                return Ok(roomTables.Count == 0 ? null : new JObject { ["Tables"] = new JArray(roomTables) });
            case "meetingtable/sharetable":
                if (table != null && (string)table["UserGuid"] != user)
                {
                    return Fail("ERROR_MEETING_TABLE_SHARE_TABLE_ALREADY_OCCUPIED_BY_OTHERS");
                }
                roomTables.Remove(table);
                int size = (int?)q.Json["size"] ?? 0;
                // a small table seats 4, each size up 4 more
                var seats = Enumerable.Range(0, 4 * System.Math.Max(1, size)).Select(i => new JObject { ["SeatIndex"] = i, ["UserGuid"] = "" });
                roomTables.Add(new JObject
                {
                    ["TableIndex"] = tableIndex, ["UserGuid"] = user, ["Shape"] = q.Json["shape"], ["Size"] = size, ["Seats"] = new JArray(seats),
                });
                return Ok(null);
            case "meetingtable/closetable":
            case "meetingtable/forceclosetable":
                if (table == null || key == "meetingtable/closetable" && (string)table["UserGuid"] != user)
                {
                    return Fail("ERROR_MEETING_TABLE_NOT_FOUND");
                }
                roomTables.Remove(table);
                return Ok(null);
            case "meetingtable/enterseatoftable":
            case "meetingtable/leaveseatoftable":
            {
                var seat = table?["Seats"]?.FirstOrDefault(s => (int)s["SeatIndex"] == ((int?)q.Json["seatIndex"] ?? -1));
                if (seat == null)
                {
                    return Fail("ERROR_MEETING_TABLE_SEAT_NOT_FOUND");
                }
                bool enter = key == "meetingtable/enterseatoftable";
                string occupant = (string)seat["UserGuid"];
                if (enter ? !string.IsNullOrEmpty(occupant) && occupant != user : occupant != user)
                {
                    return Fail("ERROR_MEETING_TABLE_SEAT_OCCUPIED");
                }
                seat["UserGuid"] = enter ? user : "";
                return Ok(null);
            }
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    private Reply Platform(Req q, string key, Account account)
    {
        switch (key)
        {
            case "vfborgmeeting/retrieveallorgmeetings":
            case "vfborgmeeting/retrieveorgmeetingsbyorgtype":
            case "vfborgmeeting/retrieveorgmeetingsbyorgtypeandbelong":
            case "vfborgmeeting/retrievemultipleorgmeetings":
            {
                // the meetings of the org (or orgs), of the type and the container that the request names
                var orgs = (q.Json["orgIds"] as JArray)?.Select(t => (string)t).ToList() ?? new List<string> { (string)q.Json["orgId"] };
                return Ok(new JObject { ["meetings"] = new JArray(orgMeetings.Where(m => orgs.Contains((string)m["orgId"])
                    && new[] { "orgMeetingType", "belongToContainer" }.All(f => q.Json[f] == null || (string)q.Json[f] == (string)m[f])).Select(m => m.DeepClone())) });
            }
            case "vfbuserselectedorg/setuserselectedorgandcontainer":
                // the org and container (building) the user chose; read back as the user's choice, none before one is set
                selectedOrgs[account.Id] = new JObject { ["id"] = nextId++, ["accountId"] = account.Id, ["orgId"] = q.Json["orgId"], ["containerToken"] = q.Json["containerToken"] };
                return Ok(selectedOrgs[account.Id].DeepClone());
            case "vfbuserselectedorg/retrieveuserselectedorgandcontainer":
                return Ok(selectedOrgs.TryGetValue(account.Id, out var selected) ? selected.DeepClone() : null);
            case "publicspace/retrievepublicspacebytime":
                // the public spaces open at some time of the period
                return Ok(new JObject { ["publicMeetingRooms"] = new JArray(publicSpaces.Where(s => ((long?)s["openStartTime"] ?? 0) <= ((long?)q.Json["endTime"] ?? long.MaxValue)
                    && ((long?)q.Json["startTime"] ?? 0) <= ((long?)s["openEndTime"] ?? long.MaxValue)).Select(s => s.DeepClone())) });
            case "publicspace/adduservisitedpublicspace":
                if (!visitedSpaces.TryGetValue(account.Id, out var visited))
                {
                    visitedSpaces[account.Id] = visited = new List<string>();
                }
                visited.Remove((string)q.Json["roomToken"]);
                visited.Add((string)q.Json["roomToken"]);
                return Ok(null);
            case "lastjoinedspace/retrievelastjoinedspace":
                return Ok(lastJoinedSpaces.TryGetValue(account.Id, out var last) ? last.DeepClone() : new JObject());
            case "lastjoinedspace/setlastjoinedspace":
                lastJoinedSpaces[account.Id] = new JObject { ["roomToken"] = q.Json["roomToken"], ["password"] = q.Json["password"] };
                return Ok(lastJoinedSpaces[account.Id].DeepClone());
            case "lastjoinedspace/removelastjoinedspace":
            case "lastjoinedspace/removeselflastjoinedspace":
                // the room's record: everyone's, or only the caller's
                foreach (var id in lastJoinedSpaces.Where(s => (string)s.Value["roomToken"] == (string)q.Json["roomToken"]
                    && (key.EndsWith("/removelastjoinedspace") || s.Key == account.Id)).Select(s => s.Key).ToList()) lastJoinedSpaces.Remove(id);
                return Ok(null);
            case "vfborgmeeting/retrieveorgmeetingtypebyroomtoken":
            {
                var meeting = orgMeetings.FirstOrDefault(m => (string)m["roomToken"] == (string)q.Json["roomToken"]);
                return meeting != null ? Ok(meeting.DeepClone()) : Fail("ERROR_ORG_MEETING_NOT_FOUND");
            }
            case "publicspace/retrievepublicspacebytoken":
            {
                var space = publicSpaces.FirstOrDefault(s => (string)s["roomToken"] == (string)q.Json["roomToken"]);
                return space != null ? Ok(space.DeepClone()) : Fail("ERROR_PUBLIC_SPACE_NOT_FOUND");
            }
            case "btntagvscustomscene/getbtntagvscustomscenemap":
                return Ok(new JObject { ["btnTagMap"] = btnTagMap.DeepClone() });
            case "altatroportal/getdeeplinksettings":
                return Ok(new JObject { ["Settings"] = deeplinkSettings.DeepClone() });
            case "lockstatus/retrievemeetingroomlockstatus":
                return Ok(new JValue(lockedRooms.Contains((string)q.Json["roomToken"] ?? "") ? "lock" : "unlock"));
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    private Reply DynamicSession(Req q, string key, Account account)
    {
        var json = q.Json ?? new JObject();
        if (key == "vfbdynamicsession/validatesessionidandcode")
        {
            // the session of that ID (as typed, in any case) and code, else "invalid"
            var found = dynamicSessions.FirstOrDefault(s => !(bool)s["removed"] && string.Equals((string)s["sessionId"], (string)json["sessionId"], System.StringComparison.OrdinalIgnoreCase)
                && (string)s["sessionCode"] == (string)json["sessionCode"]);
            return Ok(found?.DeepClone() ?? new JValue("invalid"));
        }
        long id = (long?)json["id"] ?? (long?)json["sessionId"] ?? -1;
        var session = dynamicSessions.FirstOrDefault(s => (long)s["id"] == id && !(bool)s["removed"]);
        switch (key)
        {
            case "vfbdynamicsession/adddynamicsession":
                return AddSession(json, account);
            case "vfbdynamicsession/checkifadddynamicsession":
                // the session as it would be added, none when its time can't be had in the room
                return Ok(new JObject { ["sessions"] = SessionTimeError(json) != null ? new JArray() : new JArray(new JObject
                {
                    ["dynamicRoomToken"] = json["token"], ["sessionStartTime"] = json["startTimestamp"], ["sessionEndTime"] = json["endTimestamp"],
                }) });
            case "vfbdynamicsession/retrievedynamicsessionbyid":
                return Ok(new JObject { ["sessions"] = session == null ? new JArray() : new JArray(session.DeepClone()) });
            case "vfbdynamicsession/retrievedynamicsessiontimeperiod":
            case "vfbdynamicsession/retrievedynamicsessiontimeperiodwithouttoken":
            {
                long start = (long?)json["startTimestamp"] ?? 0, end = (long?)json["endTimestamp"] ?? long.MaxValue;
                string token = key.EndsWith("withouttoken") ? null : (string)json["token"];
                // without a room token: the sessions the user may join
                var found = dynamicSessions.Where(s => !(bool)s["removed"] && (long)s["sessionStartTime"] <= end && start <= (long)s["sessionEndTime"]
                    && (token != null ? (string)s["dynamicRoomToken"] == token : sessionUsers[(long)s["id"]].Contains(account.Id)));
                return Ok(new JObject { ["sessions"] = new JArray(found.Select(s => s.DeepClone())) });
            }
            case "vfbdynamicsession/checkuservalidationofcurrentsession":
            {
                // "valid" when the user is registered to the room's session that runs now
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return Ok(new JValue(dynamicSessions.Any(s => !(bool)s["removed"] && (string)s["dynamicRoomToken"] == (string)json["token"]
                    && (long)s["sessionStartTime"] <= now && now <= (long)s["sessionEndTime"] && sessionUsers[(long)s["id"]].Contains(account.Id)) ? "valid" : "invalid"));
            }
            case "vfbdynamicsession/retrieveuservalidationstatus":
                // "valid" when the user is registered to the session
                return Ok(new JValue(session != null && sessionUsers[id].Contains(account.Id) ? "valid" : "invalid"));
            case "vfbdynamicsession/retrievevalidateuser":
                // the users registered to the session
                return session == null ? Fail("ERROR_DYNAMIC_SESSION_NOT_FOUND")
                    : Ok(new JObject { ["validAccounts"] = new JArray(sessionUsers[id].Select(user => new JObject { ["accountId"] = user })) });
            case "vfbdynamicsession/removedynamicsession":
                if (session == null || (string)session["creatorAccountId"] != account.Id)
                {
                    return Fail("ERROR_DYNAMIC_SESSION_NOT_FOUND");
                }
                session["removed"] = true;
                reminders.RemoveAll(r => (long)r["sessionId"] == id);
                return Ok(null);
            case "vfbdynamicsession/registeruservalidation":
            case "vfbdynamicsession/unregisteruservalidation":
            {
                // (the unregister finds a removed session too: the removal's own unregister follows it)
                if (session == null && (key == "vfbdynamicsession/registeruservalidation" || !sessionUsers.ContainsKey(id)))
                {
                    return Fail("ERROR_DYNAMIC_SESSION_NOT_FOUND");
                }
                var ids = (json["accountIds"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                if (key == "vfbdynamicsession/unregisteruservalidation")
                {
                    sessionUsers[id].ExceptWith(ids);
                    reminders.RemoveAll(r => (long)r["sessionId"] == id && ids.Contains((string)r["recieverAccountId"]));
                    return Ok(null);
                }
                RegisterSessionUsers(session, ids, (string)json["creatorName"], (long?)json["remindBeforeStart"]);
                return Ok(null);
            }
            case "vfbdynamicsessionreminder/retrievemyreminders":
                return Ok(new JObject { ["reminders"] = new JArray(reminders.Where(r => (string)r["recieverAccountId"] == account.Id).Select(r => r.DeepClone())) });
            case "vfbdynamicsessionreminder/removemyreminder":
            case "vfbdynamicsessionreminder/resetmyreminderupdatetime":
            {
                var reminder = reminders.FirstOrDefault(r => (long)r["id"] == ((long?)json["reminderId"] ?? -1) && (string)r["recieverAccountId"] == account.Id);
                if (reminder == null)
                {
                    return Fail("ERROR_DYNAMIC_SESSION_REMINDER_NOT_FOUND");
                }
                if (key.EndsWith("removemyreminder"))
                {
                    reminders.Remove(reminder);
                }
                else
                {
                    reminder["sessionUpdateTime"] = 0;
                }
                return Ok(null);
            }
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    // Why the session's time can't be had: empty, or overlapping another session in the room; null when it can.
    private string SessionTimeError(JObject json)
    {
        long start = (long?)json["startTimestamp"] ?? 0, end = (long?)json["endTimestamp"] ?? 0;
        if (end <= start)
        {
            return "ERROR_DYNAMIC_SESSION_INVALID_TIME";
        }
        return dynamicSessions.Any(s => !(bool)s["removed"] && (string)s["dynamicRoomToken"] == (string)json["token"]
            && (long)s["sessionStartTime"] < end && start < (long)s["sessionEndTime"]) ? "ERROR_DYNAMIC_SESSION_TIME_OVERLAPPED" : null;
    }

    // Adds the session the account creates (the input of adddynamicsession), unless its time is empty or overlaps another in the room.
    private Reply AddSession(JObject json, Account account)
    {
        long start = (long?)json["startTimestamp"] ?? 0, end = (long?)json["endTimestamp"] ?? 0;
        string error = SessionTimeError(json);
        if (error != null)
        {
            return Fail(error);
        }
        long id = nextId++;
        var added = new JObject
        {
            ["id"] = id, ["sessionId"] = "S" + id, ["sessionCode"] = (1000 + id).ToString(), ["orgId"] = json["orgId"] ?? "",
            ["topic"] = json["topic"] ?? "", ["description"] = json["description"] ?? "", ["creatorAccountId"] = account.Id,
            ["creatorName"] = json["creatorName"] ?? account.Name, ["dynamicRoomToken"] = json["token"] ?? "", ["dynamicRoomId"] = json["roomId"] ?? "",
            ["dynamicRoomHostCode"] = json["hostCode"] ?? "", ["dynamicRoomPartCode"] = json["partCode"] ?? "", ["customScene"] = json["customScene"] ?? "",
            ["spaceName"] = json["meetingRoomName"] ?? "", ["sessionStartTime"] = start, ["sessionEndTime"] = end,
            ["remindBeforeStart"] = json["remindBeforeStart"] ?? 0, ["needShowSessionCode"] = json["needShowSessionCode"] ?? false,
            ["allowGuestToContainer"] = json["allowGuestToContainer"] ?? false, ["removed"] = false, ["communityServiceTargetGroupIri"] = "",
        };
        dynamicSessions.Add(added);
        sessionUsers[id] = new HashSet<string>();
        return Ok(new JObject { ["sessions"] = new JArray(added.DeepClone()) });
    }

    // Registers the users to the session; the creator is registered with them, and each registered user gets a reminder of it.
    private void RegisterSessionUsers(JObject session, IEnumerable<string> accountIds, string creatorName, long? remindBeforeStart)
    {
        long id = (long)session["id"];
        sessionUsers[id].Add((string)session["creatorAccountId"]);
        sessionUsers[id].UnionWith(accountIds);
        foreach (var user in sessionUsers[id].Where(u => !reminders.Any(r => (long)r["sessionId"] == id && (string)r["recieverAccountId"] == u)))
        {
            reminders.Add(new JObject
            {
                ["id"] = nextId++, ["creatorAccountId"] = session["creatorAccountId"], ["creatorName"] = creatorName ?? (string)session["creatorName"],
                ["recieverAccountId"] = user, ["sessionId"] = id, ["sessionStartTime"] = session["sessionStartTime"],
                ["sessionEndTime"] = session["sessionEndTime"], ["remindBeforeStart"] = remindBeforeStart ?? (long)session["remindBeforeStart"], ["sessionUpdateTime"] = 0,
            });
        }
    }

    // The admin console's space and building records (omc/space/info, omc/building/info); null for other omc apis.
    private Reply OmcSpace(Req q, string api)
    {
        lock (gate)
        {
            switch (api)
            {
                case "space/info":
                    return Raw(omcSpaces.TryGetValue((string)q.Json["space_id"] ?? "", out var space) ? new JObject { ["space"] = OwnedBy(space, FindAccount(q.AuthKey).Id) } : new JObject());
                case "space/get_space_current_ccu":
                    return Raw(SpaceCcu((string)q.Json["space_id"]));
                case "building/get_building_current_ccu":
                    return Raw(BuildingCcu((string)q.Json["building_id"]));
                case "org/get_current_ccu":
                    // each building of the org (its container meetings)
                    return Raw(new JArray(orgMeetings.Where(m => (string)m["orgId"] == (string)q.Json["org_id"] && (string)m["orgMeetingType"] == "container")
                        .Select(m => BuildingCcu((string)m["roomToken"]))));
                case "building/spaces":
                    // the admin console's records of the building's spaces (the org meetings that belong to it)
                    return Raw(new JObject { ["spaceList"] = new JArray(orgMeetings.Where(m => (string)m["belongToContainer"] == (string)q.Json["building_id"]
                        && omcSpaces.ContainsKey((string)m["roomToken"])).Select(m => OwnedBy(omcSpaces[(string)m["roomToken"]], FindAccount(q.AuthKey).Id))) });
                case "space/set_guest_entry_time":
                    guestEntries.Add((string)q.Json["room_token"] + "/" + FindAccount(q.AuthKey).Id);
                    return Raw(new JObject { ["message"] = "ok" });
                case "space/update_last_used":
                    lastUsedOmcSpaces[FindAccount(q.AuthKey).Id] = (string)q.Json["room_token"];
                    return Raw(new JObject { ["message"] = "ok" });
                case "user/info_byaccid":
                    // an org member's record, else the plain record of an account without an org
                    return Raw(new JObject { ["members"] = new JArray(((JArray)q.Json["account_ids"] ?? new JArray()).Select(id => (string)id)
                        .Select(id => omcMembers.TryGetValue(id, out var m) ? m.DeepClone() : accounts.Where(a => a.Id == id).Select(a => new JObject
                        {
                            ["acc_id"] = a.Id, ["name"] = a.Name, ["email"] = "", ["job_title"] = "", ["org"] = new JArray(),
                        }).FirstOrDefault()).Where(m => m != null)) });
                case "user/send_mail_template":
                    // a mail to the addresses about a dynamic session (its "add", "update" or "remove"), kept as sent
                    if (!dynamicSessions.Any(s => s["id"].ToString() == (string)q.Json["session_id"]))
                    {
                        return new Reply(400, new JObject { ["Code"] = "400", ["Msg"] = "Session not found" }.ToString(Formatting.None));
                    }
                    sentMails.Add((JObject)q.Json.DeepClone());
                    return Raw(new JObject { ["message"] = "ok" });
                case "user/buildings":
                    return Raw(new JObject { ["buildings"] = MemberBuildings((string)q.Json["account_id"] ?? "") });
                case "building/members":
                    // the admin console's members of the building
                    return Raw(new JObject { ["building_members"] = new JArray(omcMembers.Where(m => omcMemberBuildings[m.Key].Contains((string)q.Json["building_id"]))
                        .Select(m => m.Value.DeepClone())) });
                case "org/member":
                {
                    // the member's record with the buildings it belongs to
                    string id = (string)q.Json["account_id"] ?? "";
                    if (!omcMembers.TryGetValue(id, out var orgMember)) return Raw(new JObject());
                    var seen = (JObject)orgMember.DeepClone();
                    seen["buildings"] = MemberBuildings(id);
                    return Raw(seen);
                }
                case "org/buildings":
                    // the admin console's records of the org's buildings (its container meetings)
                    return Raw(new JObject { ["buildingList"] = new JArray(orgMeetings.Where(m => (string)m["orgId"] == (string)q.Json["org_id"]
                        && (string)m["orgMeetingType"] == "container" && omcBuildings.ContainsKey((string)m["roomToken"])).Select(m => omcBuildings[(string)m["roomToken"]].DeepClone())) });
                case "user/update_name":
                    var member = FindAccount(q.AuthKey);
                    member.Name = (string)q.Json["username"] ?? member.Name;
                    if (omcMembers.TryGetValue(member.Id, out var record))
                    {
                        record["name"] = member.Name;
                    }
                    return Raw(new JObject { ["message"] = "ok" });
                case "building/info":
                    return Raw(omcBuildings.TryGetValue((string)q.Json["building_id"] ?? "", out var building)
                        ? new JObject { ["building_info"] = OwnedBy(building, FindAccount(q.AuthKey).Id) } : new JObject());
                case "org/members":
                {
                    string org = (string)q.Json["org_id"];
                    if (org == null || !orgOfAccount.TryGetValue(FindAccount(q.AuthKey).Id, out var mine) || mine != org)
                    {
                        return new Reply(403, new JObject { ["Code"] = "403", ["Msg"] = "Not a member of the organisation" }.ToString(Formatting.None));
                    }
                    return Raw(new JObject
                    {
                        ["org_members"] = new JArray(accounts.Where(a => orgOfAccount.TryGetValue(a.Id, out var o) && o == org).Select(a => new JObject
                        {
                            ["acc_id"] = a.Id, ["user_id"] = a.Id, ["name"] = a.Name, ["email"] = "", ["status"] = "active", ["agree_legal"] = a.AgreeLegal,
                        })),
                    });
                }
            }
        }
        return null;
    }

    // The players in the space's room now (the space is named by its room's token).
    private JObject SpaceCcu(string spaceId) => new JObject { ["space_id"] = spaceId, ["current_ccu"] = rooms.Where(r => r.Token == spaceId).Sum(r => r.Present.Count),
        ["current_ccu_timestamp"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() };

    // The players in the building now: in its own room (named by the building id) and in its spaces' rooms, each space's count with it.
    private JObject BuildingCcu(string buildingId)
    {
        var spaces = new JArray(orgMeetings.Where(m => (string)m["belongToContainer"] == buildingId).Select(m => SpaceCcu((string)m["roomToken"])));
        return new JObject { ["building_id"] = buildingId, ["current_ccu"] = (int)SpaceCcu(buildingId)["current_ccu"] + spaces.Sum(s => (int)s["current_ccu"]), ["spaces"] = spaces };
    }

    // The admin console's buildings that the account is a member of, each with whether it owns it.
    private JArray MemberBuildings(string accountId)
    {
        return new JArray((omcMemberBuildings.TryGetValue(accountId, out var ids) ? ids : new string[0])
            .Where(omcBuildings.ContainsKey).Select(id => new JObject { ["building_id"] = id, ["name"] = omcBuildings[id]["name"], ["is_owner"] = OwnedBy(omcBuildings[id], accountId)["is_owner"] }));
    }

    // The space's or building's record as the account sees it: is_owner when its owner list names the account.
    private static JObject OwnedBy(JObject record, string accountId)
    {
        var seen = (JObject)record.DeepClone();
        seen["is_owner"] = (record["ownerList"] as JArray ?? new JArray()).Any(owner => (string)owner["acc_id"] == accountId);
        return seen;
    }
}
