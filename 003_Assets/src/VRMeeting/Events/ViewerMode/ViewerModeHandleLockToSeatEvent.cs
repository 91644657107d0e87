/*
 * Message to lock or unlock the avatar to a seat, optionally naming a specific seat.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeHandleLockToSeatEvent{
        public readonly bool isLock;

        public readonly bool isSpecificSeat;

        /// <summary>
        /// Holds -1 when the caller gives no seat; the constructor always assigns it from its
        /// parameter.
        /// </summary>
        public readonly int seatIndex = -1;

        public ViewerModeHandleLockToSeatEvent(bool isLock, bool isSpecificSeat = false, int seatIndex = -1){
            this.isLock = isLock;
            this.isSpecificSeat = isSpecificSeat;
            this.seatIndex = seatIndex;
        }
    }
}
