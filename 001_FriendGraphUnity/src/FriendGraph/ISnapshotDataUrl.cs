/*
 * Settable snapshot data URL string, mixed into IBusinessUser.
 */
namespace FriendGraph
{
    public interface ISnapshotDataUrl
    {
        string SnapshotDataUrl { get; set; }
    }
}
