/*
 * Message carrying a long board id and the string id of the line to remove.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardRemoveLineEvent{
        public readonly long boardId;

        public readonly string lineId;

        public WhiteboardRemoveLineEvent(long boardId, string lineId){
            this.boardId = boardId;
            this.lineId = lineId;
        }
    }
}
