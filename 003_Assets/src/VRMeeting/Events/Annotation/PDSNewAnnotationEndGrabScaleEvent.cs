using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSNewAnnotationEndGrabScaleEvent
    {
        /// <summary>
        /// Hand that ends the grab scale, as in the start event.
        /// </summary>
        public readonly Hand handId;

        public PDSNewAnnotationEndGrabScaleEvent(Hand inHandId)
        {
            handId = inHandId;
        }
    }
}
