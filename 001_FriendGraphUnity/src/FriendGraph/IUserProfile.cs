namespace FriendGraph
{
    /// <summary>
    /// Adds nothing to IUserRelationship; a profile has the same members.
    /// </summary>
    public interface IUserProfile : IUserRelationship
    {
    }
}
