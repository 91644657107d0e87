namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Colour grid menu. All of its behaviour comes from NewLobbyAvatarGridMenuView.
    /// </summary>
    public class NewLobbyColorSelectionMenuView : NewLobbyAvatarGridMenuView
    {
    }
}
