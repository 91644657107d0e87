/*
 * Telemetry marker for opening the participant UI; it has no fields.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlTelemetryOpenParticipantUiEvent
    {
        public HostControlTelemetryOpenParticipantUiEvent()
        {
        }
    }
}
