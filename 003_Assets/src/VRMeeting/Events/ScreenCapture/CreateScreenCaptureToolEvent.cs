/*
 * Carries the target hand as a CommonComponent.Hand value, set once; the constructor stores it
 * without checking which hand is given.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class CreateScreenCaptureToolEvent
    {
        #region Members

        public readonly CommonComponent.Hand targetHand;

        #endregion

        #region Constructors

        public CreateScreenCaptureToolEvent(CommonComponent.Hand targetHand)
        {
            this.targetHand = targetHand;
        }

        #endregion
    }

    #endregion
}
