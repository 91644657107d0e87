using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message with no data beyond the sender id and serial number.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerRequestToGetPortalDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerRequestToGetPortalDataMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
