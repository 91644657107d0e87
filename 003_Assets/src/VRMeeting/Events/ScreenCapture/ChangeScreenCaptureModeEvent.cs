/*
 * Carries one ScreenCaptureMode value, readonly after the constructor copies it; the message has
 * no other state and no behavior.
 */
#region Namespaces

using VRMeeting.ScreenCapture;
#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class ChangeScreenCaptureModeEvent
    {
        #region Members

        public readonly ScreenCaptureMode captureMode;

        #endregion

        #region Constructors
        public ChangeScreenCaptureModeEvent(ScreenCaptureMode captureMode)
        {
            this.captureMode = captureMode;
        }

        #endregion
    }

    #endregion
}
