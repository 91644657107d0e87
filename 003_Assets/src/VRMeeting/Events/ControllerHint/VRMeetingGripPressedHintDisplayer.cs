using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The hint of the grip button: the command bound to it. </summary>
    public class VRMeetingGripPressedHintDisplayer : VRMeetingHintDisplayer
    {
        public override ButtonId GetButtonId()
        {
            return ButtonId.GRIP;
        }

        /// <summary>
        /// No manager instance or no bound command yields an empty key, which makes the base class
        /// remove the grip hint.
        /// </summary>
        protected override string GetHintNameKey(Hand hand)
        {
            if (VRMeetingControllerHotKeyManager.instance == null)
            {
                return string.Empty;
            }
            Command command = VRMeetingControllerHotKeyManager.instance.GetGripButtonCommand(hand);
            return command != null ? command.HintNameKey : string.Empty;
        }
    }
}
