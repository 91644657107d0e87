using System;

namespace VRMeeting.NewLobby
{
    // A day was picked in the new lobby calendar.
    public class NewLobbySelectDateEvent
    {
        /// <summary>
        /// The DateTime is stored exactly as given, time of day included.
        /// </summary>
        public readonly DateTime date;

        public NewLobbySelectDateEvent(DateTime date)
        {
            this.date = date;
        }
    }
}
