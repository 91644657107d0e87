namespace FriendGraph
{
    // A user as most server requests return it: the user, the friendship with the current user, and where the user is online.
    public interface IUserRelationship : IUserStatus, IFriendshipStatus, IHeadIconDataUrl, IOnlineStatus, IOnlineLocation, IFavorite, ISnapshotDataUrl, ICommunityServiceUsed
    {
    }
}
