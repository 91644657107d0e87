/*
 * Telemetry marker for closing the host control UI; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlTelemetryCloseUiEvent
    {
        public HostControlTelemetryCloseUiEvent()
        {
        }
    }
}
