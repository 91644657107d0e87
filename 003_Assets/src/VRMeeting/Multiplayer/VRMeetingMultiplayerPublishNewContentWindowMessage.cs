using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the sender published a new content window, and guid identifies it for every player.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerPublishNewContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;

        public VRMeetingMultiplayerPublishNewContentWindowMessage(string senderPlayerId, int serialNum, string inGuid) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}", guid);
        }
    }
}
