using System.Collections.Generic;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Events.ObjectThumbnail
{
    public class DisposeObjectThumbnailsEvent
    {
        /// <summary>
        /// The list is held by reference, so later changes by the sender show here.
        /// </summary>
        public readonly List<IThumbnailCapturable> targets;

        public DisposeObjectThumbnailsEvent(List<IThumbnailCapturable> inTargets)
        {
            targets = inTargets;
        }
    }
}
