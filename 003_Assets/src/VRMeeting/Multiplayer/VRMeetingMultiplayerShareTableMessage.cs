using System;
using VRMeeting.Table;

namespace VRMeeting.Multiplayer
{
    // Message: a user shared a table.
    [Serializable]
    public class VRMeetingMultiplayerShareTableMessage : VRMeetingMultiplayerBaseMessage
    {
        public TableShape tableShape;
        public TableSize tableSize;
        /// <summary>
        /// ownerId is a separate field from the sender id of the base message. Shape, size and
        /// owner travel together in a single message.
        /// </summary>
        public string ownerId;

        public VRMeetingMultiplayerShareTableMessage(string senderPlayerId, int serialNum, TableShape inTableShape, TableSize inTableSize, string inOwnerId) : base(senderPlayerId, serialNum)
        {
            this.tableShape = inTableShape;
            this.tableSize = inTableSize;
            this.ownerId = inOwnerId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("tableShape: {0}, tableSize: {1}, ownerId: {2}", tableShape, tableSize, ownerId);
        }
    }
}
