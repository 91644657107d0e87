/*
 * Carries the GameObject of the live caption language selector UI that opened, readonly once set.
 */
using UnityEngine;

namespace VRMeeting.Events.LiveCaption
{
    public class LiveCaptionSelectLanguageOpenedEvent
    {
        public readonly GameObject uiObject;

        public LiveCaptionSelectLanguageOpenedEvent(GameObject uiObject)
        {
            this.uiObject = uiObject;
        }
    }
}
