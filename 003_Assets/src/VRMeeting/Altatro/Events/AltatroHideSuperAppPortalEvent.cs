namespace VRMeeting.Altatro.Events
{
    // Asks the super app portal device to hide the current portal.
    public class AltatroHideSuperAppPortalEvent
    {
    }
}
