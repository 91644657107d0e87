/*
 * Marker event for stopping voice log recording; it carries no data.
 */
namespace VRMeeting.Events.Log
{
    public class StopRecordingVoiceLogEvent
    {

        public StopRecordingVoiceLogEvent()
        {
        }
    }
}
