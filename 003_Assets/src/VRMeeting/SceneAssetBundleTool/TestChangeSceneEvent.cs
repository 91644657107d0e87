namespace VRMeeting.SceneAssetBundleTool
{
    // Scene test: load another scene (by key or UGC id) in the current room.
    public class TestChangeSceneEvent
    {
        public readonly string sceneKey;
        public readonly long ugcId;

        /// <summary>
        /// The fields are readonly, so a listener cannot change the request it receives.
        /// </summary>
        public TestChangeSceneEvent(string sceneKey, long ugcId)
        {
            this.sceneKey = sceneKey;
            this.ugcId = ugcId;
        }
    }
}
