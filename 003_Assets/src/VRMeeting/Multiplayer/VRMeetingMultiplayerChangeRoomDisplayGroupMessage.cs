using System;

namespace VRMeeting.Multiplayer
{
    // Message: the display group of the room changed.
    [Serializable]
    public class VRMeetingMultiplayerChangeRoomDisplayGroupMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Group name as given; a null or empty name is stored unchanged and prints as blank in
        /// ToString.
        /// </summary>
        public string displayGroup;

        public VRMeetingMultiplayerChangeRoomDisplayGroupMessage(string senderPlayerId, int serialNum, string inDisplayGroup) : base(senderPlayerId, serialNum)
        {
            this.displayGroup = inDisplayGroup;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("displayGroup: {0}", displayGroup);
        }
    }
}
