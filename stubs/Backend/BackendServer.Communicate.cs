// Stand-in for the meeting backend: the routes of voice, captions, address book, community and invitations.
using FriendGraphService;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    /// <summary>The community service that the server setting names beside the backend; it knows the backend's accounts.</summary>
    public CommunityServer Community { get; } = new CommunityServer();

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteCommunicate(Req q, string key);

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
        }
        return null;
    }
}
