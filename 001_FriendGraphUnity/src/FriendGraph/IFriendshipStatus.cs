/*
 * A user with a settable friendship Status string and a long CreateTime.
 */
namespace FriendGraph
{
    public interface IFriendshipStatus : IUser
    {
        string Status { get; set; }

        long CreateTime { get; set; }
    }
}
