// Stand-in for the meeting backend: the platform account's sign-in and profile routes.
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteSignIn(Req q, string key);

    private partial Reply RouteSignIn(Req q, string key) => null;
}
