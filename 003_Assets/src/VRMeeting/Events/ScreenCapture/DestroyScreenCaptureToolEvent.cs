/*
 * Has no fields; unlike the create-tool message, it names no hand.
 */
namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class DestroyScreenCaptureToolEvent
    {
        #region Constructors

        public DestroyScreenCaptureToolEvent() { }

        #endregion
    }

    #endregion
}
