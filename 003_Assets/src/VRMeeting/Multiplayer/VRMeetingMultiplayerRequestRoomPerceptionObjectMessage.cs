using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message with no data of its own, and it keeps the base ToString.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerRequestRoomPerceptionObjectMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerRequestRoomPerceptionObjectMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
