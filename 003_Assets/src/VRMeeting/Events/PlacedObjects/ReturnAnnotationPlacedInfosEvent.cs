using System.Collections.Generic;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Events.PlacedObjects
{
    public class ReturnAnnotationPlacedInfosEvent
    {
        /// <summary>
        /// The sender's list itself is stored here, not a copy of it.
        /// </summary>
        public readonly List<PlacedObjectInfo> infos;

        public ReturnAnnotationPlacedInfosEvent(List<PlacedObjectInfo> inInfos)
        {
            infos = inInfos;
        }
    }
}
