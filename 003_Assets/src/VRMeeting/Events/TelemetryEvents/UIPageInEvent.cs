/*
 * Carries one page name string, stored unchanged and readonly after construction.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class UIPageInEvent
    {
        public readonly string pageName;
        public UIPageInEvent(string pageName)
        {
            this.pageName = pageName;
        }
    }
}
