/*
 * Message carrying a board id and whether deleting it succeeded, both readonly.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardDeleteResultEvent{
        public readonly long boardId;

        public readonly bool isSucc;

        public WhiteboardDeleteResultEvent(long boardId, bool isSucc){
            this.boardId = boardId;
            this.isSucc = isSucc;
        }
    }
}
