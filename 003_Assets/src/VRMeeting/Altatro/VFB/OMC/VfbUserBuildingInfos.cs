using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the user buildings query.
    [Serializable]
    public class VfbUserBuildingInfos
    {
        /// <summary>
        /// Starts empty, so a user without buildings loops over nothing.
        /// </summary>
        public List<VfbUserBuildingInfo> buildings = new List<VfbUserBuildingInfo>();
    }
}
