/*
 * Carries one file name string, set once by the constructor and stored unchanged.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureFilenameCreatedEvent
    {
        public readonly string fileName;
        public ScreenCaptureFilenameCreatedEvent(string fileName)
        {
            this.fileName = fileName;
        }
    }
}
