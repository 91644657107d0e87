namespace FriendGraph
{
    /// <summary>
    /// A range of users, each with its relationship to the current user.
    /// </summary>
    public interface IUsers : IDatas<IUserRelationship>, IDataRange
    {
    }
}
