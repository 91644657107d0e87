namespace VRMeeting.ViverseHomeUI.Events
{
    // Asks the agenda to load again.
    public class ViverseRefershAgendaEvent
    {
    }
}
