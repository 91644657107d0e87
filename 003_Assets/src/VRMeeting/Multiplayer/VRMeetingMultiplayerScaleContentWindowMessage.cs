using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the new scale of the content window named by guid. It is held as three floats, one
    /// per axis, not as a Vector3.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerScaleContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public float scaleX;
        public float scaleY;
        public float scaleZ;

        public VRMeetingMultiplayerScaleContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, float inScaleX, float inScaleY, float inScaleZ) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.scaleX = inScaleX;
            this.scaleY = inScaleY;
            this.scaleZ = inScaleZ;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, scaleX: {1}, scaleY: {2}, scaleZ: {3}", guid, scaleX, scaleY, scaleZ);
        }
    }
}
