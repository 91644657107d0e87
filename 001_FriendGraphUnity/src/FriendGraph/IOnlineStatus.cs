/*
 * Settable online status string, also the payload of OnUserOnlineStatusUpdate notifications.
 */
namespace FriendGraph
{
    public interface IOnlineStatus
    {
        string OnlineStatus { get; set; }
    }
}
