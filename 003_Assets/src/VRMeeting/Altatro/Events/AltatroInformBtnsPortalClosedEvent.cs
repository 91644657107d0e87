namespace VRMeeting.Altatro.Events
{
    // Tells the portal buttons that the portal was closed.
    public class AltatroInformBtnsPortalClosedEvent
    {
    }
}
