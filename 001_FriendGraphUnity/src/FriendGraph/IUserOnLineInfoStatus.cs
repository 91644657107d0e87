namespace FriendGraph
{
    // A user with the online status and location.
    public interface IUserOnLineInfoStatus : IUser, IUserHeartBeatStatus
    {
    }
}
