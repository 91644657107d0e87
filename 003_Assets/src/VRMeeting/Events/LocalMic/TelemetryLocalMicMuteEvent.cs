/*
 * Telemetry marker for a local mic mute; it has no fields.
 */
namespace VRMeeting.Events.LocalMic
{
    public class TelemetryLocalMicMuteEvent
    {

        public TelemetryLocalMicMuteEvent()
        {
        }
    }
}
