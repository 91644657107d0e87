namespace FriendGraph.Business
{
    // The IChatListUpdateDelegate listener of the business community session.
    public interface IChatListUpdateDelegate : DelegateListeners.IChatListUpdateDelegate<BusinessFriendGraphSession>
    {
    }
}
