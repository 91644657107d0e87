using CommonComponent;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the connection to the multiplayer server is done.
    /// </summary>
    public class ConnectedToServerEvent
    {
        /// <summary>
        /// Handlers check this code before treating the connection as up.
        /// </summary>
        public readonly NetworkConnectionErrorCode result;

        public ConnectedToServerEvent(NetworkConnectionErrorCode result)
        {
            this.result = result;
        }
    }
}
