namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Feet grid menu. All of its behaviour comes from NewLobbyAvatarGridMenuView.
    /// </summary>
    public class NewLobbyFeetSelectionMenuView : NewLobbyAvatarGridMenuView
    {
    }
}
