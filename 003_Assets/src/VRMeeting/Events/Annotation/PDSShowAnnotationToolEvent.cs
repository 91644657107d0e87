using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSShowAnnotationToolEvent
    {
        public readonly Hand hand;
        /// <summary>
        /// True to show the annotation tool on hand, false to hide it.
        /// </summary>
        public readonly bool show;

        public PDSShowAnnotationToolEvent(Hand inHand, bool inShow)
        {
            hand = inHand;
            show = inShow;
        }
    }
}
