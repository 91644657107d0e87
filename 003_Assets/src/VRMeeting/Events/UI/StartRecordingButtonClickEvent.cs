/*
 * No data, so receivers respond to the type alone.
 */
namespace VRMeeting.Events.UI
{
    public class StartRecordingButtonClickEvent
    {
        public StartRecordingButtonClickEvent() { }
    }
}
