// Stand-in for the meeting backend: the routes of voice, captions, address book, community and invitations.
using FriendGraphService;

namespace Backend;

public partial class BackendServer
{
    /// <summary>The community service that the server setting names beside the backend; it knows the backend's accounts.</summary>
    public CommunityServer Community { get; } = new CommunityServer();

    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteCommunicate(Req q, string key);

    private partial Reply RouteCommunicate(Req q, string key) => null;
}
