// Stand-in for the meeting backend: the routes of the meeting and the business platform (host control, tables, org, portal, calendar).
namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteMeeting(Req q, string key);

    private partial Reply RouteMeeting(Req q, string key) => null;
}
