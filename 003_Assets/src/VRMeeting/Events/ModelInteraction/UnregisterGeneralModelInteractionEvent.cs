/*
 * Identifies the object to unregister by a string instance id, given either directly or taken from
 * a GameObject.
 */
using System;
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class UnregisterGeneralModelInteractionEvent
    {
        public String instanceId;

        public UnregisterGeneralModelInteractionEvent(String id)
        {
            this.instanceId = id;
        }

        /// <summary>
        /// Converts the Unity instance id to text, so an object with id -5120 yields "-5120". A
        /// null reference throws here.
        /// </summary>
        public UnregisterGeneralModelInteractionEvent(GameObject obj)
        {
            instanceId = obj.GetInstanceID().ToString();
        }
    }
}
