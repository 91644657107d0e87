/*
 * Reports the upload log menu's UI GameObject and whether it is now visible, so one event covers
 * both showing and hiding.
 */
using UnityEngine;

namespace VRMeeting.Events.Log
{
    public class UploadLogMenuVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public UploadLogMenuVisibleEvent(GameObject theObject, bool isVisible)
        {
            this.uiObject = theObject;
            this.isVisible = isVisible;
        }
    }
}
