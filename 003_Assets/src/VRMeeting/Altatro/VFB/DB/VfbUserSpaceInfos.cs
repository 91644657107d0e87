using System;
using System.Collections.Generic;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.DB
{
    // Answer of the user spaces query.
    [Serializable]
    public class VfbUserSpaceInfos
    {
        /// <summary>
        /// Starts empty, so reading it before any reply gives an empty list, not null.
        /// </summary>
        public List<VfbSpaceInfoBasic> spaces = new List<VfbSpaceInfoBasic>();
    }
}
