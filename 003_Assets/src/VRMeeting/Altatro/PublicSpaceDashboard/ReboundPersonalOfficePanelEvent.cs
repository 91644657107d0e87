namespace VRMeeting.Altatro.PublicSpaceDashboard
{
    // Asks the personal office panel to come back (after a dialog or menu that replaced it closes).
    public class ReboundPersonalOfficePanelEvent
    {
    }
}
