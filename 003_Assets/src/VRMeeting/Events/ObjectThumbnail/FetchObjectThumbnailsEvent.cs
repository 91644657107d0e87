using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Events.ObjectThumbnail
{
    public class FetchObjectThumbnailsEvent
    {
        /// <summary>
        /// predicate picks the targets, and onResultsCollected receives their textures together in
        /// one list, not one per target.
        /// </summary>
        public readonly Func<IThumbnailCapturable, bool> predicate;
        public readonly Action<List<Texture2D>> onResultsCollected;

        public FetchObjectThumbnailsEvent(Func<IThumbnailCapturable, bool> inPredicate, Action<List<Texture2D>> inOnResultsCollected)
        {
            predicate = inPredicate;
            onResultsCollected = inOnResultsCollected;
        }
    }
}
