/*
 * Read-only PreferredUsername string, part of every IUser.
 */
namespace FriendGraph
{
    public interface IPreferredUsername
    {
        string PreferredUsername { get; }
    }
}
