/*
 * Screen capture modes, normal or selfie, with NormalMode at 0.
 */
namespace VRMeeting.ScreenCapture
{
    public enum ScreenCaptureMode
    {
        NormalMode,
        SelfieMode
    }
}
