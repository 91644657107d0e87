using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The public field names make up the serialized message. isDefaultAvatar travels beside
    /// avatarId as a separate flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerActivateAvatarChangedMessage : VRMeetingMultiplayerBaseMessage
    {
        public int avatarId;
        public bool isDefaultAvatar;

        public VRMeetingMultiplayerActivateAvatarChangedMessage(string senderPlayerId, int serialNum, int inAvatarId, bool inIsDefaultAvatar) : base(senderPlayerId, serialNum)
        {
            this.avatarId = inAvatarId;
            this.isDefaultAvatar = inIsDefaultAvatar;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("avatarId: {0}, isDefaultAvatar: {1}", avatarId, isDefaultAvatar);
        }
    }
}
