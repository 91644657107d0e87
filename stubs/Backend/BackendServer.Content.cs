// Stand-in for the meeting backend: the routes of shared content in the room (files, big screen, web, models, 3D drawing, whiteboard, notes, minutes).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    // the files of each account's cloud storage, by account id
    private readonly Dictionary<string, List<JObject>> storedFiles = new Dictionary<string, List<JObject>>();
    // what the file service made of each stored file, by its s3 key: a picture's or movie's bytes, a PDF's pages as pictures
    private readonly Dictionary<string, IList<byte[]>> fileContents = new Dictionary<string, IList<byte[]>>();
    // the web bookmarks of each account, by account id
    private readonly Dictionary<string, List<JObject>> bookmarks = new Dictionary<string, List<JObject>>();
    // the windows published in every room
    private readonly List<JObject> publishedWindows = new List<JObject>();
    // the display group of each room, by room token
    private readonly Dictionary<string, string> displayGroups = new Dictionary<string, string>();
    // the meeting minutes status of each room, by room token
    private readonly Dictionary<string, JObject> minutes = new Dictionary<string, JObject>();
    // the whiteboards of every room, their lines by board id
    private readonly List<JObject> whiteboards = new List<JObject>();
    private readonly Dictionary<long, List<JObject>> whiteboardLines = new Dictionary<long, List<JObject>>();
    // the annotations and the placed models of every room
    private readonly List<JObject> annotations = new List<JObject>();
    private readonly List<JObject> models = new List<JObject>();
    // the 3D drawing lines of each room, by room token: each line's data by its line id, in the order drawn
    private readonly Dictionary<string, List<(string LineId, string Data)>> drawLines = new Dictionary<string, List<(string LineId, string Data)>>();

    /// <summary>Puts a file into the account's cloud storage (category as the file list gives it: document, image, video, model...),
    /// with what the file service made of it (a picture's or movie's bytes, a PDF's pages as pictures; none: it can't be read).</summary>
    public void AddFile(string accountId, string name, string category, long size, params byte[][] content)
    {
        lock (gate)
        {
            Need(accountId);
            if (!storedFiles.TryGetValue(accountId, out var files)) storedFiles[accountId] = files = new List<JObject>();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            files.Add(new JObject
            {
                ["name"] = name, ["underFolder"] = "", ["category"] = category, ["s3Key"] = accountId + "/" + name, ["thumbnailS3Key"] = "",
                ["size"] = size, ["lastWriteTimeStamp"] = now, ["createTimeStamp"] = now, ["isAzureMedia"] = false, ["is360Video"] = content.Length > 0 && IsSphericalVideo(content[0]),
            });
            if (content.Length > 0) fileContents[accountId + "/" + name] = content;
            // a file that can be read is at the content service's address too (its blob data, which the space signage shows)
            if (content.Length > 0) files.Last()["blobData"] = new JObject { ["filename"] = name, ["cdnServiceURL"] = BaseUrl + "files/" + Uri.EscapeDataString(accountId + "/" + name) };
        }
    }

    /// <summary>The preview picture of a custom scene, at the address that proxyservice/getugcdatadownloadurl answers for the scene.</summary>
    public void SetScenePreview(string customScene, byte[] picture)
    {
        lock (gate) fileContents["scenes/" + customScene] = new[] { picture };
    }

    /// <summary>Keeps a web bookmark for the account.</summary>
    public void AddBookmark(string accountId, string title, string url)
    {
        lock (gate) Bookmarks(accountId).Add(new JObject { ["id"] = nextId, ["order"] = nextId++, ["url"] = url, ["title"] = title });
    }

    /// <summary>The urls of the account's web bookmarks.</summary>
    public IReadOnlyList<string> GetBookmarks(string accountId)
    {
        lock (gate) return Bookmarks(accountId).Select(b => (string)b["url"]).ToList();
    }

    private List<JObject> Bookmarks(string accountId)
    {
        if (!bookmarks.TryGetValue(accountId, out var list)) bookmarks[accountId] = list = new List<JObject>();
        return list;
    }

    /// <summary>The windows published in the room: each one's content type, generic data and whether it is locked in place.</summary>
    public IReadOnlyList<(string Type, string Data, bool LockTransform)> GetPublishedWindows(string roomToken)
    {
        lock (gate) return publishedWindows.Where(w => (string)w["belongRoomToken"] == roomToken)
            .Select(w => ((string)w["contentType"], (string)w["genericData"], (bool?)w["isLockTransform"] ?? false)).ToList();
    }

    /// <summary>Keeps a window that a player's client published in the room (its owner, content type and generic data), with the
    /// owner's account name as the client sends it.</summary>
    public void AddPublishedWindow(string roomToken, string ownerId, string contentType, string genericData)
    {
        lock (gate) publishedWindows.Add(new JObject
        {
            ["id"] = nextId++, ["guid"] = Guid.NewGuid().ToString(), ["belongRoomToken"] = roomToken, ["ownerId"] = ownerId,
            ["ownerName"] = accounts.FirstOrDefault(a => a.Id == ownerId)?.Name,
            ["contentType"] = contentType, ["genericData"] = genericData, ["isPublishedByRoomCreator"] = false, ["displayGroup"] = "",
        });
    }

    /// <summary>The names of the files in the account's storage.</summary>
    public IReadOnlyList<string> GetFiles(string accountId)
    {
        lock (gate) return storedFiles.TryGetValue(accountId, out var files) ? files.Select(f => (string)f["name"]).ToList() : new List<string>();
    }

    /// <summary>The room's display group as the last update set it ("" when none).</summary>
    public string GetDisplayGroup(string roomToken)
    {
        lock (gate) return displayGroups.TryGetValue(roomToken, out var group) ? group : "";
    }

    /// <summary>Whether the room records its meeting minutes.</summary>
    public bool IsRecordingMinutes(string roomToken)
    {
        lock (gate) return minutes.TryGetValue(roomToken, out var status) && (bool)status["isRecording"];
    }

    /// <summary>The whiteboards of the room and the number of lines on each.</summary>
    public IReadOnlyDictionary<long, int> GetWhiteboards(string roomToken)
    {
        lock (gate) return whiteboards.Where(b => (string)b["roomToken"] == roomToken)
            .ToDictionary(b => (long)b["id"], b => whiteboardLines[(long)b["id"]].Count);
    }

    /// <summary>The models placed in the room: each one's saved state (json).</summary>
    public IReadOnlyList<string> GetModels(string roomToken)
    {
        lock (gate) return models.Where(m => (string)m["roomToken"] == roomToken).Select(m => (string)m["data"]).ToList();
    }

    /// <summary>The annotations of the room: each one's content.</summary>
    public IReadOnlyList<string> GetAnnotations(string roomToken)
    {
        lock (gate) return annotations.Where(a => (string)a["belongRoomToken"] == roomToken).Select(a => (string)a["content"]).ToList();
    }

    /// <summary>The ids of the 3D drawing lines kept for the room.</summary>
    public IReadOnlyList<string> GetDrawLines(string roomToken)
    {
        lock (gate) return drawLines.TryGetValue(roomToken, out var lines) ? lines.Select(l => l.LineId).ToList() : new List<string>();
    }

    private static readonly HashSet<string> ContentApis = new HashSet<string>
    {
        "contentroom/syncdraw3ddata", "contentroom/adddraw3ddata", "contentroom/cleardraw3ddata", "contentroom/deletedraw3ddata", "contentroom/clearallcontentdata",
        "meetingroom/getfilelistuseraccstorage", "meetingroom/uploadwithtokenuseraccstorage", "meetingarea/updatedisplaygroupofroom",
        "meetingminutes/setmeetingminutesstatus", "meetingminutes/getmeetingminutesstatus",
        "annotation/getannotationdata", "annotation/updateannotationdata", "annotation/setannotationeditinguser", "annotation/uploadastxtfile",
        "meetingroom/getcontentroommultiplemodeldata", "meetingroom/addcontentroommultiplemodeldata", "meetingroom/updatecontentroommultiplemodeldata",
        "meetingroom/removecontentroommultiplemodeldata", "meetingroom/forceremovecontentroommultiplemodeldata",
        "whiteboard/createselfwhiteboard", "whiteboard/getselfwhiteboardlist", "whiteboard/getwhiteboarddatabyid", "whiteboard/updateselfwhiteboard",
        "whiteboard/removewhiteboarddatabyid", "whiteboard/forceremovewhiteboarddatabyid", "whiteboard/addlinesonwhiteboard", "whiteboard/removelinesonwhiteboard",
        "whiteboard/uploadwhiteboardsnapshotbywhiteboardid",
        "meetingroom/downloadwithtoken", "meetingroom/downloadlogofile", "fileoperation/pdftotalpages", "fileoperation/showpdfpageindexuid", "contentroom/getpresenterdatascreens",
        "publishedcontentwindow/getcontentwindowsdata", "publishedcontentwindow/getspecificcontentwindowsdata",
        "publishedcontentwindow/updatecontentwindowdata", "publishedcontentwindow/deletecontentwindowdata",
    };

    // The routes that name no room: a stored file's address and its download, the publish times of the account's files, a
    // published window's lock (by its guid).
    private static readonly HashSet<string> FileApis = new HashSet<string>
    {
        "vfborgdeeplink/retrievedeeplinkimageurlbys3key", "s3/retrieveurlbys3key", "personalbookmark/getbookmarkdata", "personalbookmark/addbookmarkdata", "personalbookmark/removebookmarkdata", "useraccstorageproxy/recorduserfilepublishtime", "useraccstorageproxy/removeuserfilepublishtime",
        "cloudstorage/checkcloudstorageaccess", "meetingarea/getuploadedsizev2", "publishedcontentwindow/updatecontentwindowlocktransform",
        "publishedcontentwindow/updatecontentwindowflat", "publishedcontentwindow/updatecontentwindowlocked",
        "publishedcontentwindow/updateselfcontentwindowsownername",
        "proxyservice/getugcdatadownloadurl",
    };

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteContent(Req q, string key);

    private partial Reply RouteContent(Req q, string key)
    {
        if (key.StartsWith("files/"))
        {
            // a stored file's download (its first picture)
            return fileContents.TryGetValue(q.Path.Substring("files/".Length), out var stored)
                ? new Reply(200, null) { Bytes = stored[0] } : new Reply(404, Fail("Not found: " + q.Path).Body);
        }
        if (!ContentApis.Contains(key) && !FileApis.Contains(key))
        {
            return RouteMedia(q, key);
        }
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }
        switch (key)
        {
            case "vfborgdeeplink/retrievedeeplinkimageurlbys3key":
            case "s3/retrieveurlbys3key":
            {
                string s3Key = (string)q.Json["s3Key"] ?? "";
                if (!fileContents.ContainsKey(s3Key)) return Fail("No such file");
                return Ok(new JObject { ["Urls"] = new JArray(new JObject { ["Key"] = s3Key, ["Url"] = BaseUrl + "files/" + Uri.EscapeDataString(s3Key) }), ["StatusCode"] = 200 });
            }
            case "proxyservice/getugcdatadownloadurl":
            {
                // the address of the custom scene's preview picture
                string scene = "scenes/" + (string)q.Json["sceneNameOrUgcId"];
                return fileContents.ContainsKey(scene) ? Ok(new JObject { ["url"] = BaseUrl + "files/" + Uri.EscapeDataString(scene), ["StatusCode"] = 200 }) : Fail("No preview picture");
            }
            case "personalbookmark/getbookmarkdata":
                return Ok(new JObject { ["bookmarks"] = new JArray(Bookmarks(account.Id)) });
            case "personalbookmark/addbookmarkdata":
            {
                // the answer lists the bookmark just kept
                var bookmark = new JObject { ["id"] = nextId, ["order"] = nextId++, ["url"] = (string)q.Json["url"] ?? "", ["title"] = (string)q.Json["title"] ?? "" };
                Bookmarks(account.Id).Add(bookmark);
                return Ok(new JObject { ["bookmarks"] = new JArray(bookmark) });
            }
            case "personalbookmark/removebookmarkdata":
                Bookmarks(account.Id).RemoveAll(b => (long)b["id"] == ((long?)q.Json["id"] ?? 0));
                return Ok(new JObject { ["bookmarks"] = new JArray(Bookmarks(account.Id)) });
            case "useraccstorageproxy/recorduserfilepublishtime":
            case "useraccstorageproxy/removeuserfilepublishtime":
                return Ok(new JValue(true));
            case "cloudstorage/checkcloudstorageaccess":
                // a signed-in account has its cloud storage here (CLOUD_STORAGE_ACCESS_GRANTED)
                return Ok(new JObject { ["statusCode"] = 1 });
            case "meetingarea/getuploadedsizev2":
                // the sizes of the account's stored files, against a 1 GB limit (the answer itself, which the client reads whole)
                storedFiles.TryGetValue(account.Id, out var sized);
                return Raw(new JObject { ["UploadedSize"] = (sized ?? new List<JObject>()).Sum(f => (long)f["size"]), ["SizeLimit"] = 1L << 30 });
            case "publishedcontentwindow/updatecontentwindowlocktransform":
            case "publishedcontentwindow/updatecontentwindowflat":
            case "publishedcontentwindow/updatecontentwindowlocked":
            {
                // a published window (by its guid) locked in place or unlocked, set flat or back, its flat form locked: the window's data
                var window = publishedWindows.FirstOrDefault(w => (string)w["guid"] == (string)q.Json["guid"]);
                if (window == null) return Fail("Content window not found");
                if (key.EndsWith("locktransform")) window["isLockTransform"] = (bool?)q.Json["lockTransform"] ?? false;
                else foreach (var field in q.Json.Properties().Where(f => f.Name != "guid")) window[field.Name] = field.Value.DeepClone();
                return Ok(window);
            }
            case "publishedcontentwindow/updateselfcontentwindowsownername":
                // the owner name on every window the account published
                foreach (var mine in publishedWindows.Where(w => (string)w["ownerId"] == account.Id)) mine["ownerName"] = (string)q.Json["ownerName"] ?? "";
                return Ok(new JValue(true));
        }
        string token = (string)q.Json["token"] ?? (string)q.Json["roomToken"] ?? (string)q.Json["belongRoomToken"]
            ?? (q.IsText ? null : q.Form.GetValueOrDefault("token") ?? q.Form.GetValueOrDefault("roomToken"));
        var room = rooms.FirstOrDefault(r => r.Token == token);
        if (room == null)
        {
            return Fail("Invalid token");
        }
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        switch (key)
        {
            case "meetingroom/downloadwithtoken":
            {
                // a stored picture, also as its own thumbnail
                string path = account.Id + "/" + ((string)q.Json["filepath"] ?? "").Replace("_tmbnl", "");
                return fileContents.TryGetValue(path, out var stored) ? new Reply(200, null) { Bytes = stored[0] } : Fail("Unable to read the file");
            }
            case "meetingroom/downloadlogofile":
                // no route gives a room a logo
                return Fail("The room has no logo");
            case "fileoperation/pdftotalpages":
            case "fileoperation/showpdfpageindexuid":
            {
                // the PDF's pages as the file service made them; a file it couldn't read has none
                if (!fileContents.TryGetValue(account.Id + "/" + (string)q.Json["filepath"], out var pages)) return Fail("Unable to read the file");
                if (key == "fileoperation/pdftotalpages") return Ok(new JValue(pages.Count));
                int page = (int?)q.Json["PageIndex"] ?? 1;
                return page >= 1 && page <= pages.Count ? new Reply(200, null) { Bytes = pages[page - 1] } : Fail("No such page");
            }
            case "contentroom/getpresenterdatascreens":
                // nobody presents on the room's big screens until one is set
                return Ok(new JArray());
            case "publishedcontentwindow/getcontentwindowsdata":
                return Ok(new JObject { ["contentWindows"] = new JArray(publishedWindows.Where(w => (string)w["belongRoomToken"] == token)) });
            case "publishedcontentwindow/getspecificcontentwindowsdata":
            case "publishedcontentwindow/updatecontentwindowdata":
            case "publishedcontentwindow/deletecontentwindowdata":
            {
                // a window without a guid is newly published: it gets its id and guid; a known one takes the new data
                string guid = (string)q.Json["guid"];
                var window = publishedWindows.FirstOrDefault(w => !string.IsNullOrEmpty(guid) && (string)w["guid"] == guid && (string)w["belongRoomToken"] == token);
                if (key != "publishedcontentwindow/updatecontentwindowdata")
                {
                    if (window == null) return Fail("Content window not found");
                    if (key.EndsWith("deletecontentwindowdata")) publishedWindows.Remove(window);
                    return Ok(window);
                }
                if (window == null)
                {
                    window = new JObject { ["id"] = nextId++, ["guid"] = Guid.NewGuid().ToString(), ["isPublishedByRoomCreator"] = false, ["displayGroup"] = "" };
                    publishedWindows.Add(window);
                }
                foreach (var field in q.Json.Properties().Where(f => f.Name != "id" && f.Name != "guid"))
                {
                    window[field.Name] = field.Value.DeepClone();
                }
                window["lastUpdateTimeStamp"] = now;
                return Ok(window);
            }
            case "meetingroom/getfilelistuseraccstorage":
                storedFiles.TryGetValue(account.Id, out var files);
                return Ok(new JObject { ["files"] = new JArray((files ?? new List<JObject>()).Select(f => f.DeepClone())) });

            case "meetingroom/uploadwithtokenuseraccstorage":
            {
                // the file goes into the account's storage, in the folder the form names
                var upload = new UploadedLog();
                FormReader.Read(q.ContentType, q.Body, upload.Fields, upload.Files);
                var file = upload.Files.FirstOrDefault(f => f.FieldName == "filetoupload");
                if (file == null) return Fail("No file");
                string folder = upload.Fields.GetValueOrDefault("folder") ?? "";
                string name = Uri.UnescapeDataString(file.FileName);
                string extension = System.IO.Path.GetExtension(name).ToLowerInvariant();
                string category = extension == ".png" || extension == ".jpg" ? "image" : extension == ".mp4" ? "video" : "document";
                if (!storedFiles.TryGetValue(account.Id, out var stored)) storedFiles[account.Id] = stored = new List<JObject>();
                stored.Add(new JObject
                {
                    ["name"] = name, ["underFolder"] = upload.Fields.GetValueOrDefault("underFolder") ?? "", ["category"] = category,
                    ["s3Key"] = account.Id + "/" + folder + "/" + name, ["thumbnailS3Key"] = "", ["size"] = file.Content.Length,
                    ["lastWriteTimeStamp"] = now, ["createTimeStamp"] = now, ["isAzureMedia"] = false, ["is360Video"] = false,
                });
                return Ok(new JValue(name));
            }
            case "meetingarea/updatedisplaygroupofroom":
                displayGroups[token] = (string)q.Json["displayGroup"] ?? "";
                return Ok(new JValue(true));

            case "meetingminutes/setmeetingminutesstatus":
            {
                bool start = (bool?)q.Json["start"] ?? false;
                long span = (long?)q.Json["timeSpan"] ?? 0;
                if (start && span <= 0) return Fail("Invalid time span");
                MinutesStatus(token, now);
                var status = minutes[token];
                status["isRecording"] = start;
                if (start)
                {
                    status["startRecordingTimeStamp"] = now;
                    status["endRecordingTimeStamp"] = now + span;
                }
                else
                {
                    status["endRecordingTimeStamp"] = now;
                }
                return Ok(MinutesStatus(token, now));
            }
            case "meetingminutes/getmeetingminutesstatus":
                return Ok(MinutesStatus(token, now));

            case "annotation/getannotationdata":
                return Ok(new JObject { ["annotations"] = new JArray(annotations.Where(a => (string)a["belongRoomToken"] == token)) });
            case "annotation/updateannotationdata":
            {
                // a new annotation (no guid yet) gets its id and guid; a known one takes the new content and place
                string guid = (string)q.Json["guid"];
                var annotation = annotations.FirstOrDefault(a => !string.IsNullOrEmpty(guid) && (string)a["guid"] == guid && (string)a["belongRoomToken"] == token);
                if (annotation == null)
                {
                    annotation = new JObject { ["id"] = nextId++, ["guid"] = Guid.NewGuid().ToString(), ["ownerId"] = account.Id, ["ownerName"] = account.Name, ["createTime"] = now };
                    annotations.Add(annotation);
                }
                foreach (var field in q.Json.Properties().Where(f => f.Name != "id" && f.Name != "guid" && f.Name != "ownerId" && f.Name != "createTime"))
                {
                    annotation[field.Name] = field.Value.DeepClone();
                }
                annotation["belongRoomToken"] = token;
                return Ok(annotation);
            }

            case "annotation/setannotationeditinguser":
            case "annotation/uploadastxtfile":
            {
                // the annotation's editing user is set; or its text is kept as a text file in the account's storage
                var annotation = annotations.FirstOrDefault(a => (string)a["guid"] == (string)q.Json["guid"] && (string)a["belongRoomToken"] == token);
                if (annotation == null) return Fail("No such annotation");
                if (key == "annotation/setannotationeditinguser")
                {
                    annotation["editingUserId"] = (string)q.Json["editingUserId"] ?? "";
                    return Ok(annotation);
                }
                string name = annotation["guid"] + ".txt";
                if (!storedFiles.TryGetValue(account.Id, out var stored)) storedFiles[account.Id] = stored = new List<JObject>();
                stored.Add(new JObject
                {
                    ["name"] = name, ["underFolder"] = "", ["category"] = "document", ["s3Key"] = account.Id + "/" + name, ["thumbnailS3Key"] = "",
                    ["size"] = ((string)annotation["content"] ?? "").Length, ["lastWriteTimeStamp"] = now, ["createTimeStamp"] = now, ["isAzureMedia"] = false, ["is360Video"] = false,
                });
                fileContents[account.Id + "/" + name] = new[] { System.Text.Encoding.UTF8.GetBytes((string)annotation["content"] ?? "") };
                return Ok(new JValue(name));
            }

            case "contentroom/syncdraw3ddata":
            case "contentroom/adddraw3ddata":
            case "contentroom/cleardraw3ddata":
            case "contentroom/deletedraw3ddata":
            {
                // the room's lines: a line drawn is kept under its line id (its data answered back), a deleted one (data: its
                // line id) and a cleared room's are dropped; the sync answers every line as one list of serialized lines
                if (!drawLines.TryGetValue(token, out var lines)) drawLines[token] = lines = new List<(string LineId, string Data)>();
                string data = (string)q.Json["data"] ?? "";
                switch (key)
                {
                    case "contentroom/adddraw3ddata":
                        string lineId = (string)q.Json["lineId"] ?? "";
                        if (lineId.Length == 0) return Raw(RoomDataReply(false, "", "No line id", now));
                        lines.RemoveAll(l => l.LineId == lineId);
                        lines.Add((lineId, data));
                        return Raw(RoomDataReply(true, data, null, now));
                    case "contentroom/deletedraw3ddata":
                        return Raw(lines.RemoveAll(l => l.LineId == data) > 0 ? RoomDataReply(true, data, null, now) : RoomDataReply(false, "", "Line not found", now));
                    case "contentroom/cleardraw3ddata":
                        lines.Clear();
                        return Raw(RoomDataReply(true, "", null, now));
                }
                var all = new JObject { ["serializedData"] = new JArray(lines.Select(l => JObject.Parse(l.Data))) };
                return Raw(RoomDataReply(true, all.ToString(Newtonsoft.Json.Formatting.None), null, now));
            }

            case "contentroom/clearallcontentdata":
                // the room's contents go, whoever placed them: its published windows, annotations, models and 3D lines
                publishedWindows.RemoveAll(w => (string)w["belongRoomToken"] == token);
                annotations.RemoveAll(a => (string)a["belongRoomToken"] == token);
                models.RemoveAll(m => (string)m["roomToken"] == token);
                drawLines.Remove(token);
                return Ok(RoomDataReply(true, "", null, now));

            case "meetingroom/getcontentroommultiplemodeldata":
                return Ok(RoomData(models.Where(m => (string)m["roomToken"] == token), now));
            case "meetingroom/addcontentroommultiplemodeldata":
            {
                var model = new JObject
                {
                    ["id"] = nextId++, ["roomToken"] = token, ["data"] = (string)q.Json["data"] ?? "", ["coOwnerIds"] = (string)q.Json["coOwnerIds"] ?? "",
                    ["isPublishedByRoomCreator"] = false, ["displayGroup"] = "",
                };
                models.Add(model);
                return Ok(RoomData(new[] { model }, now));
            }
            case "meetingroom/updatecontentroommultiplemodeldata":
            case "meetingroom/removecontentroommultiplemodeldata":
            case "meetingroom/forceremovecontentroommultiplemodeldata":
            {
                var model = models.FirstOrDefault(m => (long)m["id"] == ((long?)q.Json["id"] ?? 0) && (string)m["roomToken"] == token);
                if (model == null) return Fail("Model not found");
                // an update takes the model's data and its co-owners as the client sends them
                if (key.StartsWith("meetingroom/update")) { model["data"] = (string)q.Json["data"] ?? ""; model["coOwnerIds"] = (string)q.Json["coOwnerIds"] ?? ""; }
                else models.Remove(model);
                return Ok(RoomData(new[] { model }, now));
            }

            case "whiteboard/createselfwhiteboard":
            {
                var board = new JObject
                {
                    ["id"] = nextId++, ["roomToken"] = token, ["ownerId"] = account.Id, ["updatedTimestamp"] = now,
                    ["snapshotUrl"] = "", ["s3Key"] = "", ["customData"] = "",
                };
                whiteboards.Add(board);
                whiteboardLines[(long)board["id"]] = new List<JObject>();
                return Ok(board);
            }
            case "whiteboard/getselfwhiteboardlist":
                return Ok(new JObject { ["whiteboards"] = new JArray(whiteboards.Where(b => (string)b["roomToken"] == token && (string)b["ownerId"] == account.Id)) });
        }

        // the requests on one board of the room
        long askedBoard = (long?)q.Json["whiteboardId"] ?? (q.IsText ? 0 : long.Parse(q.Form.GetValueOrDefault("whiteboardId") ?? "0"));
        var whiteboard = whiteboards.FirstOrDefault(b => (long)b["id"] == askedBoard && (string)b["roomToken"] == token);
        if (whiteboard == null)
        {
            return Fail("Whiteboard not found");
        }
        long boardId = (long)whiteboard["id"];
        bool own = (string)whiteboard["ownerId"] == account.Id;
        switch (key)
        {
            case "whiteboard/getwhiteboarddatabyid":
                return Ok(WhiteboardFull(whiteboard, whiteboardLines[boardId]));
            case "whiteboard/updateselfwhiteboard":
                if (!own) return Fail("Not the owner");
                whiteboard["customData"] = (string)q.Json["customData"] ?? "";
                whiteboard["updatedTimestamp"] = now;
                return Ok(whiteboard);
            case "whiteboard/removewhiteboarddatabyid":
            case "whiteboard/forceremovewhiteboarddatabyid":
                if (!own && key == "whiteboard/removewhiteboarddatabyid") return Fail("Not the owner");
                whiteboards.Remove(whiteboard);
                whiteboardLines.Remove(boardId);
                return Ok(whiteboard);
            case "whiteboard/uploadwhiteboardsnapshotbywhiteboardid":
            {
                // the board's picture, kept as a stored file that the board's snapshot address serves
                if (!own) return Fail("Not the owner");
                var upload = new UploadedLog();
                FormReader.Read(q.ContentType, q.Body, upload.Fields, upload.Files);
                var snapshot = upload.Files.FirstOrDefault(f => f.FieldName == "filetoupload");
                if (snapshot == null) return Fail("No file");
                string s3Key = account.Id + "/whiteboard/" + Uri.UnescapeDataString(snapshot.FileName);
                fileContents[s3Key] = new[] { snapshot.Content };
                whiteboard["s3Key"] = s3Key;
                whiteboard["snapshotUrl"] = BaseUrl + "files/" + Uri.EscapeDataString(s3Key);
                whiteboard["updatedTimestamp"] = now;
                return Ok(whiteboard);
            }
            case "whiteboard/addlinesonwhiteboard":
            {
                // the answer lists the lines just added with the ids they got
                var added = (q.Json["lineData"] as JArray ?? new JArray()).Select(data => new JObject
                    { ["ownedByWhiteBoardId"] = boardId, ["id"] = nextId++, ["data"] = (string)data }).ToList();
                whiteboardLines[boardId].AddRange(added);
                return Ok(WhiteboardFull(whiteboard, added));
            }
            case "whiteboard/removelinesonwhiteboard":
            {
                var ids = (q.Json["lineIds"] as JArray ?? new JArray()).Select(id => (long)id).ToList();
                whiteboardLines[boardId].RemoveAll(l => ids.Contains((long)l["id"]));
                return Ok(WhiteboardFull(whiteboard, whiteboardLines[boardId]));
            }
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    // The room's minutes status with the time left now; a room that never recorded is not recording.
    private JObject MinutesStatus(string token, long now)
    {
        if (!minutes.TryGetValue(token, out var status))
        {
            minutes[token] = status = new JObject
                { ["id"] = nextId++, ["token"] = token, ["isRecording"] = false, ["startRecordingTimeStamp"] = 0L, ["endRecordingTimeStamp"] = 0L };
        }
        long left = Math.Max(0, (long)status["endRecordingTimeStamp"] - now);
        if (left == 0) status["isRecording"] = false;
        var answer = (JObject)status.DeepClone();
        answer["remainingTime"] = (bool)status["isRecording"] ? left : 0;
        return answer;
    }

    // The room data answer with the models: their list as the data's json string.
    private static JObject RoomData(IEnumerable<JObject> roomModels, long now)
    {
        var list = new JArray(roomModels.Select(m => new JObject
        {
            ["id"] = m["id"], ["data"] = m["data"], ["coOwnerIds"] = m["coOwnerIds"], ["isPublishedByRoomCreator"] = m["isPublishedByRoomCreator"], ["displayGroup"] = m["displayGroup"],
        }));
        return RoomDataReply(true, new JObject { ["models"] = list }.ToString(Newtonsoft.Json.Formatting.None), null, now);
    }

    // The room data answer: whether it succeeded, the data as a json string, the error and the time.
    private static JObject RoomDataReply(bool success, string data, string error, long now)
    {
        return new JObject { ["success"] = success, ["data"] = data, ["error"] = error, ["utcTime"] = now, ["screenIndex"] = 0 };
    }

    private static JObject WhiteboardFull(JObject whiteboard, List<JObject> lines)
    {
        var full = (JObject)whiteboard.DeepClone();
        full["lineData"] = new JArray(lines.Select(l => l.DeepClone()));
        return full;
    }
}
