using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // A note of a chat arrived or changed (mutedNote: in a muted chat).
    public class FriendGraphNoteChanged
    {
        public string chatIri;
        public INote note;
        public bool mutedNote;

        /// <summary>
        /// Values are stored as given; a null note or chatIri is not rejected here.
        /// </summary>
        public FriendGraphNoteChanged(string chatIri, INote note, bool mutedNote)
        {
            this.chatIri = chatIri;
            this.note = note;
            this.mutedNote = mutedNote;
        }
    }
}
