using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerPDSCancelRequestControlContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        /// <summary>
        /// This is the same guid and requesterId pair as the accept message. Neither field is
        /// checked for null or empty when the message is built.
        /// </summary>
        public string requesterId;

        public VRMeetingMultiplayerPDSCancelRequestControlContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.requesterId = inRequesterId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, requesterId: {1}", guid, requesterId);
        }
    }
}
