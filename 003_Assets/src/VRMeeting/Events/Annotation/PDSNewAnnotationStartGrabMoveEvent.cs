using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSNewAnnotationStartGrabMoveEvent
    {
        /// <summary>
        /// Hand that starts the grab move. The end event names it again.
        /// </summary>
        public readonly Hand handId;

        public PDSNewAnnotationStartGrabMoveEvent(Hand inHandId)
        {
            handId = inHandId;
        }
    }
}
