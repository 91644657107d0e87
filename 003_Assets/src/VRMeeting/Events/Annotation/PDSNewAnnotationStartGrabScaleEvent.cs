using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSNewAnnotationStartGrabScaleEvent
    {
        /// <summary>
        /// Hand that starts the grab scale. The end event names it again.
        /// </summary>
        public readonly Hand handId;

        public PDSNewAnnotationStartGrabScaleEvent(Hand inHandId)
        {
            handId = inHandId;
        }
    }
}
