using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to save the avatar data of an account.
    /// </summary>
    [Serializable]
    public class UpdateAvatarInputData
    {
        /// <summary>
        /// The same capitalized key style as the other avatar requests; keep the case.
        /// </summary>
        public string TellemexId;
        public string AvatarData;
    }
}
