using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: true shows the room perception objects and false hides them, so one message serves
    /// both cases.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerShowHideRoomPerceptionObjectMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool isShow;

        public VRMeetingMultiplayerShowHideRoomPerceptionObjectMessage(string senderPlayerId, int serialNum, bool inIsShow) : base(senderPlayerId, serialNum)
        {
            this.isShow = inIsShow;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("isShow: {0}", isShow);
        }
    }
}
