/*
 * Message carrying two arrays, long assignedIds and string lineIds; the constructor stores the
 * references as given, so later changes to the arrays show through.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardAssignLineIdEvent{
        public readonly long[] assignedIds;

        public readonly string[] lineIds;

        public WhiteboardAssignLineIdEvent(long[] assignedIds, string[] lineIds){
            this.assignedIds = assignedIds;
            this.lineIds = lineIds;
        }
    }
}
