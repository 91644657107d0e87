using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.ControllerHotKey;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The hint of the touchpad: the command bound to touching the whole pad. </summary>
    public class VRMeetingTouchPadTouchedHintDisplayer : VRMeetingHintDisplayer
    {
        public override ButtonId GetButtonId()
        {
            return ButtonId.TOUCH_PAD;
        }

        protected override string GetHintNameKey(Hand hand)
        {
            if (VRMeetingControllerHotKeyManager.instance == null)
            {
                return string.Empty;
            }
            // Only a TouchPadSingleCommandGroup has a whole-pad command; any other group type, or
            // none, gives an empty key and no hint.
            TouchPadSingleCommandGroup group = VRMeetingControllerHotKeyManager.instance.GetTouchPadTouchedCommandGroup(hand) as TouchPadSingleCommandGroup;
            Command command = group != null ? group.touchPadWholeButtonCommand : null;
            return command != null ? command.HintNameKey : string.Empty;
        }
    }
}
