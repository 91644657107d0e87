/*
 * Carries a UI GameObject and whether it is visible; the false initializer is always replaced by
 * the constructor's value.
 */
using UnityEngine;

namespace VRMeeting.Events.UI {

    public class AltatroUserNamePanelOpenClosedEvent {
        public readonly GameObject uiObj;
        public readonly bool isVisible = false;

        public AltatroUserNamePanelOpenClosedEvent(GameObject obj, bool visible) {
            uiObj = obj;
            isVisible = visible;
        }
    }
}
