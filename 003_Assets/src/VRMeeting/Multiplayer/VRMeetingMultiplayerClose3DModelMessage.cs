using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerClose3DModelMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Both fields are always sent together; the constructor does not tie id to clearAll, so
        /// the receiver decides which applies.
        /// </summary>
        public bool clearAll;
        public long id;

        public VRMeetingMultiplayerClose3DModelMessage(string senderPlayerId, int serialNum, bool inClearAll, long inId) : base(senderPlayerId, serialNum)
        {
            this.clearAll = inClearAll;
            this.id = inId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("clearAll: {0}, id: {1}", clearAll, id);
        }
    }
}
