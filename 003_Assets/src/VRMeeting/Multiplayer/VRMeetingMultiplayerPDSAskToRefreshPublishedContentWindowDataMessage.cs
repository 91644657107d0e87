using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// This message carries no fields beyond the base message. The id alone asks for the
        /// refresh, so ToString adds nothing.
        /// </summary>
        public VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
