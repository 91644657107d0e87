using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to count usage of a free user.
    /// </summary>
    [Serializable]
    public class FreeUserConsumeUsageData
    {
        /// <summary>
        /// The amount of usage to consume in this request, as an int.
        /// </summary>
        public int consumeUsage;
    }
}
