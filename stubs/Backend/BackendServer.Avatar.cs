// Stand-in for the meeting backend's avatar data service: the account's avatar records, their files (binary, model,
// snapshot, head icon) and the avatar in use. It answers the bodies themselves (no {"data","error"} wrapper), as the
// avatar SDK's web request layer reads them. The avatar codes (an avatar made in the avatar app, shown as a code that the
// user types): registering one makes its avatar the account's avatar in use, answered in the app's wrapper. Also the AI NPC service's chat, whose NPC answers the line it is given by
// repeating it, in its voice (a silent WAV, longer the longer the answer).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    /// <summary>The avatar codes the avatar app gave, each the id of the avatar it was made for.</summary>
    private readonly Dictionary<string, long> avatarCodes = new Dictionary<string, long>();

    /// <summary>The avatar app shows this code for the account's avatar of that id.</summary>
    public void AddAvatarCode(string code, long avatarId)
    {
        lock (gate) avatarCodes[code] = avatarId;
    }

    /// <summary>Uploaded avatar files by key: what was put to the upload address the files API gave.</summary>
    private readonly Dictionary<string, byte[]> avatarFiles = new Dictionary<string, byte[]>();
    private long nextAvatarId = 1000;
    /// <summary>The avatar type as the client last sent it (its enum's name or number).</summary>
    private readonly Dictionary<long, JToken> avatarDataTypes = new Dictionary<long, JToken>();

    /// <summary>An avatar file the backend holds (by key, or the avatar's "snapshot"/"headicon"), null if none.</summary>
    public byte[] GetAvatarFile(string key)
    {
        lock (gate) return avatarFiles.TryGetValue(key, out var bytes) ? bytes : null;
    }

    /// <summary>Gives an avatar of the backend its file ("vrm", "binary", "snapshot" or "headicon"), as an upload does.</summary>
    public void SetAvatarFile(long avatarId, string file, byte[] bytes)
    {
        lock (gate) avatarFiles[avatarId + "_" + file] = bytes;
    }

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteAvatar(Req q, string key);

    private partial Reply RouteAvatar(Req q, string key) =>
        key == "chat/completions" ? AiNpcChat(q) :
        key.StartsWith("avatarsetting/") ? AvatarSetting(q, key) :
        key == "avatars" || key.StartsWith("avatars/") || key.StartsWith("avatarfiles/") ? Avatars(q, key) : null;

    // avatars (GET list, POST create), avatars/{id} (GET, PATCH), avatars/active/{id} (PUT), avatars/files (POST),
    // avatars/files/status (PATCH), avatars/{id}/{snapshot|headicon|binary|vrm} (POST a file form, GET the file),
    // avatars/{id}/delete (POST); avatarfiles/{key}: the upload address (PUT) and the file's download address (GET).
    private Reply Avatars(Req q, string key)
    {
        string[] parts = key.Split('/');
        if (parts[0] == "avatarfiles")
        {
            if (q.Method == "PUT")
            {
                avatarFiles[parts[1]] = q.Body;
                return new Reply(200, "");
            }
            return avatarFiles.TryGetValue(parts[1], out var file) ? new Reply(200, null) { Bytes = file } : new Reply(404, "");
        }
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }
        if (key == "avatars")
        {
            if (q.Method == "GET") return Raw(AvatarList(account));
            var avatar = new Avatar { Id = nextAvatarId++, BinaryDataUrl = "" };
            account.Avatars.Add(avatar);
            return Raw(UpdateAvatar(avatar, q.Json));
        }
        if (key == "avatars/files")
        {
            string fileKey = Guid.NewGuid().ToString("N");
            return Raw(new JArray(new JObject
            {
                ["fileType"] = q.Json["fileType"], ["key"] = fileKey, ["presignedUrl"] = BaseUrl + "avatarfiles/" + fileKey,
            }));
        }
        if (key == "avatars/files/status")
        {
            return avatarFiles.ContainsKey((string)q.Json["key"] ?? "") ? Raw(new JObject { ["key"] = q.Json["key"] }) : new Reply(404, Fail("No such file").Body);
        }
        bool active = parts[1] == "active";
        long.TryParse(active ? parts.ElementAtOrDefault(2) : parts[1], out long id);
        var found = account.Avatars.FirstOrDefault(a => a.Id == id);
        if (found == null)
        {
            return new Reply(404, Fail("No avatar " + id).Body);
        }
        if (active)
        {
            account.CurrentAvatarId = id;
            return Raw(AvatarJson(found));
        }
        string sub = parts.ElementAtOrDefault(2);
        if (sub == null)
        {
            return Raw(q.Method == "PATCH" ? UpdateAvatar(found, q.Json) : AvatarJson(found));
        }
        if (sub == "delete")
        {
            account.Avatars.Remove(found);
            return Raw(new JValue(true));
        }
        string name = id + "_" + sub;
        if (q.Method == "GET")
        {
            return avatarFiles.TryGetValue(name, out var file) ? new Reply(200, null) { Bytes = file } : new Reply(404, Fail("No " + sub).Body);
        }
        var files = new List<UploadedFile>();
        FormReader.Read(q.ContentType, q.Body, new Dictionary<string, string>(), files);
        if (files.Count == 0) return new Reply(400, Fail("No file").Body);
        avatarFiles[name] = files[0].Content;
        found.UpdateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return Raw(AvatarJson(found));
    }

    // avatarsetting/registeravatarkeyjson ({AvatarKey, TellemexId}): the code's avatar becomes the account's avatar in use;
    // avatarsetting/downloadavatarsnapshottexture: the snapshot of the avatar in use (an error when it has none).
    private Reply AvatarSetting(Req q, string key)
    {
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }
        if (key == "avatarsetting/registeravatarkeyjson")
        {
            bool known = avatarCodes.TryGetValue((string)q.Json["AvatarKey"] ?? "", out long id) && account.Avatars.Any(a => a.Id == id);
            if (!known) return Fail("Invalid avatar code");
            account.CurrentAvatarId = id;
            return Ok(new JValue(true));
        }
        if (key == "avatarsetting/downloadavatarsnapshottexture")
        {
            return avatarFiles.TryGetValue(account.CurrentAvatarId + "_snapshot", out var snapshot) ? new Reply(200, null) { Bytes = snapshot } : Fail("No snapshot");
        }
        return new Reply(404, Fail("Not found: " + q.Path).Body);
    }

    // A create or update (AvatarUpdateData): the model data, its type and the keys of the files uploaded for it.
    private JObject UpdateAvatar(Avatar avatar, JObject update)
    {
        avatar.Data = (string)update["data"] ?? avatar.Data;
        if (update["dataType"] != null) avatarDataTypes[avatar.Id] = update["dataType"];
        string binaryKey = (string)update["keyBinary"];
        if (!string.IsNullOrEmpty(binaryKey)) avatar.BinaryDataUrl = BaseUrl + "avatarfiles/" + binaryKey;
        foreach (var (field, file) in new[] { ("keySnapshot", "snapshot"), ("keyHeadIcon", "headicon"), ("keyModel", "vrm") })
        {
            string fileKey = (string)update[field];
            if (!string.IsNullOrEmpty(fileKey) && avatarFiles.TryGetValue(fileKey, out var bytes)) avatarFiles[avatar.Id + "_" + file] = bytes;
        }
        avatar.UpdateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return AvatarJson(avatar);
    }

    private JObject AvatarJson(Avatar a) => new JObject
    {
        ["id"] = a.Id,
        ["data"] = a.Data,
        ["dataType"] = avatarDataTypes.TryGetValue(a.Id, out var type) ? type : a.DataType,
        ["binaryDataUrl"] = avatarFiles.ContainsKey(a.Id + "_binary") ? BaseUrl + "avatarfiles/" + a.Id + "_binary" : a.BinaryDataUrl,
        ["vrmBinaryDataUrl"] = avatarFiles.ContainsKey(a.Id + "_vrm") ? BaseUrl + "avatarfiles/" + a.Id + "_vrm" : null,
        ["updateTime"] = a.UpdateTime,
    };

    // chat/completions: the history given, the line (chatInput.content) and the answer added, the answer's voice as WAV.
    private Reply AiNpcChat(Req q)
    {
        string line = (string)q.Json["chatInput"]?["content"] ?? "";
        string answer = line;
        var history = q.Json["history"] as JArray ?? new JArray();
        history.Add(new JObject { ["content"] = line, ["role"] = "user" });
        history.Add(new JObject { ["content"] = answer, ["role"] = "assistant" });
        int samples = 160 * (answer.Length + 1);
        var wav = new System.IO.MemoryStream();
        var w = new System.IO.BinaryWriter(wav);
        w.Write("RIFF".ToCharArray()); w.Write(36 + 2 * samples); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(2 * samples); w.Write(new byte[2 * samples]);
        return Ok(new JObject { ["history"] = history, ["chatOutput"] = new JObject { ["outputData"] = Convert.ToBase64String(wav.ToArray()) } });
    }
}
