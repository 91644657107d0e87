namespace VRMeeting.Events.Agenda
{
    /// <summary>
    /// The agenda has no meeting to list; the message to show instead.
    /// </summary>
    public class AgendaRoomErrorEvent
    {
        /// <summary>
        /// Text shown in place of the meeting list.
        /// </summary>
        public string errorMessage;

        public AgendaRoomErrorEvent(string inErrorMessage)
        {
            errorMessage = inErrorMessage;
        }
    }
}
