using System;

namespace VRMeeting.Events.Note
{
    // A note shared in the room: who wrote it, its text and where it is.
    [Serializable]
    public class SingleNoteData
    {
        public string ownerId;
        public string uid;
        public string title;
        public string text;
        /// <summary>
        /// No constructor sets pos and rot, so they stay null unless assigned.
        /// </summary>
        public NotePosData pos;
        public NoteRotData rot;
    }
}
