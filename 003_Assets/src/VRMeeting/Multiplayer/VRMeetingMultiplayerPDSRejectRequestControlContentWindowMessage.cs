using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the request to control the content window named by guid was rejected. requesterId
    /// is the player who asked, and reason says why.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerPDSRejectRequestControlContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public string requesterId;
        public string reason;

        public VRMeetingMultiplayerPDSRejectRequestControlContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, string inRequesterId, string inReason) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.requesterId = inRequesterId;
            this.reason = inReason;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, requesterId: {1}, reason: {2}", guid, requesterId, reason);
        }
    }
}
