using VRMeeting.NoneVR;

namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// One meeting of the agenda changed (e.g. it started or ended).
    /// </summary>
    public class AgendaRoomInfoUpdateEvent
    {
        /// <summary>
        /// Only the meeting that changed, not the whole list.
        /// </summary>
        public AgendaRoomInfo agendaRoomInfo;

        public AgendaRoomInfoUpdateEvent(AgendaRoomInfo inAgendaRoomInfo)
        {
            agendaRoomInfo = inAgendaRoomInfo;
        }
    }
}
