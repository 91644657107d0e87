/*
 * Sets the general interaction mode for one GameObject. The global:: prefix selects the top-level
 * ModelInteraction type, because inside this namespace the bare name ModelInteraction would
 * resolve to the namespace segment instead.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class SetGeneralModelInteractionModeEvent
    {
        public readonly GameObject targetObject;
        public readonly global::ModelInteraction.GeneralInteractionMode generalInteractionMode;

        public SetGeneralModelInteractionModeEvent(GameObject obj, global::ModelInteraction.GeneralInteractionMode mode)
        {
            this.targetObject = obj;
            this.generalInteractionMode = mode;
        }
    }
}
