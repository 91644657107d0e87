using CommonComponent;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when joining a room failed.
    /// </summary>
    public class PlayerJoinRoomFailedEvent
    {
        public readonly NetworkConnectionErrorCode errorCode;
        public readonly string msg;

        /// <summary>
        /// msg defaults to an empty string, so handlers get empty rather than null when it is
        /// omitted.
        /// </summary>
        public PlayerJoinRoomFailedEvent(NetworkConnectionErrorCode errorCode, string msg = "")
        {
            this.errorCode = errorCode;
            this.msg = msg;
        }
    }
}
