/*
 * Websocket response kinds: echo, notification, user notification and friend group notification.
 */
namespace FriendGraph.Model
{
    internal enum WSResKind
    {
        Echo = 0,
        Notification = 1,
        UserNotification = 2,
        FriendGroupNotification = 6,
    }
}
