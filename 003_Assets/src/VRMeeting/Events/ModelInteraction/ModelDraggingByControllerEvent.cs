/*
 * Carries the model GameObject being dragged by a controller, stored from inModel.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class ModelDraggingByControllerEvent
    {
        public readonly GameObject model;

        public ModelDraggingByControllerEvent(GameObject inModel)
        {
            model = inModel;
        }
    }
}
