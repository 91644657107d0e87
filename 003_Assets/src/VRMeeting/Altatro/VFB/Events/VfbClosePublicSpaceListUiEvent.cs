namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to close the public space list ui.
    public class VfbClosePublicSpaceListUiEvent
    {
    }
}
