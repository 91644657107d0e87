using CommonComponent;

namespace VRMeeting.Events.PDS
{
    /// <summary> Dragging a ui ended. </summary>
    public class PDSEndDragUiEvent
    {
        /// <summary>
        /// The hand that ended the drag; it pairs with PDSStartDragUiEvent.dragHand.
        /// </summary>
        public readonly Hand dragHand;

        public PDSEndDragUiEvent(Hand dragHand)
        {
            this.dragHand = dragHand;
        }
    }
}
