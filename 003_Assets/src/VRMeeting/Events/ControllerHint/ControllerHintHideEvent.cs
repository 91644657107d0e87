using CommonComponent;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The controller hints of a hand were hidden. </summary>
    public class ControllerHintHideEvent
    {
        /// <summary>
        /// Tells receivers which hand's hints to treat as hidden.
        /// </summary>
        public readonly Hand hand;

        public ControllerHintHideEvent(Hand hand)
        {
            this.hand = hand;
        }
    }
}
