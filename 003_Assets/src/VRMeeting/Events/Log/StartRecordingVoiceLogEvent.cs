/*
 * Marker event for starting voice log recording; it carries no data.
 */
namespace VRMeeting.Events.Log
{
    public class StartRecordingVoiceLogEvent
    {

        public StartRecordingVoiceLogEvent()
        {
        }
    }
}
