namespace VRMeeting.Menu
{
    // Base of the note views, shown and hidden as a menu.
    public abstract class NoteView : MenuView
    {
    }
}
