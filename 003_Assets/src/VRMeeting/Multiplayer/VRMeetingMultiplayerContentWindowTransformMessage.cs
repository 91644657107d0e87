using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: position and rotation of the content window named by guid, as six floats with no
    /// scale. VRMeetingMultiplayerContentWindowTransformScaleMessage carries the scaled form.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerContentWindowTransformMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public float posX;
        public float posY;
        public float posZ;
        public float rotX;
        public float rotY;
        public float rotZ;

        public VRMeetingMultiplayerContentWindowTransformMessage(string senderPlayerId, int serialNum, string inGuid, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.posX = inPosX;
            this.posY = inPosY;
            this.posZ = inPosZ;
            this.rotX = inRotX;
            this.rotY = inRotY;
            this.rotZ = inRotZ;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, posX: {1}, posY: {2}, posZ: {3}, rotX: {4}, rotY: {5}, rotZ: {6}", guid, posX, posY, posZ, rotX, rotY, rotZ);
        }
    }
}
