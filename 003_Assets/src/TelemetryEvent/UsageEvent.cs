namespace TelemetryEvent
{
    // One usage event for the OMC private api: the api path under the private host and the json body.
    public class UsageEvent
    {
        public string EventApi { get; private set; }
        public string JsonString { get; set; }

        public UsageEvent(string inEventApi)
        {
            EventApi = inEventApi;
            // The body starts empty, and JsonString is meant to be filled before sending.
            JsonString = "";
        }
    }
}
