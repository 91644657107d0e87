using System;

namespace VRMeeting.Altatro.DynamicSession
{
    // A list of dynamic sessions as the server returns it.
    [Serializable]
    public class DynamicSessionDataArray
    {
        /// <summary>
        /// Starts empty rather than null, so readers can loop without a null check.
        /// </summary>
        public DynamicSessionData[] sessions = new DynamicSessionData[0];
    }
}
