namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Hand made avatars: the binary is kept in memory only
    /// </summary>
    public class HandMadeAvatarBinaryDataHelper : AvatarBinaryDataHelper
    {
        /// <summary>
        /// Adds nothing to AvatarBinaryDataHelper; all behaviour comes from the base.
        /// </summary>
        public HandMadeAvatarBinaryDataHelper(VRAvatarData avatarData) : base(avatarData)
        {
        }
    }
}
