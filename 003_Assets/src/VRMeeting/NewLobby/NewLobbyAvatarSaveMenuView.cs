using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Save page view. It only offers opening, through the base ShowMenu.
    /// </summary>
    public class NewLobbyAvatarSaveMenuView : MenuView
    {
        public void OpenMenu()
        {
            ShowMenu();
        }
    }
}
