/*
 * Friend group notification codes: 1 for members added, 2 for members removed.
 */
namespace FriendGraph.Model
{
    internal enum WSFriendGroupNotificationCode
    {
        Add = 1,
        Remove = 2,
    }
}
