/*
 * Carries the GameObject whose model interaction starts, readonly once it is set by the
 * constructor.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class StartModelInteractionEvent
    {
        public readonly GameObject interactionObject;

        public StartModelInteractionEvent(GameObject obj)
        {
            this.interactionObject = obj;
        }
    }
}
