/*
 * Carries an array of scene names in a public field that stays writable.
 */
namespace VRMeeting.Events.UI
{
    public class AssetBundleAgendaProcessEvent
    {
        public string[] scenes;

        public AssetBundleAgendaProcessEvent(string[] names)
        {
            scenes = names;
        }
    }
}
