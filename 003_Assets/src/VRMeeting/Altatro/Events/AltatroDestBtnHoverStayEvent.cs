using CommonComponent;

namespace VRMeeting.Altatro.Events
{
    // Raised while a hand hovers a destination button.
    public class AltatroDestBtnHoverStayEvent
    {
        /// <summary>
        /// Tells listeners which hand is hovering, so two hands can be told apart.
        /// </summary>
        public readonly Hand hand;

        public AltatroDestBtnHoverStayEvent(Hand inHand)
        {
            hand = inHand;
        }
    }
}
