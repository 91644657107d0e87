using System;
using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.Menu.Annotation
{
    // Bound to the touch pad while a note is hovered: holding it records speech into the note, releasing it stops.
    public class PersonalNoteRecordingCommand : Command
    {
        public Action<Hand> TouchPadUpPressDownCallback;
        public Action<Hand> TouchPadUpPressUpCallback;

        /// <summary>
        /// Either callback may be unset, and the press is then ignored. The pressing hand is passed
        /// on unchanged.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            TouchPadUpPressDownCallback?.Invoke(handId);
        }

        public override void ExecutePressUp(Hand handId)
        {
            TouchPadUpPressUpCallback?.Invoke(handId);
        }
    }
}
