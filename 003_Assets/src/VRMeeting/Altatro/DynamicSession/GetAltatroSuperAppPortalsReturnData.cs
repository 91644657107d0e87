using System;
using VRMeeting.Data;

namespace VRMeeting.Altatro.DynamicSession
{
    // Answer of the query for the super app portals opened in a room.
    [Serializable]
    public class GetAltatroSuperAppPortalsReturnData
    {
        /// <summary>
        /// Starts empty rather than null, so readers can loop without a null check.
        /// </summary>
        public AltatroSuperAppPortalServerData[] portals = new AltatroSuperAppPortalServerData[0];
    }
}
