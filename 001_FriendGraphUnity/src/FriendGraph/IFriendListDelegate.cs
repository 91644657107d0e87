namespace FriendGraph
{
    // The IFriendListDelegate listener of the community session.
    public interface IFriendListDelegate : DelegateListeners.IFriendListDelegate<FriendGraphSession>
    {
    }
}
