/*
 * Asks to reset a model, naming its control owner and target object. Three independent flags
 * select which of position, rotation and scaling to reset, so (true, false, false) asks for
 * position only. The owner's empty-string initializer is always replaced by the constructor, so a
 * null argument leaves it null.
 */
using UnityEngine;

namespace VRMeeting.Events.ModelInteraction
{
    public class ResetModelEvent
    {
        public readonly string modelControlOwner = "";
        public readonly GameObject targetObject;
        public readonly bool resetPosition;
        public readonly bool resetRotation;
        public readonly bool resetScaling;

        public ResetModelEvent(string modelControlOwner, GameObject targetObj, bool resetPosition, bool resetRotation,
            bool resetScaling)
        {
            this.modelControlOwner = modelControlOwner;
            this.targetObject = targetObj;
            this.resetPosition = resetPosition;
            this.resetRotation = resetRotation;
            this.resetScaling = resetScaling;
        }
    }
}
