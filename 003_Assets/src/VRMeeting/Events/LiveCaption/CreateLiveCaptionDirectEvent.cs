/*
 * Marker event for creating the live caption directly; it has no fields.
 */
namespace VRMeeting.Events.LiveCaption
{
    public class CreateLiveCaptionDirectEvent
    {
        public CreateLiveCaptionDirectEvent()
        { }
    }
}
