using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to save the avatar data by the avatar key.
    /// </summary>
    [Serializable]
    public class UpdateAvatarByKeyInputData
    {
        /// <summary>
        /// Capitalized names are the request keys as they stand; keep the case.
        /// </summary>
        public string AvatarKey;
        public string AvatarData;
    }
}
