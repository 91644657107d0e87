using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the select org ui is shown or hidden.
    public class VfbSelectOrgUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the select org ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbSelectOrgUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
