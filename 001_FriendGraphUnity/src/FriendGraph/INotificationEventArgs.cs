/*
 * Notification args holding an Operation and a typed EventArgs payload.
 */
namespace FriendGraph
{
    public interface INotificationEventArgs<T> : INotificationEventArgsBase, IOperationNotification
    {
        T EventArgs { get; }
    }
}
