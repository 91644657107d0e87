using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A space (room) of a building: its size limit and the caller's rights in it.
    [Serializable]
    public class _VfbSpaceInfo
    {
        public string space_id;
        public string name;
        public string type;
        public int photon_ccu;
        /// <summary>
        /// Ownership and membership come as separate flags.
        /// </summary>
        public bool is_owner;
        public bool is_member;
        public List<VfbOwnerInfoBasic> ownerList = new List<VfbOwnerInfoBasic>();
    }
}
