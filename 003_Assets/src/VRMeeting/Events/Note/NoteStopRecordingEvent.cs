using UnityEngine;

namespace VRMeeting.Events.Note
{
    /// <summary>
    /// Counterpart of NoteStartRecordingEvent and carries the same kind of note object.
    /// </summary>
    public class NoteStopRecordingEvent
    {
        public readonly GameObject note;

        public NoteStopRecordingEvent(GameObject inNote)
        {
            note = inNote;
        }
    }
}
