/*
 * Message carrying line data as one string plus an isSyncData flag, both readonly.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardSyncLineDataEvent{
        public readonly string lineData;

        public readonly bool isSyncData;

        public WhiteboardSyncLineDataEvent(string lineData, bool isSyncData){
            this.lineData = lineData;
            this.isSyncData = isSyncData;
        }
    }
}
