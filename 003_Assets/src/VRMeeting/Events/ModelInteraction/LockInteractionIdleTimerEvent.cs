/*
 * Targets the interaction idle timer of one GameObject. lockTimer gives the requested locked
 * state, and both fields are readonly after construction.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class LockInteractionIdleTimerEvent
    {
        public readonly GameObject targetObject;
        public readonly bool lockTimer;

        public LockInteractionIdleTimerEvent(GameObject obj, bool lockTimer)
        {
            this.targetObject = obj;
            this.lockTimer = lockTimer;
        }
    }
}
