using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window that sticky objects follow stopped being dragged. </summary>
    public class PDSStopDraggingInformStickyObjEvent
    {
        /// <summary>
        /// The dragged object. It is the same type as in PDSStartDraggingInformStickyObjEvent.
        /// </summary>
        public readonly GameObject draggingObj;
        /// <summary>
        /// The hand that was dragging, as given by the sender.
        /// </summary>
        public readonly Hand draggingHand;

        public PDSStopDraggingInformStickyObjEvent(GameObject draggingObj, Hand draggingHand)
        {
            this.draggingObj = draggingObj;
            this.draggingHand = draggingHand;
        }
    }
}
