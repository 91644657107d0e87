namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player left the room.
    /// </summary>
    public class PlayerLeftRoomEvent
    {
        /// <summary>
        /// This is the local player's id, since the event is about the local player leaving.
        /// </summary>
        public readonly string userId;

        public PlayerLeftRoomEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
