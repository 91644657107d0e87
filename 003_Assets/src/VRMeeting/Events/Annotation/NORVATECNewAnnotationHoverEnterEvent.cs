using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    /// <summary>
    /// Sent when a hand starts to hover, with its input info.
    /// </summary>
    public class NORVATECNewAnnotationHoverEnterEvent
    {
        public readonly Hand hand;
        public readonly InputInfo info;

        public NORVATECNewAnnotationHoverEnterEvent(Hand inHand, InputInfo inInfo)
        {
            hand = inHand;
            info = inInfo;
        }
    }
}
