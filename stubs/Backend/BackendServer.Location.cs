// Stand-in for the meeting backend: the route that tells the caller where it connects from.
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    // Answers the request when it is one of these routes (key: the api path in lower case); null otherwise.
    private partial Reply RouteLocation(Req q, string key);

    // The server looks the caller's address up; a loopback caller has no country, city or offset.
    private partial Reply RouteLocation(Req q, string key) => key == "ip/getipdata" ? Ok(new JObject()) : null;
}
