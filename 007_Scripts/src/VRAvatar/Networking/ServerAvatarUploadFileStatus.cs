using System;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Tells the server a file was uploaded to its url
    /// </summary>
    [Serializable]
    public class ServerAvatarUploadFileStatus
    {
        /// <summary>
        /// Public fields, not properties, so Unity's JsonUtility serializes them.
        /// </summary>
        public bool isUploaded;
        public string key;
    }
}
