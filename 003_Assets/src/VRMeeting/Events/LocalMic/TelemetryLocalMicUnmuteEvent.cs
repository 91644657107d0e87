/*
 * Telemetry marker for a local mic unmute; it has no fields.
 */
namespace VRMeeting.Events.LocalMic
{
    public class TelemetryLocalMicUnmuteEvent
    {

        public TelemetryLocalMicUnmuteEvent()
        {
        }
    }
}
