using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the building members query.
    [Serializable]
    public class VfbBuildingMembers
    {
        /// <summary>
        /// Starts empty, so a reply without members loops over nothing.
        /// </summary>
        public List<VfbBuildingMember> building_members = new List<VfbBuildingMember>();
    }
}
