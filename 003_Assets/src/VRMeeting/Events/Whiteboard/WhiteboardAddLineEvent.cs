/*
 * Message carrying a long board id, a Draw3D WhiteboardLine and an isNewLine flag, all readonly
 * after construction.
 */
using Draw3D;
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardAddLineEvent{
        public readonly long boardId;

        public readonly WhiteboardLine line;

        public readonly bool isNewLine;

        public WhiteboardAddLineEvent(long boardId, WhiteboardLine line, bool isNewLine){
            this.boardId = boardId;
            this.line = line;
            this.isNewLine = isNewLine;
        }
    }
}
