namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to hide the create session ui.
    public class VfbHideCreateSessionUiEvent
    {
    }
}
