/*
 * Routes websocket notifications for a BusinessFriendGraphSession to listener interfaces. The
 * constructor makes one RegistCallback call per notification code. Each call names the listener
 * interface, the event-args type handed to the lambda, and a lambda that passes the session and
 * args to one listener method. All registration happens inside the constructor, so the set of
 * handled codes is fixed when the manager is created.
 */
using FriendGraph.DelegateListeners;
using FriendGraph.Model;

namespace FriendGraph.Business
{
    class BusinessNotificationManager : ANotificationManager<BusinessFriendGraphSession>
    {

        public BusinessNotificationManager(BusinessFriendGraphSession session) : base(session)
        {
            // NoteUpdate (4) and MutedNoteUpdate (9) both use NoteNotificationEventArgs and the
            // same listener interface, but they reach different methods: OnNotesChanged here and
            // OnMutedNotesChanged further down.
            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, NoteNotificationEventArgs>(
                session,
                WSNotificationCode.NoteUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnNotesChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, ChatProfileNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatProfileUpdate,
                (ltr, s, n) =>
                {
                    // For BS, group profile update response not include the "Operation" field. so set Operation at here.
                    n.Operation = Operation.PATCH;
                    ltr.OnChatProfileChanged(s, n);
                });

            // Member updates (6) and join-or-leave events (7) share ChatNotificationEventArgs and
            // INotesChangedDelegate, so only the code they are registered under decides which
            // listener method runs.
            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, ChatNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatMemberUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnChatMembersChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, ChatNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatJoinOrLeave,
                (ltr, s, n) =>
                {
                    ltr.OnJoinOrLeaveChat(s, n);
                });

            // Chat list changes go to IChatListUpdateDelegate rather than INotesChangedDelegate.
            // FriendList and the two friend request codes (1 to 3) get no registration in this
            // constructor.
            RegistCallback<IChatListUpdateDelegate<BusinessFriendGraphSession>, UsersListNotificationEventArgs>(
                session,
                WSNotificationCode.ChatListUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnChatListChange(s, n);
                });

            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, NoteNotificationEventArgs>(
                session,
                WSNotificationCode.MutedNoteUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnMutedNotesChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<BusinessFriendGraphSession>, NoteReadNotificationEventArgs>(
                session,
                WSNotificationCode.NoteReadNumUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnNoteReadNumUpdate(s, n);
                });

            RegistCallback<IUserOnlineStatusUpdateDelegate<BusinessFriendGraphSession>, OtherUserOnlineStatusNotificationEventArgs>(
                session, WSNotificationCode.OtherUserOnlineStatusUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnOtherUserOnlineStatusUpdate(s, n);
                });

            // This code is taken from WSUserNotificationCode, not WSNotificationCode. Its Status
            // member is 4, the same number as WSNotificationCode.NoteUpdate, but the two enums are
            // separate types.
            RegistCallback<IUserOnlineStatusUpdateDelegate<BusinessFriendGraphSession>, UserOnlineStatusNotificationEventArgs>(
                session,
                WSUserNotificationCode.Status,
                (ltr, s, n) =>
                {
                    ltr.OnUserOnlineStatusUpdate(s, n);
                });
        }

    }
}
