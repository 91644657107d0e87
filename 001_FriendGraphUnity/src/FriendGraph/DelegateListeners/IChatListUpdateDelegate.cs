/*
 * Listener for chat-list changes; BusinessNotificationManager routes ChatListUpdate notifications
 * here.
 */
namespace FriendGraph.DelegateListeners
{
    public interface IChatListUpdateDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnChatListChange(T session, INotificationEventArgs<IUsersListNotification> notification);
    }
}
