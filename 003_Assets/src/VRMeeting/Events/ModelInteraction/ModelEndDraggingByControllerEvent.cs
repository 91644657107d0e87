/*
 * Carries the model GameObject whose controller drag ended, stored from inModel.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class ModelEndDraggingByControllerEvent
    {
        public readonly GameObject model;

        public ModelEndDraggingByControllerEvent(GameObject inModel)
        {
            model = inModel;
        }
    }
}
