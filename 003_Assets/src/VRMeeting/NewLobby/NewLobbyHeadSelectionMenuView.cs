namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Head grid menu. Sizing comes from NewLobbyAvatarGridMenuView.
    /// </summary>
    public class NewLobbyHeadSelectionMenuView : NewLobbyAvatarGridMenuView
    {
    }
}
