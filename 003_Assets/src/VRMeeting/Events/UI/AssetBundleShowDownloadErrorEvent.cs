/*
 * Carries a panel enable flag and a content key string, both readonly and set by one constructor.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleShowDownloadErrorEvent
    {
        public readonly bool enablePanel;
        public readonly string contentKey;

        public AssetBundleShowDownloadErrorEvent(bool bEnable, string key)
        {
            enablePanel = bEnable;
            contentKey = key;
        }
    }
}
