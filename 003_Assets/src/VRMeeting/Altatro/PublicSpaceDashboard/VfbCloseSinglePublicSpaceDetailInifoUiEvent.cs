namespace VRMeeting.Altatro.PublicSpaceDashboard
{
    // Asks to close the detail ui of a public space.
    public class VfbCloseSinglePublicSpaceDetailInifoUiEvent
    {
    }
}
