/*
 * A read-only Favorite flag, mixed into IBusinessUser.
 */
namespace FriendGraph
{
    public interface IFavorite
    {
        bool Favorite { get; }
    }
}
