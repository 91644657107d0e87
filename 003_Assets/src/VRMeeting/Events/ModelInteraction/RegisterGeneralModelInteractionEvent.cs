/*
 * Registers a GameObject for general model interaction, with an isOriginalModel flag and a float
 * scale factor. Only the target is readonly; the other two fields stay writable.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class RegisterGeneralModelInteractionEvent
    {
        public readonly GameObject targetObject;
        public bool isOriginalModel;
        public float scaleFactor;

        public RegisterGeneralModelInteractionEvent(GameObject targetObj, bool isOriginalModel, float scaleFactor)
        {
            this.targetObject = targetObj;
            this.isOriginalModel = isOriginalModel;
            this.scaleFactor = scaleFactor;
        }
    }
}
