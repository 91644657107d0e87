using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get (or clear) the avatar data by the avatar key.
    /// </summary>
    [Serializable]
    public class RetrieveUserAvatarByKeyInputData
    {
        /// <summary>
        /// Uses the same PascalCase AvatarKey name as the other by-key bodies.
        /// </summary>
        public string AvatarKey;
    }
}
