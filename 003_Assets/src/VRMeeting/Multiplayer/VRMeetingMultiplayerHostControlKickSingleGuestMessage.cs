using System;

namespace VRMeeting.Multiplayer
{
    // Message: the host removes one guest (SlaveUserId) from the room.
    [Serializable]
    public class VRMeetingMultiplayerHostControlKickSingleGuestMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Player id of the guest to remove, not the sender's.
        /// </summary>
        public string SlaveUserId;

        /// <summary>
        /// The id is stored as given; null or empty is not checked here.
        /// </summary>
        public VRMeetingMultiplayerHostControlKickSingleGuestMessage(string senderPlayerId, int serialNum, string inSlaveUserId) : base(senderPlayerId, serialNum)
        {
            this.SlaveUserId = inSlaveUserId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("SlaveUserId: {0}", SlaveUserId);
        }
    }
}
