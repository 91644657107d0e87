using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Base of every meeting message sent between the players of a room.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerBaseMessage
    {
        public string senderPlayerId;
        public int serialNum;

        public VRMeetingMultiplayerBaseMessage(string senderPlayerId, int serialNum)
        {
            this.senderPlayerId = senderPlayerId;
            this.serialNum = serialNum;
        }

        public override string ToString()
        {
            // Ends with a trailing ", " so each subclass can append its own fields straight after
            // base.ToString() with no separator.
            return String.Format("[{0}] senderPlayerId: {1}, serialNum: {2}, ", GetType().Name, senderPlayerId, serialNum);
        }
    }
}
