// Stand-in for the meeting backend: the routes of voice, captions, address book, community and invitations.
using System.Collections.Generic;
using System.Linq;
using FriendGraphService;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    /// <summary>The community service that the server setting names beside the backend; it knows the backend's accounts.</summary>
    public CommunityServer Community { get; } = new CommunityServer();

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteCommunicate(Req q, string key);

    private readonly List<JObject> aiUsages = new List<JObject>();

    /// <summary>An AI service (0 caption, 1 meeting, 2 sharing in 1080p, 3 sharing several screens) that the org's admin console switched on (1) or off (0).</summary>
    public void SetAIUsage(string orgId, int type, int @switch)
    {
        lock (aiUsages) aiUsages.Add(new JObject { ["org_id"] = orgId, ["type"] = type, ["switch"] = @switch });
    }

    // the media encryption key and salt (32 characters) of each RTC channel
    private readonly Dictionary<string, (string Key, string Salt)> channelKeys = new Dictionary<string, (string Key, string Salt)>();

    /// <summary>The Agora app id that the backend hands to the app's RTM client.</summary>
    public string AgoraAppId { get; set; } = "agora-app";

    private partial Reply RouteCommunicate(Req q, string key)
    {
        switch (key)
        {
            // the RTM client's app id, and its access token for the client id it names
            case "agora/getappid":
                return Ok(new JObject { ["appId"] = AgoraAppId });
            case "agora/getrtmaccesstoken":
                return Ok(new JObject { ["token"] = "rtm-" + (string)q.Json["uid"] });
            // an RTC channel's access token for the uid it names, with the channel's media encryption key and salt
            case "agora/getaccesstoken":
            {
                string channel = (string)q.Json["channelName"] ?? "";
                lock (channelKeys)
                {
                    if (!channelKeys.TryGetValue(channel, out var keys))
                        channelKeys[channel] = keys = (System.Guid.NewGuid().ToString("N"), System.Guid.NewGuid().ToString("N"));
                    return Ok(new JObject { ["token"] = "rtc-" + channel + "-" + (string)q.Json["uid"], ["secretKey"] = keys.Key, ["salt"] = keys.Salt });
                }
            }
            // the admin console's AI usages of the org (its type: 0 caption, 1 meeting; its switch: 0 off, 1 on)
            case "omc/org/ai_usage":
                lock (aiUsages) return Raw(new JArray(aiUsages.Where(u => (string)u["org_id"] == (string)q.Json["org_id"])
                    .Select(u => new JObject { ["type"] = u["type"], ["switch"] = u["switch"] })));
            // the org's switch of one AI service: as the admin console set it last, off when never set
            case "omc/org/ai_switch":
                lock (aiUsages) return Raw(new JObject { ["type"] = q.Json["ai_type"], ["switch"] = aiUsages.LastOrDefault(u => (string)u["org_id"] == (string)q.Json["org_id"]
                    && (int)u["type"] == (int?)q.Json["ai_type"])?["switch"] ?? 0 });
        }
        return null;
    }
}
