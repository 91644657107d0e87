namespace VRMeeting.NewLobby.Events.UI
{
    // The join request of the new lobby ended; roomId is the joined room when it succeeded.
    public class NewLobbyJoinRoomCompleteEvent
    {
        public readonly bool isSuccess;
        /// <summary>
        /// Check isSuccess before reading this; it names a joined room only on success.
        /// </summary>
        public readonly string roomId;

        public NewLobbyJoinRoomCompleteEvent(bool isSuccess, string roomId)
        {
            this.isSuccess = isSuccess;
            this.roomId = roomId;
        }
    }
}
