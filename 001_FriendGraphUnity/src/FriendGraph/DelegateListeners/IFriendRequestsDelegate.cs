/*
 * Listener for friend requests, with separate callbacks for sent and received requests. Each
 * callback gets a users-list notification holding a relationship array.
 */
namespace FriendGraph.DelegateListeners
{
    public interface IFriendRequestsDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnFriendSendRequestsChange(
            T session,
            INotificationEventArgs<IUsersListNotification> notification);

        void OnFriendReceiveRequestsChange(
            T session,
            INotificationEventArgs<IUsersListNotification> notification);
    }
}
