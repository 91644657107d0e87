/*
 * Two event payloads for an agenda opening and closing; each holds the agenda GameObject, which
 * defaults to null when the raiser omits it.
 */
using UnityEngine;

namespace VRMeeting.Events
{

    public class AgendaOpenedEvent
    {
        public readonly GameObject agendaObj;
        public AgendaOpenedEvent(GameObject agendaObj = null)
        {
            this.agendaObj = agendaObj;
        }
    }

    public class AgendaClosedEvent
    {
        public readonly GameObject agendaObj;
        public AgendaClosedEvent(GameObject agendaObj = null)
        {
            this.agendaObj = agendaObj;
        }
    }
}
