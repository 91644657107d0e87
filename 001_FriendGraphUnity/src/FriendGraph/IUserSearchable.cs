namespace FriendGraph
{
    /// <summary>
    /// A user together with its ISearchable setting, adding no members.
    /// </summary>
    public interface IUserSearchable : IUser, ISearchable
    {
    }
}
