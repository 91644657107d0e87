namespace FriendGraph
{
    // The IChatListUpdateDelegate listener of the community session.
    public interface IChatListUpdateDelegate : DelegateListeners.IChatListUpdateDelegate<FriendGraphSession>
    {
    }
}
