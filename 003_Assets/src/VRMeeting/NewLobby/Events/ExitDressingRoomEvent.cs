namespace VRMeeting.NewLobby.Events
{
    // The user left the dressing room (avatar editor) of the lobby.
    public class ExitDressingRoomEvent
    {
        /// <summary>
        /// Carries no data; pairs with EnterDressingRoomEvent.
        /// </summary>
        public ExitDressingRoomEvent()
        {
        }
    }
}
