using System;
using System.Collections.Generic;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Events.ObjectThumbnail
{
    public class GenerateObjectThumbnailsEvent
    {
        public readonly List<IThumbnailCapturable> targets;
        /// <summary>
        /// Optional per-target callback, null by default. It receives each target as its thumbnail
        /// is generated.
        /// </summary>
        public readonly Action<IThumbnailCapturable> onSingleGenerated;

        public GenerateObjectThumbnailsEvent(List<IThumbnailCapturable> inTargets, Action<IThumbnailCapturable> inOnSingleGenerated = null)
        {
            targets = inTargets;
            onSingleGenerated = inOnSingleGenerated;
        }
    }
}
