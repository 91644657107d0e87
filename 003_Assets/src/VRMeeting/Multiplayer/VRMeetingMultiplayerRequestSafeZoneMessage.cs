using System;

namespace VRMeeting.Multiplayer
{
    // Message: asks a user for the safe zone setting.
    [Serializable]
    public class VRMeetingMultiplayerRequestSafeZoneMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Id of the user whose safe zone setting is asked for. It is kept apart from the sender id
        /// of the base message.
        /// </summary>
        public string targetUserId;

        public VRMeetingMultiplayerRequestSafeZoneMessage(string senderPlayerId, int serialNum, string inTargetUserId) : base(senderPlayerId, serialNum)
        {
            this.targetUserId = inTargetUserId;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("targetUserId: {0}", targetUserId);
        }
    }
}
