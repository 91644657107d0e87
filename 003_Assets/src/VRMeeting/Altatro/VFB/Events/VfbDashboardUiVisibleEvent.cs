using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the dashboard ui is shown or hidden.
    public class VfbDashboardUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the dashboard ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbDashboardUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
