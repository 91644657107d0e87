using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the calendar ui is shown or hidden.
    public class VfbCalendarVisibleEvent
    {
        /// <summary>
        /// Identifies which calendar instance changed. isVisible gives its new state.
        /// </summary>
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public VfbCalendarVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
