/*
 * Message carrying a board id, the window's PDSContentWindowWhiteboardController and an isMine
 * flag, all readonly; it mirrors WhiteboardWindowCloseEvent field for field.
 */
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardWindowOpenEvent{
        public readonly long boardId;

        public readonly PDSContentWindowWhiteboardController whiteboardController;

        public readonly bool isMine;

        public WhiteboardWindowOpenEvent(long boardId, PDSContentWindowWhiteboardController whiteboardController, bool isMine){
            this.boardId = boardId;
            this.whiteboardController = whiteboardController;
            this.isMine = isMine;
        }
    }
}
