namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to send the guest back to the container.
    public class VfbHandleGuestToContainerEvent
    {
    }
}
