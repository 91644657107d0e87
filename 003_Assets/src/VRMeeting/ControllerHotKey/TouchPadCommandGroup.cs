using System.Collections.Generic;
using VRMeeting.Commands;

namespace VRMeeting.ControllerHotKey
{
    /// <summary>
    /// The commands bound to the parts of a touchpad, for one way of dividing it (whole, up/down, left/right, four ways).
    /// Groups form a stack per hand: the previous group comes back when this one is emptied.
    /// </summary>
    public abstract class TouchPadCommandGroup
    {
        /// <summary>
        /// Filled only by RebuildCommandList; after a command field changes it is stale until that
        /// runs again.
        /// </summary>
        protected readonly List<Command> commandList = new List<Command>();

        public TouchPadCommandGroup LeftHandPreviousCommandGroup;
        public TouchPadCommandGroup RightHandPreviousCommandGroup;

        public abstract TouchPadDivision CurrentTouchPadDivision { get; }

        /// <summary> The commands bound in this group now. </summary>
        public IList<Command> CommandList => commandList;

        protected abstract IEnumerable<Command> BoundCommands();

        /// <summary> Collects the commands bound in this group again (after a command is bound or unbound). </summary>
        public void RebuildCommandList()
        {
            // Cleared first so that rebuilding again never adds a command twice.
            commandList.Clear();
            foreach (Command command in BoundCommands())
            {
                // A slot with nothing bound is left out, so every entry is non-null.
                if (command != null)
                {
                    commandList.Add(command);
                }
            }
        }

        /// <summary> Ends the presses going on for the commands of this group (it is covered or removed). </summary>
        public void Reset()
        {
            // Rebuilt first so a command bound since the last rebuild is reset too, and no null
            // reaches Reset.
            RebuildCommandList();
            foreach (Command command in commandList)
            {
                command.Reset();
            }
        }
    }
}
