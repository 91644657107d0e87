using CommonComponent;

namespace VRMeeting.Events.PDS
{
    /// <summary> Dragging a ui started. </summary>
    public class PDSStartDragUiEvent
    {
        /// <summary>
        /// The hand that started the drag. The end event carries a hand again.
        /// </summary>
        public readonly Hand dragHand;

        public PDSStartDragUiEvent(Hand dragHand)
        {
            this.dragHand = dragHand;
        }
    }
}
