using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Whether an AI feature (type) may still be used by an org in a time range (1 = yes).
    [Serializable]
    public class QueryAIUsageResponse
    {
        public int type;
        /// <summary>
        /// Named with @ because switch is a C# keyword. The key stays "switch".
        /// </summary>
        public int @switch;
    }
}
