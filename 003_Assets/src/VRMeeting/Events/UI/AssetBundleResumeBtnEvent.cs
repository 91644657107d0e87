/*
 * Carries one readonly isEnable flag, copied from the constructor's bEnable.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleResumeBtnEvent
    {
        public readonly bool isEnable;

        public AssetBundleResumeBtnEvent(bool bEnable)
        {
            isEnable = bEnable;
        }
    }
}
