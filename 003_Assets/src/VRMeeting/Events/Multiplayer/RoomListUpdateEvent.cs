namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the room list of the lobby is updated.
    /// </summary>
    public class RoomListUpdateEvent
    {
        /// <summary>
        /// Carries no rooms; the event only marks that the list changed.
        /// </summary>
        public RoomListUpdateEvent()
        {
        }
    }
}
