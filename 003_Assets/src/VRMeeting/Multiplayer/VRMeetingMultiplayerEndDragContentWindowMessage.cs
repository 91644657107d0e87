using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: a content window drag ended. Unlike the annotation drag end, it carries the final
    /// position and rotation, so the end pose travels with the event.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerEndDragContentWindowMessage : VRMeetingMultiplayerBaseMessage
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

        /// <summary>
        /// Argument order follows field order: guid, timeStamp, hand, then position and rotation.
        /// </summary>
        public VRMeetingMultiplayerEndDragContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, long inTimeStamp, CommonComponent.Hand inHand, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ) : base(senderPlayerId, serialNum)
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
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, timeStamp: {1}, hand: {2}, posX: {3}, posY: {4}, posZ: {5}, rotX: {6}, rotY: {7}, rotZ: {8}", guid, timeStamp, hand, posX, posY, posZ, rotX, rotY, rotZ);
        }
    }
}
