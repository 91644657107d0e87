using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Users now in a building.
    [Serializable]
    public class BuildingCurrentCCUResponse
    {
        /// <summary>
        /// Field names match the JSON keys of the reply, so keep them as they are.
        /// </summary>
        public string building_id;
        public int current_ccu;
    }
}
