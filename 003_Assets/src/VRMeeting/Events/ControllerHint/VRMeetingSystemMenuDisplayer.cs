using CommonComponent;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary>
    /// The hint of the headset's own system menu button. Only headsets whose controllers have that button
    /// (showOtherSystem) show it; the app binds no command to it.
    /// </summary>
    public class VRMeetingSystemMenuDisplayer : VRMeetingHintDisplayer
    {
        readonly bool showOtherSystem;
        readonly bool showOnLeftHand;

        public VRMeetingSystemMenuDisplayer(bool showOtherSystem, bool showOnLeftHand)
        {
            this.showOtherSystem = showOtherSystem;
            this.showOnLeftHand = showOnLeftHand;
            // Detection is on only when the headset's controllers have that button.
            SetShouldDetect(showOtherSystem);
        }

        public override ButtonId GetButtonId()
        {
            return ButtonId.NOT_IMPLEMENTED_BUTTON;
        }

        /// <summary>
        /// The key is always empty, so the base class never shows text for this button and removes
        /// any callout it has.
        /// </summary>
        protected override string GetHintNameKey(Hand hand)
        {
            return string.Empty;
        }
    }
}
