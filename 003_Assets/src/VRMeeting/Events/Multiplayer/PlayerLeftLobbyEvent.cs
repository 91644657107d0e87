namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the local player left the lobby.
    /// </summary>
    public class PlayerLeftLobbyEvent
    {
        /// <summary>
        /// Carries no data; it is paired with PlayerJoinedLobbyEvent.
        /// </summary>
        public PlayerLeftLobbyEvent()
        {
        }
    }
}
