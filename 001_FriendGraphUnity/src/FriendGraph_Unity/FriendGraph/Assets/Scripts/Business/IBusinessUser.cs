namespace FriendGraph.Business
{
    public interface IBusinessUserStatus : IUserStatus, IEmail, ICommunityServiceUsed
    {
        string[] OrgIds { get; }

        string Phone { get; }
    }
}
