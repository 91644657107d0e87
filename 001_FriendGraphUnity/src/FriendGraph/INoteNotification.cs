/*
 * Chat notification that carries a note alongside the target chat iri.
 */
namespace FriendGraph
{
    public interface INoteNotification : IChatNotification
    {
        INote Note { get; }
    }
}
