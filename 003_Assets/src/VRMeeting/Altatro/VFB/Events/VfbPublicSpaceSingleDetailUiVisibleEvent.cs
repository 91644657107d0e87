using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the public space detail ui is shown or hidden.
    public class VfbPublicSpaceSingleDetailUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the detail ui was shown, false when it was hidden, for uiObject.
        /// </summary>
        public readonly bool isVisible;

        public VfbPublicSpaceSingleDetailUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
