namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Raised when an avatar could not be downloaded or generated
    /// </summary>
    public class LoadAvatarFailedEvent
    {
        public readonly bool isLocal;
        public readonly string errorMessage;

        /// <summary>
        /// Both fields are readonly, so the event cannot change once raised.
        /// </summary>
        public LoadAvatarFailedEvent(bool isLocal, string errorMessage)
        {
            this.isLocal = isLocal;
            this.errorMessage = errorMessage;
        }
    }
}
