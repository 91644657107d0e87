/*
 * Marker event for completing the self-publish room creator update; it carries no data.
 */
namespace VRMeeting.Events.ModelInteraction
{
    public class PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent
    {

        public PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent()
        {
        }
    }
}
