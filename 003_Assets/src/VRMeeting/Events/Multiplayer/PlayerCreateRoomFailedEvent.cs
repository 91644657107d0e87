namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when creating a room failed.
    /// </summary>
    public class PlayerCreateRoomFailedEvent
    {
        /// <summary>
        /// There is no error code, unlike PlayerJoinRoomFailedEvent, so the cause is not passed on.
        /// </summary>
        public PlayerCreateRoomFailedEvent()
        {
        }
    }
}
