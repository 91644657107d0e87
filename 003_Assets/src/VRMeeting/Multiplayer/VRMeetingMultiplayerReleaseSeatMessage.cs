using System;

namespace VRMeeting.Multiplayer
{
    // Message: a user left a seat of the table.
    [Serializable]
    public class VRMeetingMultiplayerReleaseSeatMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Index of the seat that was released. userId is kept apart from the sender id of the base
        /// message.
        /// </summary>
        public int seatIndex;
        public string userId;

        public VRMeetingMultiplayerReleaseSeatMessage(string senderPlayerId, int serialNum, int inSeatIndex, string inUserId) : base(senderPlayerId, serialNum)
        {
            this.seatIndex = inSeatIndex;
            this.userId = inUserId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("seatIndex: {0}, userId: {1}", seatIndex, userId);
        }
    }
}
