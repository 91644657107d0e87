using FriendGraph;

namespace VRMeeting.Events.FriendGraph.Business
{
    // The read count of notes of a business chat changed.
    public class BusinessFriendGraphNoteReadNumberChanged
    {
        public string targetActorIri;
        /// <summary>
        /// The array is stored as passed; readers see any later change the raiser makes to it.
        /// </summary>
        public INoteReadNotification.INoteRead[] notes;

        public BusinessFriendGraphNoteReadNumberChanged(string targetActorIri, INoteReadNotification.INoteRead[] notes)
        {
            this.targetActorIri = targetActorIri;
            this.notes = notes;
        }
    }
}
