using System;

namespace VRMeeting.Multiplayer
{
    // Message: the shared table was closed.
    [Serializable]
    public class VRMeetingMultiplayerCloseTableMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// ownerId is kept apart from senderPlayerId, so the two fields can hold different ids.
        /// </summary>
        public string ownerId;

        public VRMeetingMultiplayerCloseTableMessage(string senderPlayerId, int serialNum, string inOwnerId) : base(senderPlayerId, serialNum)
        {
            this.ownerId = inOwnerId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("ownerId: {0}", ownerId);
        }
    }
}
