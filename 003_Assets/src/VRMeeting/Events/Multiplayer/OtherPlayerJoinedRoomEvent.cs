namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when another player joined the room.
    /// </summary>
    public class OtherPlayerJoinedRoomEvent
    {
        /// <summary>
        /// Only the id is sent; OtherPlayerLeftRoomEvent carries the full User instead.
        /// </summary>
        public readonly string userId;

        public OtherPlayerJoinedRoomEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
