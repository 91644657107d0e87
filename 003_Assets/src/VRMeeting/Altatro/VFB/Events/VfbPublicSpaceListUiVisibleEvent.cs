using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the public space list ui is shown or hidden.
    public class VfbPublicSpaceListUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the list ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbPublicSpaceListUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
