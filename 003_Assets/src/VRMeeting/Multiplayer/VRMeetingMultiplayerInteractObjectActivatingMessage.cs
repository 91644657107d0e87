using System;

namespace VRMeeting.Multiplayer
{
    // Message: whether an interact object is shown, sent to a user who joins later.
    [Serializable]
    public class VRMeetingMultiplayerInteractObjectActivatingMessage : VRMeetingMultiplayerBaseMessage
    {
        public string objectId;
        /// <summary>
        /// A shown or hidden state to apply, not a toggle, so sending it again gives the same
        /// result.
        /// </summary>
        public bool isActive;

        public VRMeetingMultiplayerInteractObjectActivatingMessage(string senderPlayerId, int serialNum, string inObjectId, bool inIsActive) : base(senderPlayerId, serialNum)
        {
            this.objectId = inObjectId;
            this.isActive = inIsActive;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("objectId: {0}, isActive: {1}", objectId, isActive);
        }
    }
}
