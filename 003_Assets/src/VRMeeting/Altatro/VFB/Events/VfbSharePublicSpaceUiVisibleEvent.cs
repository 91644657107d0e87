using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the share public space ui is shown or hidden.
    public class VfbSharePublicSpaceUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the share ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbSharePublicSpaceUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
