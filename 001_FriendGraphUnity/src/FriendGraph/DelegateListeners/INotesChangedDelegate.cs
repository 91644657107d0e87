/*
 * Listener for note and group chat changes: new or muted notes, chat profile edits, member
 * changes, join or leave events and read-count updates. BusinessNotificationManager routes six
 * distinct notification codes to these six methods.
 */
namespace FriendGraph.DelegateListeners
{
    public interface INotesChangedDelegate<T> : IDelegateListener where T : FriendGraphSessionBase
    {
        void OnNotesChanged(T session, INotificationEventArgs<INoteNotification> notification);

        void OnMutedNotesChanged(T session, INotificationEventArgs<INoteNotification> notification);

        void OnChatProfileChanged(T session, INotificationEventArgs<IChatProfileNotification> notification);

        void OnChatMembersChanged(T session, INotificationEventArgs<IChatNotification> notification);

        void OnJoinOrLeaveChat(T session, INotificationEventArgs<IChatNotification> notification);

        void OnNoteReadNumUpdate(T session, INotificationEventArgs<INoteReadNotification> notification);
    }
}
