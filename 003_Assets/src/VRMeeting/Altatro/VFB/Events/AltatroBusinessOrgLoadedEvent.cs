namespace VRMeeting.Altatro.VFB.Events
{
    // Tells that the user chose an org (and its container) to enter, so the org's data are being used from now on.
    public class AltatroBusinessOrgLoadedEvent
    {
    }
}
