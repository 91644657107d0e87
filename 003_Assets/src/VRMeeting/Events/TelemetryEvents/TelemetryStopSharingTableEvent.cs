/*
 * Holds no data; unlike the content message it names no category.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryStopSharingTableEvent
    {
        public TelemetryStopSharingTableEvent() { }
    }
}
