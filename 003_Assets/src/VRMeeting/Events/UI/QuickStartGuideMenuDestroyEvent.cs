/*
 * Carries a RootCause value telling why the guide menu was destroyed; NotDefined is the enum's
 * first member and so its default value.
 */
namespace VRMeeting.Events.UI
{
    public class QuickStartGuideMenuDestroyEvent
    {
        public enum RootCause
        {
            NotDefined,     // 初始
            Clicked,        // 點選X
            TableSeat,      // 入座
            Size,           // 長寬 0
        }

        public readonly RootCause rootCause;

        public QuickStartGuideMenuDestroyEvent(RootCause rootCause)
        {
            this.rootCause = rootCause;
        }
    }
}
