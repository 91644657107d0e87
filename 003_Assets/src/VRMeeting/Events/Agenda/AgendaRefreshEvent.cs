namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// Asks the agenda to read the meeting list again.
    /// </summary>
    public class AgendaRefreshEvent
    {
    }
}
