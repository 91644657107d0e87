/*
 * Holds no data, so receivers act on its type.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleConfirmReDownloadCommonResEvent
    {

        public AssetBundleConfirmReDownloadCommonResEvent()
        {

        }
    }
}
