/*
 * Reports that the upload log menu opened, with one readonly isViewerMode flag.
 */
namespace VRMeeting.Events.Log
{
    public class UploadLogMenuOpenedEvent
    {
        public readonly bool isViewerMode;

        public UploadLogMenuOpenedEvent(bool isViewerMode)
        {
            this.isViewerMode = isViewerMode;
        }
    }
}
