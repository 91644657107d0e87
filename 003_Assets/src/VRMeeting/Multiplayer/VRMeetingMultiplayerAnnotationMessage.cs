using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Tells the other players that the annotations of the room changed and are to be read again.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerAnnotationMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Carries no payload beyond the base fields. Receivers reload the annotations rather than
        /// apply a delta.
        /// </summary>
        public VRMeetingMultiplayerAnnotationMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
