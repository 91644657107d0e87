using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: a content window drag ended, with the final position, rotation and scale.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerEndDragContentWindowScaleMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public long timeStamp;
        public CommonComponent.Hand hand;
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
        /// Twelve values follow the base ones. Position, rotation and scale are all plain floats,
        /// so an argument in the wrong slot still compiles and goes unnoticed.
        /// </summary>
        public VRMeetingMultiplayerEndDragContentWindowScaleMessage(string senderPlayerId, int serialNum, string inGuid, long inTimeStamp, CommonComponent.Hand inHand, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, float inScaleX, float inScaleY, float inScaleZ) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.timeStamp = inTimeStamp;
            this.hand = inHand;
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
            return base.ToString() + String.Format("guid: {0}, timeStamp: {1}, hand: {2}, posX: {3}, posY: {4}, posZ: {5}, rotX: {6}, rotY: {7}, rotZ: {8}, scaleX: {9}, scaleY: {10}, scaleZ: {11}", guid, timeStamp, hand, posX, posY, posZ, rotX, rotY, rotZ, scaleX, scaleY, scaleZ);
        }
    }
}
