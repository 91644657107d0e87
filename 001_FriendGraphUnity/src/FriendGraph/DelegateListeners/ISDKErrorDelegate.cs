/*
 * Listener that receives SDK errors for a session as an ErrorResponseException.
 */
namespace FriendGraph.DelegateListeners
{
    public interface ISDKErrorDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnSDKError(T session, ErrorResponseException exception);
    }
}
