/*
 * Marker event for a closed live caption UI; it carries no data.
 */
namespace VRMeeting.Events.LiveCaption
{
    public class LiveCaptionUiClosedEvent
    {
        public LiveCaptionUiClosedEvent()
        { }
    }
}
