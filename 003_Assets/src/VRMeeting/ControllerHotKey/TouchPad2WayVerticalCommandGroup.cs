using System.Collections.Generic;
using VRMeeting.Commands;

namespace VRMeeting.ControllerHotKey
{
    /// <summary> Commands for the upper and the lower half of the touchpad. </summary>
    public class TouchPad2WayVerticalCommandGroup : TouchPadCommandGroup
    {
        public Command touchPad2WayUpButtonCommand = null;
        public Command touchPad2WayDownButtonCommand = null;

        public override TouchPadDivision CurrentTouchPadDivision => TouchPadDivision.UpDown;

        /// <summary>
        /// Yields up before down; null slots are dropped by RebuildCommandList, so CommandList can
        /// hold fewer than two.
        /// </summary>
        protected override IEnumerable<Command> BoundCommands()
        {
            yield return touchPad2WayUpButtonCommand;
            yield return touchPad2WayDownButtonCommand;
        }
    }
}
