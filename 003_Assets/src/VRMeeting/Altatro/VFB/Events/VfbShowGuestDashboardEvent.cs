namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the guest dashboard.
    public class VfbShowGuestDashboardEvent
    {
    }
}
