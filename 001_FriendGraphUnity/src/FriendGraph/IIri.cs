/*
 * Read-only Iri string shared by users, notes, read status and several notifications.
 */
namespace FriendGraph
{
    public interface IIri
    {
        string Iri { get; }
    }
}
