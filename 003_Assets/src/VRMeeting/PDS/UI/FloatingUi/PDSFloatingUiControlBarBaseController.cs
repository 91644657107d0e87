using UnityEngine;

namespace VRMeeting.PDS.UI.FloatingUi
{
    /// <summary>
    /// The bar under a floating window, which the hand tracking controller uses to drag the window.
    /// </summary>
    public class PDSFloatingUiControlBarBaseController : MonoBehaviour
    {
        protected PDSStackUiHandTrackingController handTrackingController = null;

        public PDSStackUiHandTrackingController HandTrackingController => handTrackingController;

        /// <summary>
        /// Kept for dragging the window; it is cleared when the bar is destroyed.
        /// </summary>
        public virtual void SetupHandTrackingController(PDSStackUiHandTrackingController inHandTrackingController)
        {
            handTrackingController = inHandTrackingController;
        }

        /// <summary>
        /// Overrides should call base so the controller reference is dropped.
        /// </summary>
        protected virtual void OnDestroy()
        {
            handTrackingController = null;
        }
    }
}
