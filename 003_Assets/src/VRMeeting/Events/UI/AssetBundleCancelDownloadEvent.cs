/*
 * No fields, so the type alone carries the request.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleCancelDownloadEvent
    {
        public AssetBundleCancelDownloadEvent()
        {

        }
    }
}
