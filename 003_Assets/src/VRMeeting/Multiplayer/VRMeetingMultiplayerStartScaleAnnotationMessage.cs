using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the sender started scaling the annotation annoGuid with the hand handId. timeStamp
    /// is a long set by the sender and passed on unchanged.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerStartScaleAnnotationMessage : VRMeetingMultiplayerBaseMessage
    {
        public string annoGuid;
        public long timeStamp;
        public CommonComponent.Hand handId;

        public VRMeetingMultiplayerStartScaleAnnotationMessage(string senderPlayerId, int serialNum, string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHandId) : base(senderPlayerId, serialNum)
        {
            this.annoGuid = inAnnoGuid;
            this.timeStamp = inTimeStamp;
            this.handId = inHandId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("annoGuid: {0}, timeStamp: {1}, handId: {2}", annoGuid, timeStamp, handId);
        }
    }
}
