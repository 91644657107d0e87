using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Answer of the building info query.
    [Serializable]
    public class VfbBuildingInfo
    {
        /// <summary>
        /// The building sits nested under the building_info key of the reply.
        /// </summary>
        public VfbBuildingInfo_ building_info;
    }
}
