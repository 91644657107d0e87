/*
 * Carries the name card GameObject that opened, held in a private field set at construction.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelNameCard
{
    public class ModelNameCardOpenedEvent
    {
        private GameObject nameCardObject;

        public ModelNameCardOpenedEvent(GameObject nameCardObject)
        {
            this.nameCardObject = nameCardObject;
        }
    }
}
