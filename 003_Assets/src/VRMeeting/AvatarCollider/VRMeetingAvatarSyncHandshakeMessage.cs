using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.AvatarCollider
{
    /// <summary>
    /// Sent by the master of a handshake so that everyone shows the two hands of the handshake together.
    /// </summary>
    [Serializable]
    public class VRMeetingAvatarSyncHandshakeMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Identify the two users of the handshake and whether it started or ended; colliderType
        /// travels with them unchanged.
        /// </summary>
        public AvatarColliderType colliderType;
        public string masterUserId;
        public string slaveUserId;
        public TouchState touchState;

        /// <summary>
        /// All fields are set here as given; nothing here checks that the master and slave ids
        /// differ.
        /// </summary>
        public VRMeetingAvatarSyncHandshakeMessage(string senderPlayerId, int serialNum, AvatarColliderType colliderType, string masterUserId, string slaveUserId, TouchState touchState) : base(senderPlayerId, serialNum)
        {
            this.colliderType = colliderType;
            this.masterUserId = masterUserId;
            this.slaveUserId = slaveUserId;
            this.touchState = touchState;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("colliderType: {0}, masterUserId: {1}, slaveUserId: {2}, touchState: {3}", colliderType, masterUserId, slaveUserId, touchState);
        }
    }
}
