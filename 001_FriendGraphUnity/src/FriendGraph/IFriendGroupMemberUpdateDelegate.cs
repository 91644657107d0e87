namespace FriendGraph
{
    // The IFriendGroupMemberUpdateDelegate listener of the community session.
    public interface IFriendGroupMemberUpdateDelegate : DelegateListeners.IFriendGroupMemberUpdateDelegate<FriendGraphSession>
    {
    }
}
