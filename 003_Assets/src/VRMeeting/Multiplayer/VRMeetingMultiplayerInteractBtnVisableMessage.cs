using System;

namespace VRMeeting.Multiplayer
{
    // Message: whether a scene interaction button is visible, sent to a user who joins later.
    [Serializable]
    public class VRMeetingMultiplayerInteractBtnVisableMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Public fields of a [Serializable] message: keep names and types the same on every client
        /// that reads it.
        /// </summary>
        public string buttonId;
        /// <summary>
        /// The state to set on the joiner's button, not a toggle.
        /// </summary>
        public bool isVisable;

        public VRMeetingMultiplayerInteractBtnVisableMessage(string senderPlayerId, int serialNum, string inButtonId, bool inIsVisable) : base(senderPlayerId, serialNum)
        {
            this.buttonId = inButtonId;
            this.isVisable = inIsVisable;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("buttonId: {0}, isVisable: {1}", buttonId, isVisable);
        }
    }
}
