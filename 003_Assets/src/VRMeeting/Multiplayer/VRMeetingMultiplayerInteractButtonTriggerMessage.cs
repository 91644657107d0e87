using System;

namespace VRMeeting.Multiplayer
{
    // Message: an interact button was triggered.
    [Serializable]
    public class VRMeetingMultiplayerInteractButtonTriggerMessage : VRMeetingMultiplayerBaseMessage
    {
        public string buttonId;

        public VRMeetingMultiplayerInteractButtonTriggerMessage(string senderPlayerId, int serialNum, string inButtonId) : base(senderPlayerId, serialNum)
        {
            this.buttonId = inButtonId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("buttonId: {0}", buttonId);
        }
    }
}
