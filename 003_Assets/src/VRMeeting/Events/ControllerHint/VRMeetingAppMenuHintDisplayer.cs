using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The hint of the application menu button: the command bound to it. </summary>
    public class VRMeetingAppMenuHintDisplayer : VRMeetingHintDisplayer
    {
        public override ButtonId GetButtonId()
        {
            return ButtonId.APPLICATION_MENU;
        }

        /// <summary>
        /// Empty when the hotkey manager does not exist yet or nothing is bound; the base class
        /// then removes the hint instead of showing one.
        /// </summary>
        protected override string GetHintNameKey(Hand hand)
        {
            if (VRMeetingControllerHotKeyManager.instance == null)
            {
                return string.Empty;
            }
            Command command = VRMeetingControllerHotKeyManager.instance.GetAppMenuButtonCommand(hand);
            return command != null ? command.HintNameKey : string.Empty;
        }
    }
}
