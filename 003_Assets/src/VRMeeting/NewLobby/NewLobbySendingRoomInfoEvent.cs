namespace VRMeeting.NewLobby
{
    // The room being joined from the new lobby: its id, description and the time span text shown while loading.
    public class NewLobbySendingRoomInfoEvent
    {
        /// <summary>
        /// Readonly fields, so listeners see the values fixed at construction; null strings pass
        /// through unchanged.
        /// </summary>
        public readonly string roomId;
        public readonly string description;
        public readonly string intervalTime;

        public NewLobbySendingRoomInfoEvent(string roomId, string description, string intervalTime)
        {
            this.roomId = roomId;
            this.description = description;
            this.intervalTime = intervalTime;
        }
    }
}
