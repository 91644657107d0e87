using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the select container ui is shown or hidden.
    public class VfbSelectContainerUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the select container ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbSelectContainerUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
