/*
 * Carries the name card GameObject that closed, held in a private field set at construction.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelNameCard
{
    public class ModelNameCardClosedEvent
    {
        private GameObject nameCardObject;

        public ModelNameCardClosedEvent(GameObject nameCardObject)
        {
            this.nameCardObject = nameCardObject;
        }
    }
}
