/*
 * Message with no fields, so its type alone is the signal.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class GetWhiteboardListEvent{
        public GetWhiteboardListEvent(){
        }
    }
}
