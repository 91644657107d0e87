// Stand-in for the meeting backend: the routes of voice, captions, address book, community and invitations.
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteCommunicate(Req q, string key);

    private partial Reply RouteCommunicate(Req q, string key) => null;
}
