/*
 * A read-only ShowOnlineLocation flag for the types that implement it.
 */
namespace FriendGraph
{
    public interface IShowOnlineLocation
    {
        bool ShowOnlineLocation { get; }
    }
}
