/*
 * Codes for general websocket notifications, numbered 1 to 11. BusinessNotificationManager
 * registers handlers for codes 4 through 11.
 */
namespace FriendGraph.Model
{
    internal enum WSNotificationCode
    {
        FriendList = 1,
        FriendReceiveRequest = 2,
        FriendSendRequest = 3,
        NoteUpdate = 4,
        GroupChatProfileUpdate = 5,
        GroupChatMemberUpdate = 6,
        GroupChatJoinOrLeave = 7,
        ChatListUpdate = 8,
        MutedNoteUpdate = 9,
        NoteReadNumUpdate = 10,
        OtherUserOnlineStatusUpdate = 11,
    }
}
