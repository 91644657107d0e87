using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the building spaces query.
    [Serializable]
    public class VfbBuildingSpaces
    {
        /// <summary>
        /// Starts empty, so a building without spaces loops over nothing.
        /// </summary>
        public List<_VfbSpaceInfo> spaceList = new List<_VfbSpaceInfo>();
    }
}
