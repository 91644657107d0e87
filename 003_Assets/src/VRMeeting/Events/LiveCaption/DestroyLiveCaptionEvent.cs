/*
 * Marker event for destroying the live caption; it carries no data.
 */
namespace VRMeeting.Events.LiveCaption
{
    public class DestroyLiveCaptionEvent
    {
        public DestroyLiveCaptionEvent()
        { }
    }
}
