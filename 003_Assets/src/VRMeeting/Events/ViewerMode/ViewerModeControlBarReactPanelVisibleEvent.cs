/*
 * Message carrying a visibility flag and the RectTransform of the panel concerned; the flag is
 * readonly, but the transform stays assignable after construction.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeControlBarReactPanelVisibleEvent{
        public readonly bool isVisible;
        public RectTransform panelRectTrans;

        public ViewerModeControlBarReactPanelVisibleEvent(bool isVisible, RectTransform panelRectTrans){
            this.isVisible = isVisible;
            this.panelRectTrans = panelRectTrans;
        }
    }
}
