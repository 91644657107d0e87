using System;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// One meeting of the agenda list: the room, its codes, its time and the day title it is listed under.
    /// </summary>
    public class AgendaRoomInfo
    {
        /// <summary>
        /// Starts as NotDefine (999), so a room not yet classified is told apart from Expire, which
        /// is 0.
        /// </summary>
        public AgendaRoomStatus agendaRoomStatus = AgendaRoomStatus.NotDefine;
        public string roomId;
        public string title;
        public string date;
        public long startTime;
        public string hostCode;
        public string guestCode;
        public string token;
        public int dayOffset;
        public string dayDescription;
        public string dayTitleStringKey;
        public DateTime dayTitleDateTime;
        public bool isRecurrent;
        public bool isHost;
        public string customScene;
    }
}
