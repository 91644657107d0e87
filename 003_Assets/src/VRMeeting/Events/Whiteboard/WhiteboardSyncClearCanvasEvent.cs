/*
 * Message carrying a board id plus two flags, isStart and isSucc, so the same type can describe
 * different stages of a canvas clear.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardSyncClearCanvasEvent{
        public readonly long boardId;

        public readonly bool isStart;

        public readonly bool isSucc;

        public WhiteboardSyncClearCanvasEvent(long boardId, bool isStart, bool isSucc){
            this.boardId = boardId;
            this.isStart = isStart;
            this.isSucc = isSucc;
        }
    }
}
