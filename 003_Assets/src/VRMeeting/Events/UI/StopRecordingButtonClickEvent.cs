/*
 * Holds no fields, so its arrival is the whole signal.
 */
namespace VRMeeting.Events.UI
{
    public class StopRecordingButtonClickEvent
    {
        public StopRecordingButtonClickEvent() { }
    }
}
