/*
 * Holds no data; the type alone is the telemetry signal.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryStopRemoteDesktopStreamingEvent
    {
        public TelemetryStopRemoteDesktopStreamingEvent()
        {
            
        }
    }
}
