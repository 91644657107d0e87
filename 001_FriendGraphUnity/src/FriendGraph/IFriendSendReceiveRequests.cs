/*
 * Pairs the sent and the received friend request user collections.
 */
namespace FriendGraph
{
    public interface IFriendSendReceiveRequests
    {
        IUsers Send { get; }

        IUsers Receive { get; }
    }
}
