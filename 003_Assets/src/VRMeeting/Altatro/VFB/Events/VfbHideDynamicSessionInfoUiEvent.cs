namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to hide the session info ui.
    public class VfbHideDynamicSessionInfoUiEvent
    {
    }
}
