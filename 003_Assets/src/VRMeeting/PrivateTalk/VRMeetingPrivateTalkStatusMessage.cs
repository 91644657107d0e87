using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.PrivateTalk
{
    /// <summary>
    /// Tells the other player of the private talk that my private talk status changed.
    /// </summary>
    [Serializable]
    public class VRMeetingPrivateTalkStatusMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// The sender's own status after the change, not the status of the player who receives it.
        /// </summary>
        public PrivateTalkStatus talkingStatus;

        /// <summary>
        /// The sender id and serial number go to the base message; only the new status is added
        /// here.
        /// </summary>
        public VRMeetingPrivateTalkStatusMessage(string senderPlayerId, int serialNum, PrivateTalkStatus talkingStatus) : base(senderPlayerId, serialNum)
        {
            this.talkingStatus = talkingStatus;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("talkingStatus: {0}", talkingStatus);
        }
    }
}
