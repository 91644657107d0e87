using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public float x;
        public float y;
        /// <summary>
        /// scaleX and scaleY are sent separately, so a zoom need not be uniform. No range is
        /// checked here, so zero or negative scales pass through unchanged.
        /// </summary>
        public float scaleX;
        public float scaleY;

        public VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomMessage(string senderPlayerId, int serialNum, string inGuid, float inX, float inY, float inScaleX, float inScaleY) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.x = inX;
            this.y = inY;
            this.scaleX = inScaleX;
            this.scaleY = inScaleY;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, x: {1}, y: {2}, scaleX: {3}, scaleY: {4}", guid, x, y, scaleX, scaleY);
        }
    }
}
