using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Users now in each building of an org.
    [Serializable]
    public class BuildingsSpacesCurrentCCUResponse
    {
        /// <summary>
        /// Starts empty, so an org with no buildings loops over nothing.
        /// </summary>
        public List<BuildingSpacesCurrentCCUResponse> buildingCurrentCCUList = new List<BuildingSpacesCurrentCCUResponse>();
    }
}
