// Stand-in for the meeting backend: the media routes (a stored movie's streaming data, each account's lo-fi music playlist).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    // the lo-fi music playlist of each account, by account id
    private readonly Dictionary<string, List<JObject>> playlists = new Dictionary<string, List<JObject>>();
    private long lastTrackTime;

    private static readonly HashSet<string> MediaApis = new HashSet<string>
    {
        "fileoperation/openmoviefilewithtokenanduid_hls",
        "personalplaylist/getplaylistdata", "personalplaylist/retrieveplaylistdatabycategory", "personalplaylist/addplaylistdata",
        "personalplaylist/updateplaylistdata", "personalplaylist/removeplaylistdata", "personalplaylist/resetplaylistdata",
    };

    /// <summary>Adds a track (a YouTube page's url) to the account's lo-fi playlist, as the web window's playlist button does.</summary>
    public void AddPlaylistTrack(string accountId, string title, string url)
    {
        lock (gate) AddTrack(Need(accountId).Id, title, url, "YouTube", "");
    }

    /// <summary>The titles of the account's playlist, the newest first.</summary>
    public IReadOnlyList<string> GetPlaylist(string accountId)
    {
        lock (gate) return Playlist(accountId).OrderByDescending(t => (long)t["createdTime"]).Select(t => (string)t["title"]).ToList();
    }

    private List<JObject> Playlist(string accountId)
    {
        if (!playlists.TryGetValue(accountId, out var list)) playlists[accountId] = list = new List<JObject>();
        return list;
    }

    private JObject AddTrack(string accountId, string title, string url, string type, string category)
    {
        // each track is newer than the one before it
        lastTrackTime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastTrackTime + 1);
        var track = new JObject
        {
            ["id"] = nextId++, ["title"] = title, ["url"] = url, ["playListType"] = type, ["category"] = category ?? "", ["createdTime"] = lastTrackTime,
        };
        Playlist(accountId).Add(track);
        return track;
    }

    // Answers the media routes (key: the api path in lower case); null for any other.
    private Reply RouteMedia(Req q, string key)
    {
        if (!MediaApis.Contains(key))
        {
            return null;
        }
        var account = FindAccount(q.AuthKey);
        if (account == null)
        {
            return new Reply(401, Fail("Invalid token").Body);
        }
        var playlist = Playlist(account.Id);
        long id = (long?)q.Json["id"] ?? 0;
        var track = playlist.FirstOrDefault(t => (long)t["id"] == id);
        switch (key)
        {
            case "fileoperation/openmoviefilewithtokenanduid_hls":
                return MovieStreamingData(q, account);
            case "personalplaylist/getplaylistdata":
                return Ok(new JArray(playlist));
            case "personalplaylist/retrieveplaylistdatabycategory":
            {
                string category = (string)q.Json["category"] ?? "";
                return Ok(new JArray(playlist.Where(t => category.Length == 0 || (string)t["category"] == category)));
            }
            case "personalplaylist/addplaylistdata":
                return Ok(AddTrack(account.Id, (string)q.Json["title"] ?? "", (string)q.Json["url"] ?? "",
                    (string)q.Json["playListType"] ?? "YouTube", (string)q.Json["category"]));
            case "personalplaylist/updateplaylistdata":
                if (track == null) return Fail("No such track");
                track["title"] = (string)q.Json["title"] ?? track["title"];
                track["url"] = (string)q.Json["url"] ?? track["url"];
                return Ok(track);
            case "personalplaylist/removeplaylistdata":
                if (track == null) return Fail("No such track");
                playlist.Remove(track);
                return Ok(new JValue(true));
            default:
                // personalplaylist/resetplaylistdata: back to the default playlist, which holds no track here
                playlist.Clear();
                return Ok(new JValue(true));
        }
    }

    // The streaming data of a movie in the account's storage (the window's and the lo-fi player's source): its address on this
    // server, its length and whether it is a 360 video, as read from the file; playing starts now.
    private Reply MovieStreamingData(Req q, Account account)
    {
        string token = (string)q.Json["token"];
        if (!rooms.Any(r => r.Token == token))
        {
            return Fail("Invalid token");
        }
        string name = (string)q.Json["filepath"] ?? "", folder = (string)q.Json["underFolder"] ?? "";
        storedFiles.TryGetValue(account.Id, out var files);
        var file = files?.FirstOrDefault(f => (string)f["name"] == name && (string)f["underFolder"] == folder);
        if (file == null || !fileContents.TryGetValue((string)file["s3Key"], out var content))
        {
            return Fail("Unable to read the file");
        }
        string url = BaseUrl + "files/" + Uri.EscapeDataString((string)file["s3Key"]);
        return Ok(new JObject
        {
            ["filename"] = name, ["underFolder"] = folder, ["totalVideoDuration"] = MovieSeconds(content[0]), ["hlsFilePath"] = file["s3Key"],
            ["mediaServiceURL"] = "", ["hlsUrl"] = url, ["assetInfoId"] = file["s3Key"], ["movieStartTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["currentTime"] = 0, ["is360Video"] = IsSphericalVideo(content[0]),
        });
    }

    // The length of an MP4 movie in seconds, from its movie header box ("mvhd": version, flags, times, time scale, duration); 0 when it has none.
    private static double MovieSeconds(byte[] movie)
    {
        int at = IndexOf(movie, "mvhd");
        if (at < 0 || at + 4 >= movie.Length) return 0;
        bool wide = movie[at + 4] == 1;
        int scaleAt = at + 8 + (wide ? 16 : 8);
        if (scaleAt + (wide ? 12 : 8) > movie.Length) return 0;
        long scale = ReadBigEndian(movie, scaleAt, 4), duration = ReadBigEndian(movie, scaleAt + 4, wide ? 8 : 4);
        return scale > 0 ? (double)duration / scale : 0;
    }

    // A 360 video carries the spherical video metadata: the "sv3d" box (V2) or the GSpherical tags (V1).
    private static bool IsSphericalVideo(byte[] movie)
    {
        return IndexOf(movie, "sv3d") >= 0 || IndexOf(movie, "GSpherical:Spherical>true") >= 0;
    }

    private static int IndexOf(byte[] data, string text)
    {
        return data.AsSpan().IndexOf(Encoding.ASCII.GetBytes(text));
    }

    private static long ReadBigEndian(byte[] data, int at, int length)
    {
        long value = 0;
        for (int i = 0; i < length && at + i < data.Length; i++) value = (value << 8) | data[at + i];
        return value;
    }
}
