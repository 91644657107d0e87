namespace VRMeeting.Altatro.Dashboard
{
    // Asks to destroy the dashboard.
    public class DestroyDashboardEvent
    {
    }
}
