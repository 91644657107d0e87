using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.PrivateTalk
{
    /// <summary>
    /// Answers a private talk invite: accepted or refused.
    /// </summary>
    [Serializable]
    public class VRMeetingPrivateTalkResponseMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// True when the invite is accepted, false when it is refused.
        /// </summary>
        public bool isAllowed;

        /// <summary>
        /// The sender id and serial number go to the base message; only the answer is added here.
        /// </summary>
        public VRMeetingPrivateTalkResponseMessage(string senderPlayerId, int serialNum, bool isAllowed) : base(senderPlayerId, serialNum)
        {
            this.isAllowed = isAllowed;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isAllowed: {0}", isAllowed);
        }
    }
}
