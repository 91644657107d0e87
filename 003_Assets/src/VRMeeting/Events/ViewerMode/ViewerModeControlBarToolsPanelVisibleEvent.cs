/*
 * Message pairing a readonly visibility flag with a panel RectTransform; unlike the flag, the
 * transform can be reassigned later.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeControlBarToolsPanelVisibleEvent{
        public readonly bool isVisible;

        public RectTransform panelRectTrans;

        public ViewerModeControlBarToolsPanelVisibleEvent(bool isVisible, RectTransform panelRectTrans){
            this.isVisible = isVisible;
            this.panelRectTrans = panelRectTrans;
        }
    }
}
