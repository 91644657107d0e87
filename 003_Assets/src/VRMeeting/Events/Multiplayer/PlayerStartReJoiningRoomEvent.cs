namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player starts to rejoin the room after losing the connection.
    /// </summary>
    public class PlayerStartReJoiningRoomEvent
    {
        /// <summary>
        /// Stored as given; whether counting starts at 0 or 1 is left to the sender.
        /// </summary>
        public readonly int retryCount;
        public readonly bool isDeviceResume;

        public PlayerStartReJoiningRoomEvent(int retryCount, bool isDeviceResume)
        {
            this.retryCount = retryCount;
            this.isDeviceResume = isDeviceResume;
        }
    }
}
