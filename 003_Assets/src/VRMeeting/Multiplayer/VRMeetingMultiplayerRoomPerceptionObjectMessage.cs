using System;

namespace VRMeeting.Multiplayer
{
    // The planes of the sender's real room (walls, desk, floor ...): their labels and poses relative to the room root.
    [Serializable]
    public class VRMeetingMultiplayerRoomPerceptionObjectMessage : VRMeetingMultiplayerBaseMessage
    {
        public float rootPosX;
        public float rootPosY;
        public float rootPosZ;
        public float rootRotX;
        public float rootRotY;
        public float rootRotZ;
        public float rootRotW;
        /// <summary>
        /// Read by index: entry i of planeLabels and of each pos and rot array belongs to the same
        /// plane, so all the arrays must keep the same length.
        /// </summary>
        public int[] planeLabels;
        public float[] posXs;
        public float[] posYs;
        public float[] posZs;
        public float[] rotXs;
        public float[] rotYs;
        public float[] rotZs;
        public float[] rotWs;

        /// <summary>
        /// The constructor sets only the base fields. The caller fills the root pose and the arrays
        /// afterwards.
        /// </summary>
        public VRMeetingMultiplayerRoomPerceptionObjectMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }

        public override string ToString()
        {
            // Only the plane count is logged, and a null array counts as zero planes.
            return base.ToString() + String.Format("planes: {0}", null == planeLabels ? 0 : planeLabels.Length);
        }
    }
}
