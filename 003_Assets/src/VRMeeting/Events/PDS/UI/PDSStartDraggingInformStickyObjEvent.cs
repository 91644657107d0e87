using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window that sticky objects follow started to be dragged. </summary>
    public class PDSStartDraggingInformStickyObjEvent
    {
        /// <summary>
        /// A plain GameObject rather than a stack object, so any dragged object can notify the
        /// sticky objects.
        /// </summary>
        public readonly GameObject draggingObj;
        /// <summary>
        /// The hand doing the drag, as given by the sender.
        /// </summary>
        public readonly Hand draggingHand;

        public PDSStartDraggingInformStickyObjEvent(GameObject draggingObj, Hand draggingHand)
        {
            this.draggingObj = draggingObj;
            this.draggingHand = draggingHand;
        }
    }
}
