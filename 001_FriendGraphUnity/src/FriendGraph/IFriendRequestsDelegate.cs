namespace FriendGraph
{
    // The IFriendRequestsDelegate listener of the community session.
    public interface IFriendRequestsDelegate : DelegateListeners.IFriendRequestsDelegate<FriendGraphSession>
    {
    }
}
