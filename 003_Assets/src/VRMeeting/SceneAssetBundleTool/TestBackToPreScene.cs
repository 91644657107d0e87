namespace VRMeeting.SceneAssetBundleTool
{
    // Scene test: go back to the scene the room had before the test change.
    public class TestBackToPreScene
    {
    }
}
