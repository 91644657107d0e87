using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// This view derives straight from MenuView, so it has none of the grid sizing the other
    /// category views have.
    /// </summary>
    public class NewLobbyDressesSelectionMenuView : MenuView
    {
    }
}
