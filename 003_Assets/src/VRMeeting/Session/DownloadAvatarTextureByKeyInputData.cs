using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to download an avatar texture by the avatar key; resize 0 keeps the size.
    /// </summary>
    [Serializable]
    public class DownloadAvatarTextureByKeyInputData
    {
        /// <summary>
        /// The PascalCase name is the request key, so keep the casing.
        /// </summary>
        public string AvatarKey;
        public int resize;
    }
}
