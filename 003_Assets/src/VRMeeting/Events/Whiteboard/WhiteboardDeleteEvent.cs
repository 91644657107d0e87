/*
 * Message carrying a long board id and whether the deletion is forced, false when omitted.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardDeleteEvent{
        public readonly long boardId;

        public readonly bool isForceDelete;

        public WhiteboardDeleteEvent(long boardId, bool isForceDelete = false){
            this.boardId = boardId;
            this.isForceDelete = isForceDelete;
        }
    }
}
