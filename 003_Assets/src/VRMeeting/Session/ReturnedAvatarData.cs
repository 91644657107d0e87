using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// The avatar data of an account, as the backend answers it.
    /// </summary>
    [Serializable]
    public class ReturnedAvatarData
    {
        /// <summary>
        /// Filled by field name from the answer; names must match its keys.
        /// </summary>
        public string avatarKey;
        public string avatarData;
    }
}
