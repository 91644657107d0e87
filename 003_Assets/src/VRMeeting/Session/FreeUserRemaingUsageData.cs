using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Backend answer: the usage a free user has left.
    /// </summary>
    [Serializable]
    public class FreeUserRemaingUsageData
    {
        /// <summary>
        /// The spelling remaingUsage is the key of the answer, so keep it.
        /// </summary>
        public int remaingUsage;
    }
}
