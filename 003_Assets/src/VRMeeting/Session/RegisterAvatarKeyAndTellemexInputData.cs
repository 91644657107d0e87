using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to bind an avatar key (the digits the user entered) to an account.
    /// </summary>
    [Serializable]
    public class RegisterAvatarKeyAndTellemexInputData
    {
        /// <summary>
        /// The key is a string so the leading zeros of the digits stay; for example, 0042 keeps
        /// four digits.
        /// </summary>
        public string AvatarKey;
        public string TellemexId;
    }
}
