namespace VRMeeting.NewLobby.Events
{
    // The user entered the dressing room (avatar editor) of the lobby.
    public class EnterDressingRoomEvent
    {
        /// <summary>
        /// Carries no data; the event type alone is the signal.
        /// </summary>
        public EnterDressingRoomEvent()
        {
        }
    }
}
