using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// A line is named by its string lineId. This is the same kind of id that the assign-line-id
    /// message pairs with a long server id.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerWhiteboardDeleteLineMessage : VRMeetingMultiplayerBaseMessage
    {
        public long boardId;
        public string lineId;

        public VRMeetingMultiplayerWhiteboardDeleteLineMessage(string senderPlayerId, int serialNum, long inBoardId, string inLineId) : base(senderPlayerId, serialNum)
        {
            this.boardId = inBoardId;
            this.lineId = inLineId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("boardId: {0}, lineId: {1}", boardId, lineId);
        }
    }
}
