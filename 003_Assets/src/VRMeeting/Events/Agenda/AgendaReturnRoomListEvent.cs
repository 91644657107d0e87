using System.Collections.Generic;
using VRMeeting.NoneVR;

namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// The meetings the agenda lists, in answer to AgendaRetrieveRoomListEvent.
    /// </summary>
    public class AgendaReturnRoomListEvent
    {
        public List<AgendaRoomInfo> agendaRoomInfoList;

        public AgendaReturnRoomListEvent(List<AgendaRoomInfo> inAgendaRoomInfoList)
        {
            // The list is stored as given, not copied, so any later change to it shows here.
            agendaRoomInfoList = inAgendaRoomInfoList;
        }
    }
}
