/*
 * Group chat summary: an iri, a name and an int last-note create time.
 */
namespace FriendGraph
{
    public interface IGroupChatInfo : IIri
    {
        string Name { get; }

        int LastNoteCreateTime { get; }
    }
}
