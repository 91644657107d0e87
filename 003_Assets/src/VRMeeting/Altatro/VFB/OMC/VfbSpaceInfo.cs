using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the space info query.
    [Serializable]
    public class VfbSpaceInfo
    {
        /// <summary>
        /// The space sits under the space key of the reply.
        /// </summary>
        public _VfbSpaceInfo space;
    }
}
