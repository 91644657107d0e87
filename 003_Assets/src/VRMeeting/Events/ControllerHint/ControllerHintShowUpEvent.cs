using CommonComponent;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The controller hints of a hand were shown. </summary>
    public class ControllerHintShowUpEvent
    {
        /// <summary>
        /// Tells receivers which hand's hints are now on screen.
        /// </summary>
        public readonly Hand hand;

        public ControllerHintShowUpEvent(Hand hand)
        {
            this.hand = hand;
        }
    }
}
