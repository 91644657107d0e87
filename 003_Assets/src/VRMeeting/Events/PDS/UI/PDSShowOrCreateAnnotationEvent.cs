using CommonComponent;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Shows the annotation on a hand, creating it if needed. </summary>
    public class PDSShowOrCreateAnnotationEvent
    {
        /// <summary>
        /// The hand to show the annotation on. One event covers one hand.
        /// </summary>
        public readonly Hand hand;

        public PDSShowOrCreateAnnotationEvent(Hand hand)
        {
            this.hand = hand;
        }
    }
}
