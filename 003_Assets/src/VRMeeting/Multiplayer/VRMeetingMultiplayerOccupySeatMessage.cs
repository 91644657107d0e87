using System;

namespace VRMeeting.Multiplayer
{
    // Message: a user sat down on a seat of the table.
    [Serializable]
    public class VRMeetingMultiplayerOccupySeatMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Public fields under [Serializable] are serialized by name, so renaming seatIndex or
        /// userId changes the serialized form.
        /// </summary>
        public int seatIndex;
        public string userId;

        public VRMeetingMultiplayerOccupySeatMessage(string senderPlayerId, int serialNum, int inSeatIndex, string inUserId) : base(senderPlayerId, serialNum)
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
