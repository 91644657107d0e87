// Stand-in for the meeting backend: the routes of settings, tutorials, logs and telemetry.
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteSettings(Req q, string key);

    /// <summary>
    /// This stub always gives null, so no route is answered here and each one falls through to the
    /// routes after it.
    /// </summary>
    private partial Reply RouteSettings(Req q, string key) => null;
}
