namespace FriendGraph
{
    // The IUserOnlineStatusUpdateDelegate listener of the community session.
    public interface IUserOnlineStatusUpdateDelegate : DelegateListeners.IUserOnlineStatusUpdateDelegate<FriendGraphSession>
    {
    }
}
