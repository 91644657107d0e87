/*
 * Carries one readonly enablePanel flag from the constructor argument.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleShowResDownloadEvent
    {
        public readonly bool enablePanel;

        public AssetBundleShowResDownloadEvent(bool bEnable)
        {
            enablePanel = bEnable;
        }
    }
}
