namespace VRMeeting.sceneAssetBundle
{
    // Scene test: load the UGC scene of the id (as typed in the help settings menu) in the current room.
    public class TestChangeMyUgcIdSceneEvent
    {
        /// <summary>
        /// Raw text as typed; it may be empty or non-numeric until the receiver parses it.
        /// </summary>
        public readonly string ugcId;

        public TestChangeMyUgcIdSceneEvent(string ugcId)
        {
            this.ugcId = ugcId;
        }
    }
}
