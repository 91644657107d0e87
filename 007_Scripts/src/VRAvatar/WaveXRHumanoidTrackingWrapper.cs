/*
 * Relays tracking start and stop requests to callbacks that another object assigns; the getters
 * are private, so only this class invokes them, and an unset callback makes the call a no-op.
 */
using System;

namespace VRAvatar
{
    public class WaveXRHumanoidTrackingWrapper
    {
        public Action BeginTrackingCallback { private get; set; }
        public Action StopTrackingCallback { private get; set; }

        public void BeginTracking()
        {
            if (BeginTrackingCallback != null)
            {
                BeginTrackingCallback();
            }
        }

        public void StopTracking()
        {
            if (StopTrackingCallback != null)
            {
                StopTrackingCallback();
            }
        }
    }
}
