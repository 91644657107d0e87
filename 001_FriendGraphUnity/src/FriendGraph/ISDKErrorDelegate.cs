namespace FriendGraph
{
    // The ISDKErrorDelegate listener of the community session.
    public interface ISDKErrorDelegate : DelegateListeners.ISDKErrorDelegate<FriendGraphSession>
    {
    }
}
