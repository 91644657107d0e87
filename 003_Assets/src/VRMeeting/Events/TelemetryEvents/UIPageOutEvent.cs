/*
 * Carries a page name and an optional button name, which defaults to an empty string when omitted.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class UIPageOutEvent{
        public readonly string pageName;
        public readonly string buttonName;
        public UIPageOutEvent(string pageName, string buttonName = "")
        {
            this.pageName = pageName;
            this.buttonName = buttonName;
        }
    }
}
