/*
 * Carries one int, currentNumber, stored unchecked, so zero or negative values pass through.
 */
namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureCountEvent
    {
        public readonly int currentNumber;

        public ScreenCaptureCountEvent(int currentNumber)
        {
            this.currentNumber = currentNumber;
        }

    }
}
