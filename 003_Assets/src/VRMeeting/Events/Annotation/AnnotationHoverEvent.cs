using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// A hand hovers an annotation. enter is true when the hover starts and false when it ends.
    /// </summary>
    public class AnnotationHoverEvent
    {
        public readonly bool enter;
        public readonly Hand hand;
        public readonly bool isPublished;

        public AnnotationHoverEvent(bool inEnter, Hand inHand, bool inIsPublished)
        {
            enter = inEnter;
            hand = inHand;
            isPublished = inIsPublished;
        }
    }
}
