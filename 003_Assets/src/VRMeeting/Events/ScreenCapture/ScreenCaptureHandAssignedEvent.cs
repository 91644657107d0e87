/*
 * Carries one hand in a public field that stays writable after construction.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureHandAssignedEvent
    {
        public CommonComponent.Hand hand;

        public ScreenCaptureHandAssignedEvent(CommonComponent.Hand hand)
        {
            this.hand = hand;
        }
    }
}
