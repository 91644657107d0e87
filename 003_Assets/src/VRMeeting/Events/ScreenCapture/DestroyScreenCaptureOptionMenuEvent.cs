/*
 * Carries one hand value, menuSelectedHand, readonly after construction; it has the same shape as
 * the tool messages that name a target hand.
 */
#region Namespaces

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class DestroyScreenCaptureOptionMenuEvent
    {
        #region Members

        public readonly CommonComponent.Hand menuSelectedHand;

        #endregion

        #region Constructors
        public DestroyScreenCaptureOptionMenuEvent(CommonComponent.Hand menuSelectedHand)
        {
            this.menuSelectedHand = menuSelectedHand;
        }

        #endregion
    }

    #endregion
}
