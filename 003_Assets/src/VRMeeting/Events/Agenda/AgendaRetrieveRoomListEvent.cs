namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// Asks the agenda for the meetings it lists now (answered with AgendaReturnRoomListEvent).
    /// </summary>
    public class AgendaRetrieveRoomListEvent
    {
    }
}
