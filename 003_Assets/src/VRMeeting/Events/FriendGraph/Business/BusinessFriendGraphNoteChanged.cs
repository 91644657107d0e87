using FriendGraph.Business;

namespace VRMeeting.Events.FriendGraph.Business
{
    // A note of a business chat arrived or changed (mutedNote: in a muted chat).
    public class BusinessFriendGraphNoteChanged
    {
        public string chatIri;
        public IBusinessNote note;
        public bool mutedNote;

        /// <summary>
        /// chatIri identifies the chat the note belongs to; note is kept by reference, not copied.
        /// </summary>
        public BusinessFriendGraphNoteChanged(string chatIri, IBusinessNote note, bool mutedNote)
        {
            this.chatIri = chatIri;
            this.note = note;
            this.mutedNote = mutedNote;
        }
    }
}
