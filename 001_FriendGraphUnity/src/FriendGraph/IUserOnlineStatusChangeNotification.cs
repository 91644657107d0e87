/*
 * Status change payload: an iri, an online status and an array of locations.
 */
namespace FriendGraph
{
    public interface IUserOnlineStatusChangeNotification : IIri, IOnlineStatus
    {
        IUserLocation[] Locations { get; }
    }
}
