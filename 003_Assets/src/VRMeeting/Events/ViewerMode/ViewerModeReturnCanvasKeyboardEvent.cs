/*
 * Message carrying a TextMeshPro input field reference, fixed at construction; its name matches
 * ViewerModeRetrieveCanvasKeyboardEvent.
 */
using TMPro;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnCanvasKeyboardEvent{
        public readonly TMP_InputField theInputField;

        public ViewerModeReturnCanvasKeyboardEvent(TMP_InputField theInputField){
            this.theInputField = theInputField;
        }
    }
}
