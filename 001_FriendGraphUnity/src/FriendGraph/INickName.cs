/*
 * Settable NickName string; IUser extends it, so every user has one.
 */
namespace FriendGraph
{
    public interface INickName
    {
        string NickName { get; set; }
    }
}
