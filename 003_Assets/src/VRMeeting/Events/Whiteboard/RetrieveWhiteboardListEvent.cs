/*
 * Message carrying a WhiteboardDataSet; GetWhiteboardListEvent has no fields, so the list data
 * travels only here.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class RetrieveWhiteboardListEvent{
        public readonly VRMeeting.Whiteboard.WhiteboardDataSet whiteboardDataSet;

        public RetrieveWhiteboardListEvent(VRMeeting.Whiteboard.WhiteboardDataSet whiteboardDataSet){
            this.whiteboardDataSet = whiteboardDataSet;
        }
    }
}
