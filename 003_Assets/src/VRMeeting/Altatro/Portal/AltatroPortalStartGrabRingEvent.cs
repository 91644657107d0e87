namespace VRMeeting.Altatro.Portal
{
    // Raised when the user grabs the portal ring.
    public class AltatroPortalStartGrabRingEvent
    {
    }
}
