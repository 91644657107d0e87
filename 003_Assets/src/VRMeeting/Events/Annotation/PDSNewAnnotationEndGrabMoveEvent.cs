using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSNewAnnotationEndGrabMoveEvent
    {
        /// <summary>
        /// Hand that ends the grab move, as in the start event.
        /// </summary>
        public readonly Hand handId;

        public PDSNewAnnotationEndGrabMoveEvent(Hand inHandId)
        {
            handId = inHandId;
        }
    }
}
