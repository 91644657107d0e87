/*
 * Marker event for the closed live caption language selector; no data.
 */
namespace VRMeeting.Events.LiveCaption
{
    public class LiveCaptionSelectLanguageClosedEvent
    {
        public LiveCaptionSelectLanguageClosedEvent()
        { }
    }
}
