using UnityEngine;

namespace CommonComponent.Events.HandTracking
{
    /// <summary> A hand laser pointer went off an object. </summary>
    public class HandLaserPointerHoverOutEvent
    {
        public readonly Hand handId;
        /// <summary>
        /// The object the pointer left; handId tells which hand's pointer.
        /// </summary>
        public readonly Transform target;

        public HandLaserPointerHoverOutEvent(Hand handId, Transform target)
        {
            this.handId = handId;
            this.target = target;
        }
    }
}
