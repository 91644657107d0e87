using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the org info query.
    [Serializable]
    public class VfbOrgInfo
    {
        /// <summary>
        /// The org itself sits under the info key of the reply.
        /// </summary>
        public VfbOrgInfoBasic info;
    }
}
