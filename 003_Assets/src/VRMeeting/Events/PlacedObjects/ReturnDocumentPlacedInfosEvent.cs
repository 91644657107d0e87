using System.Collections.Generic;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Events.PlacedObjects
{
    public class ReturnDocumentPlacedInfosEvent
    {
        /// <summary>
        /// The sender's list itself is stored here, not a copy of it.
        /// </summary>
        public readonly List<PlacedObjectInfo> infos;

        public ReturnDocumentPlacedInfosEvent(List<PlacedObjectInfo> inInfos)
        {
            infos = inInfos;
        }
    }
}
