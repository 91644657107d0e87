using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A building (container) with its user limit and the caller's rights in it.
    [Serializable]
    public class VfbBuildingInfo_
    {
        public string building_id;
        public string name;
        public string image;
        public int building_ccu;
        // Limit with the tolerance added, computed on the client.
        public int building_ccu_tolerance;
        public bool is_owner;
        /// <summary>
        /// Starts empty, so a building sent without owners gives an empty list.
        /// </summary>
        public List<VfbOwnerInfoBasic> ownerList = new List<VfbOwnerInfoBasic>();
    }
}
