using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the invite participant ui is shown or hidden.
    public class VfbInviteParticipantUiVisibleEvent
    {
        public readonly GameObject uiObject;
        /// <summary>
        /// True when the invite ui was shown, false when it was hidden.
        /// </summary>
        public readonly bool isVisible;

        public VfbInviteParticipantUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
