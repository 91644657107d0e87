using System.Collections.Generic;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// The avatars of the signed-in user and the one in use
    /// </summary>
    public class AvatarProfile
    {
        /// <summary>
        /// Starts empty, never null unless reassigned.
        /// </summary>
        public List<VRAvatarData> AvatarDataList = new List<VRAvatarData>();
        /// <summary>
        /// Null until set; nothing here ties it to an entry of AvatarDataList.
        /// </summary>
        public VRAvatarData CurrentAvatarData;
    }
}
