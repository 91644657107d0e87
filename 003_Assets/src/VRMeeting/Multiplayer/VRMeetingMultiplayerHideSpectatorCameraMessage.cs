using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Carries only the sender id and serial number kept by the base message.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHideSpectatorCameraMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerHideSpectatorCameraMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
