namespace VRMeeting.Altatro.Dashboard
{
    // Asks to hide the dashboard.
    public class HideDashboardEvent
    {
    }
}
