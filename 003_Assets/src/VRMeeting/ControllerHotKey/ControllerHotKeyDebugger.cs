/*
 * Holding the 0 key for five seconds toggles an on-screen overlay that lists, for each hand, the
 * command chains the hotkey manager holds for every controller input. Button inputs are shown by
 * walking from the current command back through that hand's previous-command links. Touchpad
 * inputs walk a chain of command groups, and each group's division decides which directional
 * command chains are printed. Update sets the showDebugInfo flag and OnGUI reads it.
 */
using VRMeeting.Commands;
using UnityEngine;

namespace VRMeeting.ControllerHotKey
{
    public class ControllerHotKeyDebugger : MonoBehaviour
    {
        /// <summary>
        /// Flipped only by the five-second hold in Update; while false, OnGUI draws nothing.
        /// </summary>
        private bool showDebugInfo;
        /// <summary>
        /// Seconds the 0 key has been held without a break since the last toggle or release.
        /// </summary>
        private float cumulatedTime;

        private void Update()
        {
            if (Input.GetKey(KeyCode.Alpha0))
            {
                // Adds up frame time while the key stays down; at 60 fps this takes about 300
                // frames to reach five seconds.
                cumulatedTime += Time.deltaTime;
                if (cumulatedTime >= 5f)
                {
                    showDebugInfo = !showDebugInfo;
                    // Resetting here means that a key still held toggles again after another five
                    // seconds instead of on every following frame.
                    cumulatedTime = 0f;
                }
            }
            // Letting go before five seconds drops the partial hold, so short presses never add up
            // across separate presses.
            if (Input.GetKeyUp(KeyCode.Alpha0))
            {
                cumulatedTime = 0f;
            }
        }

        /// <summary>
        /// Returns one line: the title, then each command's runtime type in angle brackets,
        /// following the chosen hand's previous link until it reaches null. A null start gives just
        /// "title: ". For example, command A whose left link is B, whose left link is null, gives
        /// "title: &lt;A&gt; &lt;B&gt; " for LEFT.
        /// </summary>
        private string GetCommandStack(string title, Command command, CommonComponent.Hand hand)
        {
            string str = title + ": ";
            Command next;
            while (command != null)
            {
                str += "<" + command.GetType() + "> ";
                // Both hands' chains run through the same command objects, so the hand decides
                // which link to follow; any value other than LEFT follows the right-hand link.
                if (hand == CommonComponent.Hand.LEFT)
                    next = command.LeftHandPreviousCommand;
                else
                    next = command.RightHandPreviousCommand;
                command = next;
            }

            return str;
        }

        /// <summary>
        /// Multi-line version for the touchpad. It walks the group chain through the hand's
        /// previous-group links and, for each group, writes a header for its division plus one
        /// indented command chain for each direction.
        /// </summary>
        private string GetTouchPadCommandStack(string title, TouchPadCommandGroup commandGroup, CommonComponent.Hand hand)
        {
            string str = title + ":\n";
            TouchPadCommandGroup next;
            while (commandGroup != null)
            {
                // The division picks the subclass to cast to. If the cast fails, only the header
                // is written. An unlisted division writes nothing for that group, but the walk
                // still moves on to the previous group.
                switch (commandGroup.CurrentTouchPadDivision)
                {
                    case TouchPadDivision.Single:
                        str += "  Single command group\n";
                        TouchPadSingleCommandGroup singleCommandGroup = commandGroup as TouchPadSingleCommandGroup;
                        if (singleCommandGroup != null)
                        {
                            str += "    " + GetCommandStack("Single", singleCommandGroup.touchPadWholeButtonCommand, hand) + "\n";
                        }
                        break;
                    case TouchPadDivision.UpDown:
                        str += "  2-Way Vertical command group\n";
                        TouchPad2WayVerticalCommandGroup verticalCommandGroup = commandGroup as TouchPad2WayVerticalCommandGroup;
                        if (verticalCommandGroup != null)
                        {
                            str += "    " + GetCommandStack("Up", verticalCommandGroup.touchPad2WayUpButtonCommand, hand) + "\n";
                            str += "    " + GetCommandStack("Down", verticalCommandGroup.touchPad2WayDownButtonCommand, hand) + "\n";
                        }
                        break;
                    case TouchPadDivision.LeftRight:
                        str += "  2-Way Horizontal command group\n";
                        TouchPad2WayHorizontalCommandGroup horizontalCommandGroup = commandGroup as TouchPad2WayHorizontalCommandGroup;
                        if (horizontalCommandGroup != null)
                        {
                            str += "    " + GetCommandStack("Left", horizontalCommandGroup.touchPad2WayLeftButtonCommand, hand) + "\n";
                            str += "    " + GetCommandStack("Right", horizontalCommandGroup.touchPad2WayRightButtonCommand, hand) + "\n";
                        }
                        break;
                    case TouchPadDivision.UpDownLeftRight:
                        str += "  4-Way command group\n";
                        TouchPad4WayCommandGroup fourWayCommandGroup = commandGroup as TouchPad4WayCommandGroup;
                        if (fourWayCommandGroup != null)
                        {
                            // The 4-way layout prints its directions in the order Left, Right, Up,
                            // Down.
                            str += "    " + GetCommandStack("Left", fourWayCommandGroup.touchPad4WayLeftButtonCommand, hand) + "\n";
                            str += "    " + GetCommandStack("Right", fourWayCommandGroup.touchPad4WayRightButtonCommand, hand) + "\n";
                            str += "    " + GetCommandStack("Up", fourWayCommandGroup.touchPad4WayUpButtonCommand, hand) + "\n";
                            str += "    " + GetCommandStack("Down", fourWayCommandGroup.touchPad4WayDownButtonCommand, hand) + "\n";
                        }
                        break;
                    default:
                        break;
                }
                // The same hand rule as GetCommandStack applies here, but to group links.
                if (hand == CommonComponent.Hand.LEFT)
                    next = commandGroup.LeftHandPreviousCommandGroup;
                else
                    next = commandGroup.RightHandPreviousCommandGroup;
                commandGroup = next;
            }

            return str;
        }

        /// <summary>
        /// Runs on every GUI event and rebuilds every string each time; it does nothing while the
        /// overlay is toggled off.
        /// </summary>
        private void OnGUI()
        {
            if (showDebugInfo == false)
                return;
            // Colours every label drawn after this point in the current pass.
            GUI.contentColor = Color.yellow;
            // app menu button
            string leftAppMenu = GetCommandStack("Left App Menu", VRMeetingControllerHotKeyManager.instance.GetAppMenuButtonCommand(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
            // Single-line labels sit at x 10 and are stacked 20 px apart, from y 10 down to 190.
            GUI.Label(new Rect(10f, 10f, 900f, 20f), leftAppMenu);
            string rightAppMenu = GetCommandStack("Right App Menu", VRMeetingControllerHotKeyManager.instance.GetAppMenuButtonCommand(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
            GUI.Label(new Rect(10f, 30f, 900f, 20f), rightAppMenu);

            // trigger button
            {
                string leftTriggerPress = GetCommandStack("Left Trigger Press", VRMeetingControllerHotKeyManager.instance.GetTriggerButtonPressedCommand(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                GUI.Label(new Rect(10f, 10f, 900f, 20f), leftAppMenu);
                GUI.Label(new Rect(10f, 50f, 900f, 20f), leftTriggerPress);
                string rightTriggerPress = GetCommandStack("Right Trigger Press", VRMeetingControllerHotKeyManager.instance.GetTriggerButtonPressedCommand(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 70f, 900f, 20f), rightTriggerPress);
                string leftTriggerTouch = GetCommandStack("Left Trigger Touch", VRMeetingControllerHotKeyManager.instance.GetTriggerButtonTouchedCommand(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                GUI.Label(new Rect(10f, 90f, 900f, 20f), leftTriggerTouch);
                string rightTriggerTouch = GetCommandStack("Right Trigger Touch", VRMeetingControllerHotKeyManager.instance.GetTriggerButtonTouchedCommand(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 110f, 900f, 20f), rightTriggerTouch);
            }

            // grip button
            {
                string leftGrip = GetCommandStack("Left Grip", VRMeetingControllerHotKeyManager.instance.GetGripButtonCommand(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                GUI.Label(new Rect(10f, 130f, 900f, 20f), leftGrip);
                string rightGrip = GetCommandStack("Right Grip", VRMeetingControllerHotKeyManager.instance.GetGripButtonCommand(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 150f, 900f, 20f), rightGrip);
            }

            // pinch touch
            {
                string leftPinch = GetCommandStack("Left Pinch", VRMeetingControllerHotKeyManager.instance.GetHandTrackingPinchCommand(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                GUI.Label(new Rect(10f, 170f, 900f, 20f), leftPinch);
                string rightPinch = GetCommandStack("Right Pinch", VRMeetingControllerHotKeyManager.instance.GetHandTrackingPinchCommand(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 190f, 900f, 20f), rightPinch);
            }

            // touch pad button
            {
                // The title variable is reused for the right hand below.
                string title = "Left Touchpad Press";
                string leftTouchPadPress = GetTouchPadCommandStack(title, VRMeetingControllerHotKeyManager.instance.GetTouchPadPressedCommandGroup(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                // Touchpad blocks are 200 px tall because they span several lines, so they start
                // at y 210, 410, 610 and 810.
                GUI.Label(new Rect(10f, 210f, 900f, 200f), leftTouchPadPress);
                title = "Right Touchpad Press";
                string rightTouchPadPress = GetTouchPadCommandStack(title, VRMeetingControllerHotKeyManager.instance.GetTouchPadPressedCommandGroup(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 410f, 900f, 200f), rightTouchPadPress);
            }

            // touch pad touch
            {
                string title = "Left Touchpad Touch";
                string leftTouchPadTouch = GetTouchPadCommandStack(title, VRMeetingControllerHotKeyManager.instance.GetTouchPadTouchedCommandGroup(CommonComponent.Hand.LEFT), CommonComponent.Hand.LEFT);
                GUI.Label(new Rect(10f, 610f, 900f, 200f), leftTouchPadTouch);
                title = "Right Touchpad Touch";
                string rightTouchPadTouch = GetTouchPadCommandStack(title, VRMeetingControllerHotKeyManager.instance.GetTouchPadTouchedCommandGroup(CommonComponent.Hand.RIGHT), CommonComponent.Hand.RIGHT);
                GUI.Label(new Rect(10f, 810f, 900f, 200f), rightTouchPadTouch);
            }
        }
    }
}
