/*
 * Read-only Operation telling whether a notification adds, removes, patches, joins or leaves.
 */
namespace FriendGraph
{
    public interface IOperationNotification
    {
        Operation Operation { get; }
    }
}
