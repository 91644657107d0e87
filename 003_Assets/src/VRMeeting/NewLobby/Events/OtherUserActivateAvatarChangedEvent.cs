namespace VRMeeting.NewLobby.Events
{
    // Another user in the room switched the avatar in use.
    public class OtherUserActivateAvatarChangedEvent
    {
        /// <summary>
        /// Identifies whose avatar changed; avatarId reads as an index or an id, depending on
        /// isDefaultAvatar.
        /// </summary>
        public readonly string playerId;
        public readonly int avatarId;
        public readonly bool isDefaultAvatar;

        public OtherUserActivateAvatarChangedEvent(string playerId, int avatarId, bool isDefaultAvatar)
        {
            this.playerId = playerId;
            this.avatarId = avatarId;
            this.isDefaultAvatar = isDefaultAvatar;
        }
    }
}
