namespace VRMeeting.Altatro.VFB.Events
{
    // Asks whether the user is a guest who may go back to the container.
    public class VfbQueryIsGuestAndBackToContainerEvent
    {
    }
}
