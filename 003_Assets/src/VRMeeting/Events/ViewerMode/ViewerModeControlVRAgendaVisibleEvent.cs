/*
 * Message carrying the requested visibility of the VR agenda as one readonly flag.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeControlVRAgendaVisibleEvent{
        public readonly bool isVisible;

        public ViewerModeControlVRAgendaVisibleEvent(bool isVisible){
            this.isVisible = isVisible;
        }
    }
}
