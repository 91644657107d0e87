using CommonComponent;

namespace VRMeeting.Events.Annotation
{
    public class PDSCloseAnnotationOptionMenuEvent
    {
        /// <summary>
        /// Hand whose annotation option menu is to be closed.
        /// </summary>
        public readonly Hand hand;

        public PDSCloseAnnotationOptionMenuEvent(Hand inHand)
        {
            hand = inHand;
        }
    }
}
