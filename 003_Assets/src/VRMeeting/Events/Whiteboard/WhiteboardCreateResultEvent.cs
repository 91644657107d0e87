/*
 * Message carrying one SingleWhiteboardData as the result of creating a whiteboard, fixed at
 * construction.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardCreateResultEvent{
        public readonly VRMeeting.Whiteboard.SingleWhiteboardData whiteboardData;

        public WhiteboardCreateResultEvent(VRMeeting.Whiteboard.SingleWhiteboardData whiteboardData){
            this.whiteboardData = whiteboardData;
        }
    }
}
