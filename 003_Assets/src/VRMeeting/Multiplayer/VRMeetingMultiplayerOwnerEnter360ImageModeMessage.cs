using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerOwnerEnter360ImageModeMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;

        public VRMeetingMultiplayerOwnerEnter360ImageModeMessage(string senderPlayerId, int serialNum, string inGuid) : base(senderPlayerId, serialNum)
        {
            // The constructor stores inGuid as given. A null or empty guid passes through
            // unchecked.
            this.guid = inGuid;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}", guid);
        }
    }
}
