using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the drag of an annotation ended. Carries the hand and a timestamp, but no final
    /// position.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerEndDragAnnotationMessage : VRMeetingMultiplayerBaseMessage
    {
        public string annoGuid;
        public long timeStamp;
        public CommonComponent.Hand hand;

        public VRMeetingMultiplayerEndDragAnnotationMessage(string senderPlayerId, int serialNum, string inAnnoGuid, long inTimeStamp, CommonComponent.Hand inHand) : base(senderPlayerId, serialNum)
        {
            this.annoGuid = inAnnoGuid;
            this.timeStamp = inTimeStamp;
            this.hand = inHand;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("annoGuid: {0}, timeStamp: {1}, hand: {2}", annoGuid, timeStamp, hand);
        }
    }
}
