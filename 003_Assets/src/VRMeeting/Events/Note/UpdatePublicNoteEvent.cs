using UnityEngine;

namespace VRMeeting.Events.Note
{
    public class UpdatePublicNoteEvent
    {
        public readonly GameObject note;
        /// <summary>
        /// The note's new public state. False means the note is not public.
        /// </summary>
        public readonly bool isPublic;

        public UpdatePublicNoteEvent(GameObject inNote, bool inIsPublic)
        {
            note = inNote;
            isPublic = inIsPublic;
        }
    }
}
