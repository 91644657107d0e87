
/*
 * Telemetry marker for opening the host control UI; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlTelemetryOpenUiEvent
    {
        public HostControlTelemetryOpenUiEvent()
        {
        }
    }
}
