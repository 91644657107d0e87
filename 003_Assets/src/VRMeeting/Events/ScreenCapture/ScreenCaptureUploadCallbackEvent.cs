/*
 * Holds no data; the type alone is the message.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureUploadCallbackEvent
    {
        public ScreenCaptureUploadCallbackEvent() { }
    }
}
