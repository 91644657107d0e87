/*
 * Reports the minimap panel's UI GameObject and whether it is now visible, so one event type
 * covers both showing and hiding.
 */
using UnityEngine;

namespace VRMeeting.Events.Minimap
{
    public class MinimapPanelVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public MinimapPanelVisibleEvent(GameObject theObject, bool isVisible)
        {
            this.uiObject = theObject;
            this.isVisible = isVisible;
        }
    }
}
