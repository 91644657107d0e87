using UnityEngine;

namespace VRMeeting.Events.PDS
{
    /// <summary> The settings panel was shown or hidden. </summary>
    public class PDSSettingsPanelVisibleEvent
    {
        /// <summary>
        /// The panel object whose visibility changed; isVisible gives its new state.
        /// </summary>
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public PDSSettingsPanelVisibleEvent(GameObject uiObject, bool isVisible)
        {
            this.uiObject = uiObject;
            this.isVisible = isVisible;
        }
    }
}
