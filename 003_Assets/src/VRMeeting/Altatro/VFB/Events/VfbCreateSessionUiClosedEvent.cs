using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the create session ui is closed.
    public class VfbCreateSessionUiClosedEvent
    {
        /// <summary>
        /// The closed ui instance, so listeners can tell which one closed.
        /// </summary>
        public readonly GameObject uiObject;

        public VfbCreateSessionUiClosedEvent(GameObject inUiObject)
        {
            uiObject = inUiObject;
        }
    }
}
