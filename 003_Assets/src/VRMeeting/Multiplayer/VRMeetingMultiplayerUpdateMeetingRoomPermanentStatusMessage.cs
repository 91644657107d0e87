using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Tells the room whether the meeting room is now permanent, as given by the permanent field.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool permanent;

        public VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusMessage(string senderPlayerId, int serialNum, bool inPermanent) : base(senderPlayerId, serialNum)
        {
            this.permanent = inPermanent;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("permanent: {0}", permanent);
        }
    }
}
