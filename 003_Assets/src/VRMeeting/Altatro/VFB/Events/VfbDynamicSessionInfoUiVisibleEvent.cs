using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the session info ui is shown or hidden.
    public class VfbDynamicSessionInfoUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the session info ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbDynamicSessionInfoUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
