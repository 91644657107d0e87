namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to hide the agenda.
    public class HideAgendaEvent
    {
    }
}
