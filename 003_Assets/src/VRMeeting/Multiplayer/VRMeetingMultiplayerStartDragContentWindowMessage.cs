using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the sender started dragging the content window named by guid with the hand handId.
    /// timeStamp is a long set by the sender and passed on unchanged.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerStartDragContentWindowMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public long timeStamp;
        public CommonComponent.Hand handId;

        public VRMeetingMultiplayerStartDragContentWindowMessage(string senderPlayerId, int serialNum, string inGuid, long inTimeStamp, CommonComponent.Hand inHandId) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.timeStamp = inTimeStamp;
            this.handId = inHandId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, timeStamp: {1}, handId: {2}", guid, timeStamp, handId);
        }
    }
}
