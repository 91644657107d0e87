using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the create session ui is opened.
    public class VfbCreateSessionUiOpenedEvent
    {
        /// <summary>
        /// Root object of the opened ui. It is readonly, so it is fixed once the event is built.
        /// </summary>
        public readonly GameObject uiObject;

        public VfbCreateSessionUiOpenedEvent(GameObject inUiObject)
        {
            uiObject = inUiObject;
        }
    }
}
