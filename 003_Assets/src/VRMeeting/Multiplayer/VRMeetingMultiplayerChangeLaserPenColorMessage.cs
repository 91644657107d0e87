using System;

namespace VRMeeting.Multiplayer
{
    // Message: the sender changed the laser pen color.
    [Serializable]
    public class VRMeetingMultiplayerChangeLaserPenColorMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Index into a color list held elsewhere; the constructor stores it without checking its
        /// range.
        /// </summary>
        public int colorIndex;

        public VRMeetingMultiplayerChangeLaserPenColorMessage(string senderPlayerId, int serialNum, int inColorIndex) : base(senderPlayerId, serialNum)
        {
            this.colorIndex = inColorIndex;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("colorIndex: {0}", colorIndex);
        }
    }
}
