using System;

namespace VRMeeting.Multiplayer
{
    // A new 3D model was published by the sender; the others read the models of the room again.
    [Serializable]
    public class VRMeetingMultiplayerPlayNew3DModelMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Has no fields of its own, only the sender id and serial number from the base.
        /// </summary>
        public VRMeetingMultiplayerPlayNew3DModelMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
