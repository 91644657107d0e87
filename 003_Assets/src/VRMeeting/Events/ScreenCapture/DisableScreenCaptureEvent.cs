/*
 * Carries one target hand, set once by the constructor; its shape matches the enable message,
 * differing only in type.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class DisableScreenCaptureEvent
    {
        #region Members

        public readonly CommonComponent.Hand targetHand;

        #endregion

        #region Constructors

        public DisableScreenCaptureEvent(CommonComponent.Hand targetHand)
        {
            this.targetHand = targetHand;
        }

        #endregion
    }

    #endregion
}
