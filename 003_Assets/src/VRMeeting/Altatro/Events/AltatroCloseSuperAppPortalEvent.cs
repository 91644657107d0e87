namespace VRMeeting.Altatro.Events
{
    // Asks the super app portal device to close the current portal.
    public class AltatroCloseSuperAppPortalEvent
    {
    }
}
