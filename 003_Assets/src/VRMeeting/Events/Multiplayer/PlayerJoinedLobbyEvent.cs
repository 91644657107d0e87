namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player joined the lobby of the multiplayer server.
    /// </summary>
    public class PlayerJoinedLobbyEvent
    {
        /// <summary>
        /// Carries no data; it is paired with PlayerLeftLobbyEvent.
        /// </summary>
        public PlayerJoinedLobbyEvent()
        {
        }
    }
}
