using System.Collections.Generic;
using VRMeeting.NoneVR;

namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// The agenda read its meeting list again: the meetings it now lists.
    /// </summary>
    public class AgendaRoomListUpdateEvent
    {
        public List<AgendaRoomInfo> agendaRoomInfoList;

        public AgendaRoomListUpdateEvent(List<AgendaRoomInfo> inAgendaRoomInfoList)
        {
            // The list is stored as given, not copied, so the sender and this event share it.
            agendaRoomInfoList = inAgendaRoomInfoList;
        }
    }
}
