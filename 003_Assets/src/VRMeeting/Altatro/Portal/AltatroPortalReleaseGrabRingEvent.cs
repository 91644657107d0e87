namespace VRMeeting.Altatro.Portal
{
    // Raised when the user lets the portal ring go.
    public class AltatroPortalReleaseGrabRingEvent
    {
    }
}
