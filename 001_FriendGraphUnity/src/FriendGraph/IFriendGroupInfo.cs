namespace FriendGraph
{
    // A friend group with its members' online information.
    public interface IFriendGroupInfo : IFriendGroupBase<IUserOnLineInfoStatus>
    {
    }
}
