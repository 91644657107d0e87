using System;

namespace VRMeeting.Multiplayer
{
    // Message: the sender's head height when standing and when sitting (avatar calibration).
    [Serializable]
    public class VRMeetingMultiplayerStandingHeightUpdateMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Both heights travel in one message, so a receiver always gets them as a matching pair.
        /// </summary>
        public float standingHeight;
        public float sittingHeight;

        public VRMeetingMultiplayerStandingHeightUpdateMessage(string senderPlayerId, int serialNum, float inStandingHeight, float inSittingHeight) : base(senderPlayerId, serialNum)
        {
            this.standingHeight = inStandingHeight;
            this.sittingHeight = inSittingHeight;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("standingHeight: {0}, sittingHeight: {1}", standingHeight, sittingHeight);
        }
    }
}
