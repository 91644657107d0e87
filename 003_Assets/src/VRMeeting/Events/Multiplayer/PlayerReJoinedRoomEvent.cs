namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player rejoined the room.
    /// </summary>
    public class PlayerReJoinedRoomEvent
    {
        /// <summary>
        /// Same list shape as PlayerJoinedRoomEvent, but no device resume flag is sent.
        /// </summary>
        public readonly string[] usersId;

        public PlayerReJoinedRoomEvent(string[] usersId)
        {
            this.usersId = usersId;
        }
    }
}
