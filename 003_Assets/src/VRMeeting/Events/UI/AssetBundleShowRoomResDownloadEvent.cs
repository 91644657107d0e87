/*
 * Holds only an enablePanel flag, readonly, set from bEnable in the constructor.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleShowRoomResDownloadEvent
    {
        public readonly bool enablePanel;

        public AssetBundleShowRoomResDownloadEvent(bool bEnable)
        {
            enablePanel = bEnable;
        }
    }
}
