using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: a hand speed for a high-five check. The speed is three plain floats rather than a
    /// Vector3 because this file references no Unity types.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerCheckHighFiveSpeedMessage : VRMeetingMultiplayerBaseMessage
    {
        public float speedX;
        public float speedY;
        public float speedZ;
        public bool otherHandSide;

        public VRMeetingMultiplayerCheckHighFiveSpeedMessage(string senderPlayerId, int serialNum, float inSpeedX, float inSpeedY, float inSpeedZ, bool inOtherHandSide) : base(senderPlayerId, serialNum)
        {
            this.speedX = inSpeedX;
            this.speedY = inSpeedY;
            this.speedZ = inSpeedZ;
            this.otherHandSide = inOtherHandSide;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("speedX: {0}, speedY: {1}, speedZ: {2}, otherHandSide: {3}", speedX, speedY, speedZ, otherHandSide);
        }
    }
}
