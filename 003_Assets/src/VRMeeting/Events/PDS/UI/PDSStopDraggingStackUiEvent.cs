using CommonComponent;
using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window of the stack stopped being dragged. </summary>
    public class PDSStopDraggingStackUiEvent
    {
        /// <summary>
        /// Named uiObj here but parentUiObj in the start event. Both hold the dragged stack window.
        /// </summary>
        public readonly PDSUiStackObj uiObj;
        public readonly Hand draggingHand;

        public PDSStopDraggingStackUiEvent(PDSUiStackObj uiObj, Hand draggingHand)
        {
            this.uiObj = uiObj;
            this.draggingHand = draggingHand;
        }
    }
}
