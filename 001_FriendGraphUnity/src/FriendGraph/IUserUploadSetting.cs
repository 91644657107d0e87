/*
 * A user with a read-only UploadAccept flag.
 */
namespace FriendGraph
{
    public interface IUserUploadSetting : IUser
    {
        bool UploadAccept { get; }
    }
}
