using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.PrivateTalk
{
    /// <summary>
    /// Tells the invited player the voice group that the private talk uses.
    /// </summary>
    [Serializable]
    public class VRMeetingPrivateTalkEstablishMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Voice group created by the inviter. The invitee listens and speaks to it and treats 0 as
        /// invalid.
        /// </summary>
        public byte voGroupId;

        public VRMeetingPrivateTalkEstablishMessage(string senderPlayerId, int serialNum, byte voGroupId) : base(senderPlayerId, serialNum)
        {
            this.voGroupId = voGroupId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("voGroupId: {0}", voGroupId);
        }
    }
}
