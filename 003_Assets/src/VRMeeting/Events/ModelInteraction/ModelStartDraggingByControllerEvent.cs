/*
 * Carries the model GameObject whose controller drag started, stored from inModel.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class ModelStartDraggingByControllerEvent
    {
        public readonly GameObject model;

        public ModelStartDraggingByControllerEvent(GameObject inModel)
        {
            model = inModel;
        }
    }
}
