/*
 * Carries one target hand, readonly after construction, and matches the disable message field for
 * field, so only the type tells the two apart.
 */
#region Namespaces

    using UnityEngine;

#endregion

namespace VRMeeting.Events.ScreenCapture
{
    #region Classes

    public class EnableScreenCaptureEvent
    {
        #region Members

        public readonly CommonComponent.Hand targetHand;

        #endregion

        #region Constructors

        public EnableScreenCaptureEvent(CommonComponent.Hand targetHand)
        {
            this.targetHand = targetHand;
        }

        #endregion
    }

    #endregion
}
