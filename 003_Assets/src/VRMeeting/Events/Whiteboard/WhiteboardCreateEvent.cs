/*
 * Message carrying a panel GameObject and a board index; the index is an int, while the other
 * whiteboard events use a long boardId.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardCreateEvent{
        public readonly GameObject panelObj;

        public readonly int boardIdx;

        public WhiteboardCreateEvent(GameObject panelObj, int boardIdx){
            this.panelObj = panelObj;
            this.boardIdx = boardIdx;
        }
    }
}
