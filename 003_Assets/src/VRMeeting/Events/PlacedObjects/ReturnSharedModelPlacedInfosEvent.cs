using System.Collections.Generic;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Events.PlacedObjects
{
    public class ReturnSharedModelPlacedInfosEvent
    {
        /// <summary>
        /// The sender's list itself is stored here, not a copy of it.
        /// </summary>
        public readonly List<PlacedObjectInfo> infos;

        public ReturnSharedModelPlacedInfosEvent(List<PlacedObjectInfo> inInfos)
        {
            infos = inInfos;
        }
    }
}
