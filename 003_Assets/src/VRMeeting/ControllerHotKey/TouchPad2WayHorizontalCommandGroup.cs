using System.Collections.Generic;
using VRMeeting.Commands;

namespace VRMeeting.ControllerHotKey
{
    /// <summary> Commands for the left and the right half of the touchpad. </summary>
    public class TouchPad2WayHorizontalCommandGroup : TouchPadCommandGroup
    {
        public Command touchPad2WayLeftButtonCommand = null;
        public Command touchPad2WayRightButtonCommand = null;

        public override TouchPadDivision CurrentTouchPadDivision => TouchPadDivision.LeftRight;

        /// <summary>
        /// Yields left before right; unset slots come out as null and RebuildCommandList drops
        /// them.
        /// </summary>
        protected override IEnumerable<Command> BoundCommands()
        {
            yield return touchPad2WayLeftButtonCommand;
            yield return touchPad2WayRightButtonCommand;
        }
    }
}
