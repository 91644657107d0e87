using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the bulletin agenda ui is shown or hidden.
    public class VfbBulletinAgendaUiVisibleEvent
    {
        /// <summary>
        /// Identifies which ui instance changed. isVisible gives its new state.
        /// </summary>
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public VfbBulletinAgendaUiVisibleEvent(GameObject inUiObject, bool inIsVisible)
        {
            uiObject = inUiObject;
            isVisible = inIsVisible;
        }
    }
}
