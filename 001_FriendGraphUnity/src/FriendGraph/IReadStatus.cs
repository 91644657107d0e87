/*
 * Read status of an iri-identified item, with its unread count.
 */
namespace FriendGraph
{
    public interface IReadStatus : IIri
    {
        public int UnreadCount { get; }
    }
}
