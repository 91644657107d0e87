using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Answer of the cloud storage access check.
    /// </summary>
    [Serializable]
    public class CheckCloudStorageReturnData
    {
        /// <summary>
        /// This is typed as the status enum, so compare it with its members, not raw numbers.
        /// </summary>
        public SO_RESPONSE_CODE_CloudStorageStatus statusCode;
    }
}
