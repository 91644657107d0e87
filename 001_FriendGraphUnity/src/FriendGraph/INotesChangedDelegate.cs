namespace FriendGraph
{
    // The INotesChangedDelegate listener of the community session.
    public interface INotesChangedDelegate : DelegateListeners.INotesChangedDelegate<FriendGraphSession>
    {
    }
}
