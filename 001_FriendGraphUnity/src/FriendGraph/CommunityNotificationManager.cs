using FriendGraph.DelegateListeners;
using FriendGraph.Model;

namespace FriendGraph
{
    /// <summary>Hands the community websocket notifications of a session to the registered delegates.</summary>
    internal class CommunityNotificationManager : ANotificationManager<FriendGraphSession>
    {
        /// <summary>
        /// Maps each websocket code to one delegate method. The first type argument is the listener
        /// interface, the second the event args the notification is read as.
        /// </summary>
        public CommunityNotificationManager(FriendGraphSession session) : base(session)
        {
            RegistCallback<IFriendListDelegate<FriendGraphSession>, UsersListNotificationEventArgs>(
                session,
                WSNotificationCode.FriendList,
                (ltr, s, n) =>
                {
                    ltr.OnFriendListChange(s, n);
                });

            // Received and sent friend requests are separate codes handled by the same delegate
            // interface.
            RegistCallback<IFriendRequestsDelegate<FriendGraphSession>, UsersListNotificationEventArgs>(
                session,
                WSNotificationCode.FriendReceiveRequest,
                (ltr, s, n) =>
                {
                    ltr.OnFriendReceiveRequestsChange(s, n);
                });

            RegistCallback<IFriendRequestsDelegate<FriendGraphSession>, UsersListNotificationEventArgs>(
                session,
                WSNotificationCode.FriendSendRequest,
                (ltr, s, n) =>
                {
                    ltr.OnFriendSendRequestsChange(s, n);
                });

            // Note updates and the group chat codes below all go to INotesChangedDelegate, each
            // through its own method and args type.
            RegistCallback<INotesChangedDelegate<FriendGraphSession>, NoteNotificationEventArgs>(
                session,
                WSNotificationCode.NoteUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnNotesChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<FriendGraphSession>, ChatProfileNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatProfileUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnChatProfileChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<FriendGraphSession>, ChatNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatMemberUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnChatMembersChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<FriendGraphSession>, ChatNotificationEventArgs>(
                session,
                WSNotificationCode.GroupChatJoinOrLeave,
                (ltr, s, n) =>
                {
                    ltr.OnJoinOrLeaveChat(s, n);
                });

            // The chat list uses UsersListNotificationEventArgs, the same args type as the friend
            // lists.
            RegistCallback<IChatListUpdateDelegate<FriendGraphSession>, UsersListNotificationEventArgs>(
                session,
                WSNotificationCode.ChatListUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnChatListChange(s, n);
                });

            RegistCallback<INotesChangedDelegate<FriendGraphSession>, NoteNotificationEventArgs>(
                session,
                WSNotificationCode.MutedNoteUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnMutedNotesChanged(s, n);
                });

            RegistCallback<INotesChangedDelegate<FriendGraphSession>, NoteReadNotificationEventArgs>(
                session,
                WSNotificationCode.NoteReadNumUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnNoteReadNumUpdate(s, n);
                });

            RegistCallback<IUserOnlineStatusUpdateDelegate<FriendGraphSession>, OtherUserOnlineStatusNotificationEventArgs>(
                session,
                WSNotificationCode.OtherUserOnlineStatusUpdate,
                (ltr, s, n) =>
                {
                    ltr.OnOtherUserOnlineStatusUpdate(s, n);
                });

            // This code comes from WSUserNotificationCode, not WSNotificationCode. Own status and
            // other users' status share the delegate but use different args.
            RegistCallback<IUserOnlineStatusUpdateDelegate<FriendGraphSession>, UserOnlineStatusNotificationEventArgs>(
                session,
                WSUserNotificationCode.Status,
                (ltr, s, n) =>
                {
                    ltr.OnUserOnlineStatusUpdate(s, n);
                });

            // Friend group add and remove are WSFriendGroupNotificationCode values and share one
            // args type.
            RegistCallback<IFriendGroupMemberUpdateDelegate<FriendGraphSession>, FriendGroupMemberChangeNotificationEventArgs>(
                session,
                WSFriendGroupNotificationCode.Add,
                (ltr, s, n) =>
                {
                    ltr.OnFriendGroupMemberAdd(s, n);
                });

            RegistCallback<IFriendGroupMemberUpdateDelegate<FriendGraphSession>, FriendGroupMemberChangeNotificationEventArgs>(
                session,
                WSFriendGroupNotificationCode.Remove,
                (ltr, s, n) =>
                {
                    ltr.OnFriendGroupMemberRemove(s, n);
                });
        }
    }
}
