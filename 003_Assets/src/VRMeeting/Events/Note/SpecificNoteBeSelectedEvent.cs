using UnityEngine;

namespace VRMeeting.Events.Note
{
    /// <summary>
    /// Carries the selected note object, which stays fixed for the event's lifetime.
    /// </summary>
    public class SpecificNoteBeSelectedEvent
    {
        public readonly GameObject note;

        public SpecificNoteBeSelectedEvent(GameObject inNote)
        {
            note = inNote;
        }
    }
}
