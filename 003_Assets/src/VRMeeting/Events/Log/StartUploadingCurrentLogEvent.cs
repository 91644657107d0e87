/*
 * Marker event for starting the upload of the current log; it has no fields.
 */
namespace VRMeeting.Events.Log
{
    public class StartUploadingCurrentLogEvent
    {

        public StartUploadingCurrentLogEvent()
        {
        }
    }
}
