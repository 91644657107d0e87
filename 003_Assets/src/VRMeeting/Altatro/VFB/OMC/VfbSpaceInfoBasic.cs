using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Id and name of a space.
    [Serializable]
    public class VfbSpaceInfoBasic
    {
        /// <summary>
        /// Field names follow the JSON keys of the reply, so don't rename them.
        /// </summary>
        public string space_id;
        public string name;
    }
}
