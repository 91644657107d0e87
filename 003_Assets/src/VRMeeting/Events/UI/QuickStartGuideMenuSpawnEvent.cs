/*
 * No fields, so the type carries the whole meaning.
 */
namespace VRMeeting.Events.UI
{
    public class QuickStartGuideMenuSpawnEvent
    {
        public QuickStartGuideMenuSpawnEvent() { }
    }
}
