using System;
using VRMeeting.Multiplayer;

namespace VRMeeting.AvatarCollider
{
    /// <summary>
    /// Tells the other player that one of my avatar colliders started or ended touching his hand.
    /// </summary>
    [Serializable]
    public class VRMeetingAvatarHandshakeMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// The sender's collider, the user it touched, and whether that touch started or ended.
        /// </summary>
        public AvatarColliderType colliderType;
        public string otherUserId;
        public TouchState touchState;
        public bool isMaster;

        /// <summary>
        /// All fields are set here as given; nothing here checks the user ids or the master flag.
        /// </summary>
        public VRMeetingAvatarHandshakeMessage(string senderPlayerId, int serialNum, AvatarColliderType colliderType, string otherUserId, TouchState touchState, bool isMaster) : base(senderPlayerId, serialNum)
        {
            this.colliderType = colliderType;
            this.otherUserId = otherUserId;
            this.touchState = touchState;
            this.isMaster = isMaster;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("colliderType: {0}, otherUserId: {1}, touchState: {2}, isMaster: {3}", colliderType, otherUserId, touchState, isMaster);
        }
    }
}
