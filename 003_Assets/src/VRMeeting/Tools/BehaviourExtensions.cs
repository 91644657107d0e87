using UnityEngine;

namespace VRMeeting.Tools
{
    public static class BehaviourExtensions
    {
        // Enables or disables the component, skipping a missing one.
        public static void SetEnable(this Behaviour behaviour, bool enable)
        {
            // Unity's == null is also true for a destroyed component, so that case is skipped too.
            if (behaviour == null)
            {
                return;
            }

            if (behaviour.enabled != enable)
            {
                behaviour.enabled = enable;
            }
        }
    }
}
