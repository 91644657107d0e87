using CommonComponent;

namespace VRMeeting.Altatro.Events
{
    // Raised when a hand stops hovering a destination button.
    public class AltatroDestBtnHoverExitEvent
    {
        /// <summary>
        /// Tells listeners which hand left, so two hands can be told apart.
        /// </summary>
        public readonly Hand hand;

        public AltatroDestBtnHoverExitEvent(Hand inHand)
        {
            hand = inHand;
        }
    }
}
