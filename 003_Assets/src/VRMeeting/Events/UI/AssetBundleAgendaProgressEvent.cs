/*
 * Carries a scene name and a float progress, both public and writable after construction.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleAgendaProgressEvent
    {
        public float Progress;
        public string Scene;

        public AssetBundleAgendaProgressEvent(string scene, float progress)
        {
            Scene = scene;
            Progress = progress;
        }
    }
}
