namespace FriendGraph.Business
{
    /// <summary>
    /// The status part of a business user. It adds org ids and a phone number to status and e-mail.
    /// </summary>
    public interface IBusinessUserStatus : IUserStatus, IEmail, ICommunityServiceUsed
    {
        string[] OrgIds { get; }

        string Phone { get; }
    }

    // A user of the business (org) community: status, e-mail and orgs, picture and where the user is online.
    public interface IBusinessUser : IBusinessUserStatus, IFriendshipStatus, IHeadIconDataUrl, IOnlineStatus, IOnlineLocation, IFavorite, ISnapshotDataUrl
    {
    }
}
