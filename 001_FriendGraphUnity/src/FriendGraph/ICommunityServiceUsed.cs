/*
 * An IsUsed flag and a UserId string, mixed into IBusinessUserStatus.
 */
namespace FriendGraph
{
    public interface ICommunityServiceUsed
    {
        bool IsUsed { get; }

        string UserId { get; }
    }
}
