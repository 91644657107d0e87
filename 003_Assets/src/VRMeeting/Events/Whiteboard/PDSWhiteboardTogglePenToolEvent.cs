using CommonComponent;

namespace VRMeeting.Events.Whiteboard
{
    public class PDSWhiteboardTogglePenToolEvent
    {
        public readonly long boardId;
        public readonly Hand OpenHand;

        /// <summary>
        /// Board id and hand are stored as given and never change.
        /// </summary>
        public PDSWhiteboardTogglePenToolEvent(long inBoardId, Hand inOpenHand)
        {
            boardId = inBoardId;
            OpenHand = inOpenHand;
        }
    }
}
