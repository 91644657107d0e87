namespace VRMeeting.Altatro.PublicSpaceDashboard
{
    // Asks to create the public space dashboard.
    public class CreatePublicSpaceDashboardEvent
    {
    }
}
