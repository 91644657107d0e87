using System;

namespace VRMeeting.Multiplayer
{
    // Ids given by the server to the lines of the sender, in the order of lineIds.
    [Serializable]
    public class VRMeetingMultiplayerWhiteboardAssignLineIdMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// assignedIds[i] belongs to lineIds[i]. The constructor does not check that the two arrays
        /// have the same length.
        /// </summary>
        public long[] assignedIds;
        public string[] lineIds;

        public VRMeetingMultiplayerWhiteboardAssignLineIdMessage(string senderPlayerId, int serialNum, long[] inAssignedIds, string[] inLineIds) : base(senderPlayerId, serialNum)
        {
            this.assignedIds = inAssignedIds;
            this.lineIds = inLineIds;
        }
    }
}
