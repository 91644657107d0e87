/*
 * Event that tells a download UI to show or hide for the scene named by sceneKey; both values are
 * readonly.
 */
namespace VRMeeting.Events
{
    public class PortalSceneAssetDownloadUiVisibleEvent
    {
        public readonly bool isVisible;
        public readonly string sceneKey;

        public PortalSceneAssetDownloadUiVisibleEvent(bool isVisible, string sceneKey)
        {
            this.isVisible = isVisible;
            this.sceneKey = sceneKey;
        }
    }
}
