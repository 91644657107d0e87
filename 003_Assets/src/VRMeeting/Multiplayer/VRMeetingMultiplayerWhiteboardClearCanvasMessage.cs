using System;

namespace VRMeeting.Multiplayer
{
    // Start and end (with its result) of clearing all the lines of a whiteboard.
    [Serializable]
    public class VRMeetingMultiplayerWhiteboardClearCanvasMessage : VRMeetingMultiplayerBaseMessage
    {
        public long boardId;
        /// <summary>
        /// isStart is true for the message that starts a clear and false for the one that ends it.
        /// isSucc carries the result reported with the end.
        /// </summary>
        public bool isStart;
        public bool isSucc;

        public VRMeetingMultiplayerWhiteboardClearCanvasMessage(string senderPlayerId, int serialNum, long inBoardId, bool inIsStart, bool inIsSucc) : base(senderPlayerId, serialNum)
        {
            this.boardId = inBoardId;
            this.isStart = inIsStart;
            this.isSucc = inIsSucc;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("boardId: {0}, isStart: {1}, isSucc: {2}", boardId, isStart, isSucc);
        }
    }
}
