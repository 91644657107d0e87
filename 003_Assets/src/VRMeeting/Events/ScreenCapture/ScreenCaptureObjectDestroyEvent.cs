/*
 * Fieldless message; only its type carries meaning for receivers.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureObjectDestroyEvent
    {
        public ScreenCaptureObjectDestroyEvent() { }
    }
}
