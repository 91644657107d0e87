/*
 * Message carrying the seat index to sit in; omitting the argument gives -1.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeAvatarSitEvent{
        public readonly int seatIndex;

        public ViewerModeAvatarSitEvent(int inSeatIndex = -1){
            seatIndex = inSeatIndex;
        }
    }
}
