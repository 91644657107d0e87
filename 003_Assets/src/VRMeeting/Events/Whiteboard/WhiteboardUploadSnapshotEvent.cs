/*
 * Message carrying the long id of the board whose snapshot is uploaded.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardUploadSnapshotEvent{
        public readonly long boardId;

        public WhiteboardUploadSnapshotEvent(long boardId){
            this.boardId = boardId;
        }
    }
}
