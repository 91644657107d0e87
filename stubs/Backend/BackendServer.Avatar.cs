// Stand-in for the meeting backend: the avatar routes.
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteAvatar(Req q, string key);

    private partial Reply RouteAvatar(Req q, string key) => null;
}
