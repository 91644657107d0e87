using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to get the personal data (or the cloud storage access) of an account.
    /// </summary>
    [Serializable]
    public class RetrievePersonalInfoInputData
    {
        /// <summary>
        /// Lowercase tellemexId here, while other bodies use TellemexId.
        /// </summary>
        public string tellemexId;
    }
}
