using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Users now in a space, and when the count was taken (unix seconds).
    [Serializable]
    public class SpaceCurrentCCUResponse
    {
        public string space_id;
        public int current_ccu;
        /// <summary>
        /// A long, so second counts beyond the int range still fit.
        /// </summary>
        public long current_ccu_timestamp;
    }
}
