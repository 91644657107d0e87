using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message with no fields of its own. ToString adds nothing to the base text.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerRequestReloadAnnotationMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerRequestReloadAnnotationMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
