using FriendGraph;

namespace VRMeeting.Events.FriendGraph
{
    // The read count of notes of a chat changed.
    public class FriendGraphNoteReadNumberChanged
    {
        public string targetActorIri;
        public INoteReadNotification.INoteRead[] notes;

        /// <summary>
        /// The array reference is kept, not copied, so later changes by the sender show here.
        /// </summary>
        public FriendGraphNoteReadNumberChanged(string targetActorIri, INoteReadNotification.INoteRead[] notes)
        {
            this.targetActorIri = targetActorIri;
            this.notes = notes;
        }
    }
}
