using System;

namespace VRMeeting.Multiplayer
{
    // Message: an interact reaction is playing, sent to a user who joins later.
    [Serializable]
    public class VRMeetingMultiplayerInteractReactionExecutingMessage : VRMeetingMultiplayerBaseMessage
    {
        public string reactionId;
        /// <summary>
        /// Progress of the reaction when sent, so the joiner can resume partway through instead of
        /// restarting it.
        /// </summary>
        public double playingTime;

        public VRMeetingMultiplayerInteractReactionExecutingMessage(string senderPlayerId, int serialNum, string inReactionId, double inPlayingTime) : base(senderPlayerId, serialNum)
        {
            this.reactionId = inReactionId;
            this.playingTime = inPlayingTime;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("reactionId: {0}, playingTime: {1}", reactionId, playingTime);
        }
    }
}
