/*
 * Message carrying a long board id and the string id of the deleted line to sync.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardSyncDeleteLineEvent{
        public readonly long boardId;

        public readonly string lineId;

        public WhiteboardSyncDeleteLineEvent(long boardId, string lineId){
            this.boardId = boardId;
            this.lineId = lineId;
        }
    }
}
