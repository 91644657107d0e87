/*
 * Message carrying the PDSContentWindowWhiteboardController concerned and whether edit mode is
 * being enabled or disabled for it, both fixed at construction.
 */
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.Events.Whiteboard{
    public class WhiteboardEditModeEnableEvent{
        public readonly PDSContentWindowWhiteboardController whiteboardController;

        public readonly bool isEnable;

        public WhiteboardEditModeEnableEvent(PDSContentWindowWhiteboardController whiteboardController, bool isEnable){
            this.whiteboardController = whiteboardController;
            this.isEnable = isEnable;
        }
    }
}
