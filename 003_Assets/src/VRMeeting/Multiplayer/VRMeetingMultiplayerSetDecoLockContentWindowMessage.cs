using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: sets the decoLock flag of the content window named by guid. The same message both
    /// sets and clears the flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSetDecoLockContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public bool decoLock;

        public VRMeetingMultiplayerSetDecoLockContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, bool inDecoLock) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.decoLock = inDecoLock;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, decoLock: {1}", guid, decoLock);
        }
    }
}
