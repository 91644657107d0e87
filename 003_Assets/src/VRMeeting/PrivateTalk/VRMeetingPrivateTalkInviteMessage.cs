using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.PrivateTalk
{
    /// <summary>
    /// Asks another player for a private talk.
    /// </summary>
    [Serializable]
    public class VRMeetingPrivateTalkInviteMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Carries nothing beyond the sender id and serial number of the base message.
        /// </summary>
        public VRMeetingPrivateTalkInviteMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
