using UnityEngine;

namespace VRMeeting.Events.Note
{
    /// <summary>
    /// Carries the note whose menu closes; the reference is set once here.
    /// </summary>
    public class CloseNoteMenuEvent
    {
        public readonly GameObject note;

        public CloseNoteMenuEvent(GameObject inNote)
        {
            note = inNote;
        }
    }
}
