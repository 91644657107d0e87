using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Users now in a building and in each of its spaces.
    [Serializable]
    public class BuildingSpacesCurrentCCUResponse
    {
        public string building_id;
        public int current_ccu;
        /// <summary>
        /// Starts as an empty list, so a reply without a spaces key leaves no null.
        /// </summary>
        public List<SpaceCurrentCCUResponse> spaces = new List<SpaceCurrentCCUResponse>();
    }
}
