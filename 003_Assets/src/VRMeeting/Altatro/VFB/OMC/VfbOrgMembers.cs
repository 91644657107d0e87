using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the org members query.
    [Serializable]
    public class VfbOrgMembers
    {
        /// <summary>
        /// Starts empty, so an org without members loops over nothing.
        /// </summary>
        public List<VfbOrgMember> org_members = new List<VfbOrgMember>();
    }
}
