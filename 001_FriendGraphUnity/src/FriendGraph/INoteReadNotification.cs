/*
 * Read-count update: a target note iri plus pairs of note iri and ReadNum.
 */
namespace FriendGraph
{
    public interface INoteReadNotification
    {
        string TargetNoteIri { get; }
        INoteRead[] Note { get; }
        public interface INoteRead {
            string NoteIri { get; }
            int ReadNum { get; }
        }
    }
}
