using System;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Asks the server for an upload url of one avatar file
    /// </summary>
    [Serializable]
    public class ServerAvatarUploadFileData
    {
        /// <summary>
        /// Public fields, not properties, so Unity's JsonUtility serializes them.
        /// </summary>
        public string fileName;
        public long fileSize;
        public string fileType;
    }
}
