/*
 * Carries one readonly float progress value and applies no range check.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleResDownloadProgressEvent
    {
        public readonly float progress;

        public AssetBundleResDownloadProgressEvent(float fProgress)
        {
            progress = fProgress;
        }
    }
}
