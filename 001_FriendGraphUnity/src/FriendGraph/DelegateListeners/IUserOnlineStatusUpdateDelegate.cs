/*
 * Listener for online status changes. The Other callback's payload adds an iri and locations,
 * while the plain one carries only the status.
 */
namespace FriendGraph.DelegateListeners
{
    public interface IUserOnlineStatusUpdateDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnUserOnlineStatusUpdate(T session, INotificationEventArgs<IOnlineStatus> notification);

        void OnOtherUserOnlineStatusUpdate(T session, INotificationEventArgs<IUserOnlineStatusChangeNotification> notification);
    }
}
