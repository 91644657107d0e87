using UnityEngine;

namespace VRMeeting.Events.PlacedObjects
{
    public class RemovePlacedContentWindowEvent
    {
        public readonly bool isPublished;
        public readonly string guid;
        public readonly GameObject targetGameObject;

        /// <summary>
        /// All three values are stored as passed; none is checked against the others.
        /// </summary>
        public RemovePlacedContentWindowEvent(bool inIsPublished, string inGuid, GameObject inTargetGameObject)
        {
            isPublished = inIsPublished;
            guid = inGuid;
            targetGameObject = inTargetGameObject;
        }
    }
}
