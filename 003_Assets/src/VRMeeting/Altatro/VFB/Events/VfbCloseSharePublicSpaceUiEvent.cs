namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to close the share public space ui.
    public class VfbCloseSharePublicSpaceUiEvent
    {
    }
}
