namespace FriendGraph
{
    /// <summary>
    /// Binds IChatBase to IUserRelationship, the user type most requests return.
    /// </summary>
    public interface IChat : IChatBase<IUserRelationship>
    {
    }
}
