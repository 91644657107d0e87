namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the number of users accepted into the room changes.
    /// </summary>
    public class MultiplayerRoomAcceptedUserCountChangedEvent
    {
        /// <summary>
        /// This is the count after the change, not the difference from the previous count.
        /// </summary>
        public readonly int currentUserCount;

        public MultiplayerRoomAcceptedUserCountChangedEvent(int currentUserCount)
        {
            this.currentUserCount = currentUserCount;
        }
    }
}
