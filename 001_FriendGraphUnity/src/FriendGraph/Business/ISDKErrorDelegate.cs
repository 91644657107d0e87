namespace FriendGraph.Business
{
    // The ISDKErrorDelegate listener of the business community session.
    public interface ISDKErrorDelegate : DelegateListeners.ISDKErrorDelegate<BusinessFriendGraphSession>
    {
    }
}
