namespace FriendGraph.Business
{
    /// <summary>
    /// A community user that also carries an IDomainName.
    /// </summary>
    public interface IBusinessUserInfo : IUser, IDomainName
    {
    }
}
