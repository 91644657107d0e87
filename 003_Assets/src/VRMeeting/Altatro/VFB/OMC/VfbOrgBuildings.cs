using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the org buildings query.
    [Serializable]
    public class VfbOrgBuildings
    {
        /// <summary>
        /// Starts empty, so an org without buildings loops over nothing.
        /// </summary>
        public List<VfbBuildingInfo_> buildingList = new List<VfbBuildingInfo_>();
    }
}
