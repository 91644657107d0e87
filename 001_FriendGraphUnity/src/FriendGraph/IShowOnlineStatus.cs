/*
 * A read-only ShowOnlineStatus flag for the types that implement it.
 */
namespace FriendGraph
{
    public interface IShowOnlineStatus
    {
        bool ShowOnlineStatus { get; }
    }
}
