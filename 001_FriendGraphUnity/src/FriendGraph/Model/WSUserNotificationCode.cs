/*
 * User notification codes; Status shares the value 4 with WSNotificationCode.NoteUpdate.
 */
namespace FriendGraph.Model
{
    internal enum WSUserNotificationCode
    {
        Status = 4,
    }
}
