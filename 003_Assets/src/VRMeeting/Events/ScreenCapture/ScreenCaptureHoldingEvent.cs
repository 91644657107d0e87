/*
 * Carries one flag saying whether the capture tool is on a hand, fixed at construction.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureHoldingEvent
    {
        public readonly bool isScreenCaptureToolOnHand;

        public ScreenCaptureHoldingEvent(bool isScreenCaptureToolOnHand)
        {
            this.isScreenCaptureToolOnHand = isScreenCaptureToolOnHand;
        }
    }
}
