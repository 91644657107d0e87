using System.Collections.Generic;
using VRMeeting.Commands;

namespace VRMeeting.ControllerHotKey
{
    /// <summary> One command for the whole touchpad. </summary>
    public class TouchPadSingleCommandGroup : TouchPadCommandGroup
    {
        public Command touchPadWholeButtonCommand = null;

        public override TouchPadDivision CurrentTouchPadDivision => TouchPadDivision.Single;

        /// <summary>
        /// Yields a single slot; when it is null, CommandList is empty.
        /// </summary>
        protected override IEnumerable<Command> BoundCommands()
        {
            yield return touchPadWholeButtonCommand;
        }
    }
}
