/*
 * Immutable message that pairs a UI GameObject with a visibility flag; both fields are set once in
 * the constructor and then only read.
 */
using UnityEngine;

namespace VRMeeting.Events.UserLoginEvent
{
    public class LoadingProgressUiVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public LoadingProgressUiVisibleEvent(GameObject theObject, bool isVisible)
        {
            uiObject = theObject;
            this.isVisible = isVisible;
        }
    }
}
