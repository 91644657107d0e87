using System;
using CommonComponent;

namespace VRMeeting.Multiplayer
{
    // Message: the sender turned a laser pen on or off.
    [Serializable]
    public class VRMeetingMultiplayerTriggerLaserPenMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// One message covers both on and off. handId says which hand the pen belongs to.
        /// </summary>
        public bool isEmitting;
        public Hand handId;

        public VRMeetingMultiplayerTriggerLaserPenMessage(string senderPlayerId, int serialNum, bool inIsEmitting, Hand inHandId) : base(senderPlayerId, serialNum)
        {
            this.isEmitting = inIsEmitting;
            this.handId = inHandId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isEmitting: {0}, handId: {1}", isEmitting, handId);
        }
    }
}
