using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The hint of the trigger: the command bound to pressing it. </summary>
    public class VRMeetingTriggerPressedHintDisplayer : VRMeetingHintDisplayer
    {
        public override ButtonId GetButtonId()
        {
            return ButtonId.TRIGGER;
        }

        /// <summary>
        /// Empty key when the hotkey manager is missing or no command is bound to the trigger, so
        /// no trigger hint is shown.
        /// </summary>
        protected override string GetHintNameKey(Hand hand)
        {
            if (VRMeetingControllerHotKeyManager.instance == null)
            {
                return string.Empty;
            }
            Command command = VRMeetingControllerHotKeyManager.instance.GetTriggerButtonPressedCommand(hand);
            return command != null ? command.HintNameKey : string.Empty;
        }
    }
}
