/*
 * A settable ListFriend flag for the types that implement it.
 */
namespace FriendGraph
{
    public interface IListFriend
    {
        bool ListFriend { get; set; }
    }
}
