namespace VRMeeting.Altatro.Dashboard
{
    // Asks the dashboard to place itself in front of the user again.
    public class ReboundDashboardEvent
    {
    }
}
