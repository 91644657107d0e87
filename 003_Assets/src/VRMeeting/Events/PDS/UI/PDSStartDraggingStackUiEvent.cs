using CommonComponent;
using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window of the stack started to be dragged. </summary>
    public class PDSStartDraggingStackUiEvent
    {
        /// <summary>
        /// The stack window being dragged. The stop event names this field uiObj.
        /// </summary>
        public readonly PDSUiStackObj parentUiObj;
        /// <summary>
        /// The hand doing the drag. It is stored as given, and no check is made here.
        /// </summary>
        public readonly Hand draggingHand;

        public PDSStartDraggingStackUiEvent(PDSUiStackObj parentUiObj, Hand draggingHand)
        {
            this.parentUiObj = parentUiObj;
            this.draggingHand = draggingHand;
        }
    }
}
