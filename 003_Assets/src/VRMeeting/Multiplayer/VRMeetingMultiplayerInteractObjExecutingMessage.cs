using System;

namespace VRMeeting.Multiplayer
{
    // Message: a scene interaction object is running, sent to a user who joins later.
    [Serializable]
    public class VRMeetingMultiplayerInteractObjExecutingMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Id of the running controller; the joiner looks it up on its side.
        /// </summary>
        public string controllerId;
        /// <summary>
        /// How far the object has run when sent, so the joiner can start at that point instead of
        /// from the beginning.
        /// </summary>
        public double playingTime;

        public VRMeetingMultiplayerInteractObjExecutingMessage(string senderPlayerId, int serialNum, string inControllerId, double inPlayingTime) : base(senderPlayerId, serialNum)
        {
            this.controllerId = inControllerId;
            this.playingTime = inPlayingTime;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("controllerId: {0}, playingTime: {1}", controllerId, playingTime);
        }
    }
}
