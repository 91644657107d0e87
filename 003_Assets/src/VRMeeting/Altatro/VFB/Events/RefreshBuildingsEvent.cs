namespace VRMeeting.Altatro.VFB.Events
{
    // Asks the building lists to load again.
    public class RefreshBuildingsEvent
    {
    }
}
