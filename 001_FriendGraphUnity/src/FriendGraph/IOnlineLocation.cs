/*
 * Settable online location name and URL strings for the types that implement it.
 */
namespace FriendGraph
{
    public interface IOnlineLocation
    {
        string OnlineLocation { get; set; }
        string OnlineLocationUrl { get; set; }
    }
}
