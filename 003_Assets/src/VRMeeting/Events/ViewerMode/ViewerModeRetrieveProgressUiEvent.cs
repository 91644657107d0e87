/*
 * Message carrying a request instance id and an optional interrupt callback, null when omitted;
 * ViewerModeReturnProgressUiEvent has an id field of the same name.
 */
using System;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeRetrieveProgressUiEvent{
        public int requestInstanceId;

        public Action interuptCallback;

        public ViewerModeRetrieveProgressUiEvent(int requestId, Action theCallback = null){
            this.requestInstanceId = requestId;
            this.interuptCallback = theCallback;
        }
    }
}
