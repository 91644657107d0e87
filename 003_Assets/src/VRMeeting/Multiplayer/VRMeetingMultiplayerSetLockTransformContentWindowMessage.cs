using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: sets the lockTransform flag of the content window named by guid. The same message
    /// both locks and unlocks it.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSetLockTransformContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public bool lockTransform;

        public VRMeetingMultiplayerSetLockTransformContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, bool inLockTransform) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.lockTransform = inLockTransform;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, lockTransform: {1}", guid, lockTransform);
        }
    }
}
