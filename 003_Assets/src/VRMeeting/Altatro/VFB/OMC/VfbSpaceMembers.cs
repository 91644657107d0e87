using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the space members query.
    [Serializable]
    public class VfbSpaceMembers
    {
        /// <summary>
        /// Starts empty, so a space without members loops over nothing.
        /// </summary>
        public List<VfbSpaceMember> space_members = new List<VfbSpaceMember>();
    }
}
