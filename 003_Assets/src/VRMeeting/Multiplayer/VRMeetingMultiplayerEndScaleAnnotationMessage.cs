using System;

namespace VRMeeting.Multiplayer
{
    [Serializable]
    public class VRMeetingMultiplayerEndScaleAnnotationMessage : VRMeetingMultiplayerBaseMessage
    {
        public string annoGuid;
        /// <summary>
        /// Named handId but typed as Hand, like the hand field of the drag messages. This message
        /// carries no timestamp.
        /// </summary>
        public CommonComponent.Hand handId;

        public VRMeetingMultiplayerEndScaleAnnotationMessage(string senderPlayerId, int serialNum, string inAnnoGuid, CommonComponent.Hand inHandId) : base(senderPlayerId, serialNum)
        {
            this.annoGuid = inAnnoGuid;
            this.handId = inHandId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("annoGuid: {0}, handId: {1}", annoGuid, handId);
        }
    }
}
