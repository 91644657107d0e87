namespace VRMeeting.AltatroHomeUI.Events
{
    // Asks the agenda to load again.
    public class AltatroRefershAgendaEvent
    {
    }
}
