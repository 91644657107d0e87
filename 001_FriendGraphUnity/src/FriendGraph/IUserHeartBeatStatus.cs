namespace FriendGraph
{
    // What the server answers to a heartbeat: the user's online status and location.
    public interface IUserHeartBeatStatus : IIri, IOnlineStatus, IOnlineLocation
    {
    }
}
