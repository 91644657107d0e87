using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: screen capture switched on or off, carried as a single bool flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerEnableScreenCaptureMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool isEnable;

        public VRMeetingMultiplayerEnableScreenCaptureMessage(string senderPlayerId, int serialNum, bool inIsEnable) : base(senderPlayerId, serialNum)
        {
            this.isEnable = inIsEnable;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isEnable: {0}", isEnable);
        }
    }
}
