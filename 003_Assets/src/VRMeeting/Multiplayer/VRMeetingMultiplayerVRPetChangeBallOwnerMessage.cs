using System;

namespace VRMeeting.Multiplayer
{
    // The sender takes the ball of the pet.
    [Serializable]
    public class VRMeetingMultiplayerVRPetChangeBallOwnerMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// This message has no fields of its own. The sender id in the base message names the new
        /// owner of the ball.
        /// </summary>
        public VRMeetingMultiplayerVRPetChangeBallOwnerMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
}
