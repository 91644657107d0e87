using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSCreateAnnotationToolEvent
    {
        public readonly Hand hand;
        /// <summary>
        /// True to open the annotation tool on hand, false to close it.
        /// </summary>
        public readonly bool open;

        public PDSCreateAnnotationToolEvent(Hand inHand, bool inOpen)
        {
            hand = inHand;
            open = inOpen;
        }
    }
}
