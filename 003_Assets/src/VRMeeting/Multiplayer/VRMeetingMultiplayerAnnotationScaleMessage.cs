using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Sends the new bounds of one annotation as two opposite corners. Both corners must be set,
    /// because the receiver gets only these four floats and no separate size.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerAnnotationScaleMessage : VRMeetingMultiplayerBaseMessage
    {
        public string annoGuid;
        public float upperLeftCornerX;
        public float upperLeftCornerY;
        public float bottomRightCornerX;
        public float bottomRightCornerY;

        /// <summary>
        /// The corner values are stored exactly as given. Nothing here checks that the upper-left
        /// corner really lies above and left of the bottom-right one.
        /// </summary>
        public VRMeetingMultiplayerAnnotationScaleMessage(string senderPlayerId, int serialNum, string inAnnoGuid, float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX, float inBottomRightCornerY) : base(senderPlayerId, serialNum)
        {
            this.annoGuid = inAnnoGuid;
            this.upperLeftCornerX = inUpperLeftCornerX;
            this.upperLeftCornerY = inUpperLeftCornerY;
            this.bottomRightCornerX = inBottomRightCornerX;
            this.bottomRightCornerY = inBottomRightCornerY;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("annoGuid: {0}, upperLeftCornerX: {1}, upperLeftCornerY: {2}, bottomRightCornerX: {3}, bottomRightCornerY: {4}", annoGuid, upperLeftCornerX, upperLeftCornerY, bottomRightCornerX, bottomRightCornerY);
        }
    }
}
