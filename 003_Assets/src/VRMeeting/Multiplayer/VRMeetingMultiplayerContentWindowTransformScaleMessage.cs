using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: like the content window transform message, but with scale as well.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerContentWindowTransformScaleMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public float posX;
        public float posY;
        public float posZ;
        public float rotX;
        public float rotY;
        public float rotZ;
        public float scaleX;
        public float scaleY;
        public float scaleZ;

        /// <summary>
        /// All nine values after the guid are plain floats, so an argument in the wrong slot still
        /// compiles. A zero scale is accepted unchanged.
        /// </summary>
        public VRMeetingMultiplayerContentWindowTransformScaleMessage(string senderPlayerId, int serialNum, string inGuid, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inScaleX, float inScaleY, float inScaleZ) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.posX = inPosX;
            this.posY = inPosY;
            this.posZ = inPosZ;
            this.rotX = inRotX;
            this.rotY = inRotY;
            this.rotZ = inRotZ;
            this.scaleX = inScaleX;
            this.scaleY = inScaleY;
            this.scaleZ = inScaleZ;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, posX: {1}, posY: {2}, posZ: {3}, rotX: {4}, rotY: {5}, rotZ: {6}, scaleX: {7}, scaleY: {8}, scaleZ: {9}", guid, posX, posY, posZ, rotX, rotY, rotZ, scaleX, scaleY, scaleZ);
        }
    }
}
