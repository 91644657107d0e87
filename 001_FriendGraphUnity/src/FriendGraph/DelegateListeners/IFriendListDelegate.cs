/*
 * Listener called with a users-list notification when a session's friend list changes.
 */
namespace FriendGraph.DelegateListeners
{
    public interface IFriendListDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnFriendListChange(T session, INotificationEventArgs<IUsersListNotification> notification);
    }
}
