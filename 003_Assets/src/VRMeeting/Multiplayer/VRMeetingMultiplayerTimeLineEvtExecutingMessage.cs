using System;

namespace VRMeeting.Multiplayer
{
    // Message: a time line event is running, sent to a user who joins later.
    [Serializable]
    public class VRMeetingMultiplayerTimeLineEvtExecutingMessage : VRMeetingMultiplayerBaseMessage
    {
        public string timeLineId;
        /// <summary>
        /// evtIndex and evtTime place the running event within timeLineId. Neither value is checked
        /// here.
        /// </summary>
        public int evtIndex;
        public float evtTime;

        public VRMeetingMultiplayerTimeLineEvtExecutingMessage(string senderPlayerId, int serialNum, string inTimeLineId, int inEvtIndex, float inEvtTime) : base(senderPlayerId, serialNum)
        {
            this.timeLineId = inTimeLineId;
            this.evtIndex = inEvtIndex;
            this.evtTime = inEvtTime;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("timeLineId: {0}, evtIndex: {1}, evtTime: {2}", timeLineId, evtIndex, evtTime);
        }
    }
}
