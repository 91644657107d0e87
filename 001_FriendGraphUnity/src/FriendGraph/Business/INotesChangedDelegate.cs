namespace FriendGraph.Business
{
    // The INotesChangedDelegate listener of the business community session.
    public interface INotesChangedDelegate : DelegateListeners.INotesChangedDelegate<BusinessFriendGraphSession>
    {
    }
}
