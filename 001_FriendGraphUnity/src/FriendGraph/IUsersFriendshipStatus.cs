namespace FriendGraph
{
    /// <summary>
    /// Friendship statuses of several users, without a data range.
    /// </summary>
    public interface IUsersFriendshipStatus : IDatas<IFriendshipStatus>
    {
    }
}
