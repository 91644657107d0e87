/*
 * Adds cursor and controller haptic feedback to the per-hand hover callbacks of IVRWidget.
 */
using CommonComponent;

namespace VRMeeting.UI
{
    public class PointableWidget : IVRWidget
    {
        public virtual void OnEverySingleHandHoverEnter(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
            CreateCursor(hand, info);
            HapticPulseController(hand, info);
        }

        public virtual void OnEverySingleHandHoverStay(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
            MoveCursor(hand, info);
        }

        /// <summary>
        /// Exit removes the cursor and pulses the controller again, mirroring enter.
        /// </summary>
        public virtual void OnEverySingleHandHoverExit(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
            DestroyCursor(hand, info);
            HapticPulseController(hand, info);
        }
    }
}
