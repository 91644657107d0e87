using UnityEngine;

namespace CommonComponent.Events.HandTracking
{
    /// <summary> A hand laser pointer went onto an object. </summary>
    public class HandLaserPointerHoverInEvent
    {
        public readonly Hand handId;
        /// <summary>
        /// The object the pointer went onto; handId tells which hand's pointer.
        /// </summary>
        public readonly Transform target;

        public HandLaserPointerHoverInEvent(Hand handId, Transform target)
        {
            this.handId = handId;
            this.target = target;
        }
    }
}
