using System;

namespace VRMeeting.Multiplayer
{
    // State of the sender's screen capture camera.
    [Serializable]
    public class VRMeetingMultiplayerTriggerScreenCaptureMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool isSpawned;
        public bool isSelfieMode;
        public float posX;
        public float posY;
        public float posZ;
        /// <summary>
        /// Rotation here is only three floats with no w part. Unlike the quaternion messages, it
        /// cannot hold a full quaternion, so a reader must not build one from it.
        /// </summary>
        public float rotX;
        public float rotY;
        public float rotZ;
        /// <summary>
        /// countdownNumber and isBigFlashTriggerd travel with the pose, so a single message carries
        /// the whole camera state.
        /// </summary>
        public int countdownNumber;
        public bool isBigFlashTriggerd;

        public VRMeetingMultiplayerTriggerScreenCaptureMessage(string senderPlayerId, int serialNum, bool inIsSpawned, bool inIsSelfieMode, float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ, int inCountdownNumber, bool inIsBigFlashTriggerd) : base(senderPlayerId, serialNum)
        {
            this.isSpawned = inIsSpawned;
            this.isSelfieMode = inIsSelfieMode;
            this.posX = inPosX;
            this.posY = inPosY;
            this.posZ = inPosZ;
            this.rotX = inRotX;
            this.rotY = inRotY;
            this.rotZ = inRotZ;
            this.countdownNumber = inCountdownNumber;
            this.isBigFlashTriggerd = inIsBigFlashTriggerd;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isSpawned: {0}, isSelfieMode: {1}, posX: {2}, posY: {3}, posZ: {4}, rotX: {5}, rotY: {6}, rotZ: {7}, countdownNumber: {8}, isBigFlashTriggerd: {9}", isSpawned, isSelfieMode, posX, posY, posZ, rotX, rotY, rotZ, countdownNumber, isBigFlashTriggerd);
        }
    }
}
