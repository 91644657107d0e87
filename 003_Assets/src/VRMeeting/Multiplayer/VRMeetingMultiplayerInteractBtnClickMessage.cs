using System;

namespace VRMeeting.Multiplayer
{
    // Message: a scene interaction button was clicked.
    [Serializable]
    public class VRMeetingMultiplayerInteractBtnClickMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Id of the clicked button, stored as given with no null check.
        /// </summary>
        public string buttonId;

        /// <summary>
        /// The serial number comes from the sender's counter and is kept by the base message.
        /// </summary>
        public VRMeetingMultiplayerInteractBtnClickMessage(string senderPlayerId, int serialNum, string inButtonId) : base(senderPlayerId, serialNum)
        {
            this.buttonId = inButtonId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("buttonId: {0}", buttonId);
        }
    }
}
