// Stand-in for the meeting backend: the routes of shared content in the room (files, big screen, web, models, whiteboard, notes, minutes).
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteContent(Req q, string key);

    private partial Reply RouteContent(Req q, string key) => null;
}
