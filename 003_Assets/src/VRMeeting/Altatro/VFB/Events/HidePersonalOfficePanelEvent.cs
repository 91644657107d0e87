namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to hide the personal office panel.
    public class HidePersonalOfficePanelEvent
    {
    }
}
