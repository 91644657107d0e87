using System.Collections.Generic;
using VRMeeting.Commands;

namespace VRMeeting.ControllerHotKey
{
    /// <summary> Commands for the four quarters (up, down, left, right) of the touchpad. </summary>
    public class TouchPad4WayCommandGroup : TouchPadCommandGroup
    {
        public Command touchPad4WayUpButtonCommand = null;
        public Command touchPad4WayDownButtonCommand = null;
        public Command touchPad4WayLeftButtonCommand = null;
        public Command touchPad4WayRightButtonCommand = null;

        public override TouchPadDivision CurrentTouchPadDivision => TouchPadDivision.UpDownLeftRight;

        /// <summary>
        /// Order is up, down, left, right; null slots are dropped, so a position in CommandList
        /// does not name a fixed quarter.
        /// </summary>
        protected override IEnumerable<Command> BoundCommands()
        {
            yield return touchPad4WayUpButtonCommand;
            yield return touchPad4WayDownButtonCommand;
            yield return touchPad4WayLeftButtonCommand;
            yield return touchPad4WayRightButtonCommand;
        }
    }
}
