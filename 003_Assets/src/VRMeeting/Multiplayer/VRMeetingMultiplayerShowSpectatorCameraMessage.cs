using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the pose of the spectator camera. Position is three floats, and rotation is a
    /// quaternion split into x, y, z and w. All four parts are needed to rebuild the rotation.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerShowSpectatorCameraMessage : VRMeetingMultiplayerBaseMessage
    {
        public float posX;
        public float posY;
        public float posZ;
        public float rotX;
        public float rotY;
        public float rotZ;
        public float rotW;

        public VRMeetingMultiplayerShowSpectatorCameraMessage(string senderPlayerId, int serialNum, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inRotW) : base(senderPlayerId, serialNum)
        {
            this.posX = inPosX;
            this.posY = inPosY;
            this.posZ = inPosZ;
            this.rotX = inRotX;
            this.rotY = inRotY;
            this.rotZ = inRotZ;
            this.rotW = inRotW;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("posX: {0}, posY: {1}, posZ: {2}, rotX: {3}, rotY: {4}, rotZ: {5}, rotW: {6}", posX, posY, posZ, rotX, rotY, rotZ, rotW);
        }
    }
}
