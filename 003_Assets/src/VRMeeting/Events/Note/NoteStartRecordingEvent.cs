using UnityEngine;

namespace VRMeeting.Events.Note
{
    /// <summary>
    /// Carries the note object whose recording starts; the reference never changes.
    /// </summary>
    public class NoteStartRecordingEvent
    {
        public readonly GameObject note;

        public NoteStartRecordingEvent(GameObject inNote)
        {
            note = inNote;
        }
    }
}
