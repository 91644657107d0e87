/*
 * Message carrying the long id of the board whose canvas is cleared.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardClearCanvasEvent{
        public readonly long boardId;

        public WhiteboardClearCanvasEvent(long boardId){
            this.boardId = boardId;
        }
    }
}
