using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Whether an AI feature (type) is switched on (1) for an org.
    [Serializable]
    public class QueryAISwitchResponse
    {
        public int type;
        /// <summary>
        /// The @ lets the keyword switch serve as the field name, so it matches the JSON key.
        /// </summary>
        public int @switch;
    }
}
