namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the in-room keyboard menu; the keys live on the prefab.
    /// </summary>
    public class InRoomKeyboardMenuView : MenuView
    {
    }
}
