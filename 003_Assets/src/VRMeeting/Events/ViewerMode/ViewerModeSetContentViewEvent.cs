/*
 * Message carrying a PDSUiStackObj reference, fixed at construction from theUiObj.
 */
using VRMeeting.PDS.UI;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeSetContentViewEvent{
        public readonly PDSUiStackObj uiObj;

        public ViewerModeSetContentViewEvent(PDSUiStackObj theUiObj){
            uiObj = theUiObj;
        }
    }
}
