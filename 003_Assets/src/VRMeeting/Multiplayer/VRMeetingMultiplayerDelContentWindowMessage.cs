using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerDelContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        /// <summary>
        /// The timestamp is a long stored as given; nothing here sets its unit or where it comes
        /// from.
        /// </summary>
        public long timeStamp;

        public VRMeetingMultiplayerDelContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, long inTimeStamp) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.timeStamp = inTimeStamp;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, timeStamp: {1}", guid, timeStamp);
        }
    }
}
