namespace VRMeeting.ViverseHome.Events
{
    // Raised at the first time experience of the home; says whether the user must create an avatar.
    public class ViverseHomeFTUEEvent
    {
        /// <summary>
        /// Set only by the constructor; listeners can read it but never change it.
        /// </summary>
        public readonly bool isCreateAvatar;

        public ViverseHomeFTUEEvent(bool inIsCreateAvatar)
        {
            isCreateAvatar = inIsCreateAvatar;
        }
    }
}
