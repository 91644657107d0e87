/*
 * Scene asset events: one reports a download result for a scene key and UGC id, with a success
 * flag and a message; the other is a fieldless marker.
 */
namespace VRMeeting.Events
{
    public class SceneAssetDownloadResultEvent
    {
        public readonly string sceneKey;
        public readonly long ugcId;
        public readonly bool isSuccess;
        public readonly string resultMsg;

        /// <summary>
        /// Parameters map in order to sceneKey, ugcId, isSuccess and resultMsg.
        /// </summary>
        public SceneAssetDownloadResultEvent(string key, long uId, bool bSuccess, string msg)
        {
            this.sceneKey = key;
            this.ugcId = uId;
            this.isSuccess = bSuccess;
            this.resultMsg = msg;
        }
    }

    public class SceneAssetBundleLoadEvent
    {
    }
}
