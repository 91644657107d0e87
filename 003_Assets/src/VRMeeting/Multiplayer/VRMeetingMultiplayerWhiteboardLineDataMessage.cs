using System;

namespace VRMeeting.Multiplayer
{
    // A whiteboard line: the part drawn so far (isSyncData) or the whole line once it is finished.
    [Serializable]
    public class VRMeetingMultiplayerWhiteboardLineDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public string lineData;
        public bool isSyncData;

        public VRMeetingMultiplayerWhiteboardLineDataMessage(string senderPlayerId, int serialNum, string inLineData, bool inIsSyncData) : base(senderPlayerId, serialNum)
        {
            this.lineData = inLineData;
            this.isSyncData = inIsSyncData;
        }

        /// <summary>
        /// The whole lineData string goes into the text, so a long line makes a long log entry.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + String.Format("lineData: {0}, isSyncData: {1}", lineData, isSyncData);
        }
    }
}
