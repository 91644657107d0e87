/*
 * A location's name, URL and service strings, listed in status change notifications.
 */
namespace FriendGraph
{
    public interface IUserLocation
    {
        string Name { get; }
        string Url { get; }
        string Service { get; }
    }
}
