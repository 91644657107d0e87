namespace FriendGraph.Business
{
    // The IUserOnlineStatusUpdateDelegate listener of the business community session.
    public interface IUserOnlineStatusUpdateDelegate : DelegateListeners.IUserOnlineStatusUpdateDelegate<BusinessFriendGraphSession>
    {
    }
}
