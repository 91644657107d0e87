/*
 * Carries the GameObject whose model interaction stops, readonly once it is set by the
 * constructor.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class StopModelInteractionEvent
    {
        public readonly GameObject interactionObject;

        public StopModelInteractionEvent(GameObject obj)
        {
            this.interactionObject = obj;
        }
    }
}
