using CommonComponent;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the connection to the multiplayer server is lost or closed.
    /// </summary>
    public class DisconnectedToServerEvent
    {
        /// <summary>
        /// One event covers both a lost and a closed connection; this code tells them apart.
        /// </summary>
        public readonly NetworkConnectionErrorCode errorCode;

        public DisconnectedToServerEvent(NetworkConnectionErrorCode errorCode)
        {
            this.errorCode = errorCode;
        }
    }
}
