namespace VRMeeting.Events.Multiplayer {
    /// <summary>
    /// The sender id goes to the base event; avatarId and isDefaultAvatar describe that player's
    /// new avatar.
    /// </summary>
    public class VRMeetingMultiplayerActivateAvatarChangedEvent : VRMeetingMultiplayerBaseEvent {
        public readonly int avatarId;
        public readonly bool isDefaultAvatar;

        public VRMeetingMultiplayerActivateAvatarChangedEvent(string senderPlayerId, int avatarId, bool isDefaultAvatar) : base(senderPlayerId) {
            this.avatarId = avatarId;
            this.isDefaultAvatar = isDefaultAvatar;
        }
    }
}
