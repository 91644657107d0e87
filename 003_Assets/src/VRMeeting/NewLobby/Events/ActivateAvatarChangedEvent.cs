namespace VRMeeting.NewLobby.Events
{
    // The user switched the avatar in use: a default avatar (by index) or a custom one (by id).
    public class ActivateAvatarChangedEvent
    {
        /// <summary>
        /// Read this only together with isDefaultAvatar, since the same number is either an index
        /// or an id.
        /// </summary>
        public readonly int avatarId;
        public readonly bool isDefaultAvatar;

        public ActivateAvatarChangedEvent(int avatarId, bool isDefaultAvatar)
        {
            this.avatarId = avatarId;
            this.isDefaultAvatar = isDefaultAvatar;
        }
    }
}
