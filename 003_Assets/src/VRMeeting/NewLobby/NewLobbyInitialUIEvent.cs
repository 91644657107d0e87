namespace VRMeeting.NewLobby
{
    // The new lobby is shown: every lobby panel resets itself to its first look.
    public class NewLobbyInitialUIEvent
    {
        /// <summary>
        /// This event carries no data; its type alone is the signal.
        /// </summary>
        public NewLobbyInitialUIEvent()
        {
        }
    }
}
