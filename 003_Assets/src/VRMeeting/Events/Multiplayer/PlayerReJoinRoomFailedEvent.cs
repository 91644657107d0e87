using CommonComponent;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when rejoining the room failed.
    /// </summary>
    public class PlayerReJoinRoomFailedEvent
    {
        /// <summary>
        /// Holds why the rejoin failed; the field is named cause here, errorCode in the other
        /// failure events.
        /// </summary>
        public readonly NetworkConnectionErrorCode cause;

        public PlayerReJoinRoomFailedEvent(NetworkConnectionErrorCode cause)
        {
            this.cause = cause;
        }
    }
}
