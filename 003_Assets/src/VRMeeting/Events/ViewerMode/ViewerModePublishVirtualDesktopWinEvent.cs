/*
 * Message carrying one integer id, copied from the constructor's inId parameter.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModePublishVirtualDesktopWinEvent{
        public readonly int id;

        public ViewerModePublishVirtualDesktopWinEvent(int inId){
            id = inId;
        }
    }
}
