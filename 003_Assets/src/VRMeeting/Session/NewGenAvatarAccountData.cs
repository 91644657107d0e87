using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the current avatars of accounts.
    /// </summary>
    [Serializable]
    public class NewGenAvatarAccountData
    {
        /// <summary>
        /// Several accounts can be asked for in one request.
        /// </summary>
        public string[] AccountIds;
        public bool IncludeEncryptedAvatar;
    }
}
