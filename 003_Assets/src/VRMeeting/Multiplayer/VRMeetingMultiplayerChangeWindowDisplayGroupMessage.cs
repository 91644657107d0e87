using System;

namespace VRMeeting.Multiplayer
{
    // Message: the display group of a content window changed.
    [Serializable]
    public class VRMeetingMultiplayerChangeWindowDisplayGroupMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// The window is named by a guid string that is not parsed or checked here; a null guid or
        /// group is accepted.
        /// </summary>
        public string windowGuid;
        public string displayGroup;

        public VRMeetingMultiplayerChangeWindowDisplayGroupMessage(string senderPlayerId, int serialNum, string inWindowGuid, string inDisplayGroup) : base(senderPlayerId, serialNum)
        {
            this.windowGuid = inWindowGuid;
            this.displayGroup = inDisplayGroup;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("windowGuid: {0}, displayGroup: {1}", windowGuid, displayGroup);
        }
    }
}
