using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // A reaction set up in the visual scripting graph of a custom scene.
    [Serializable]
    public class InteractReaction
    {
        /// <summary>
        /// Defaults to None, which the parameterless constructor keeps; subclasses pass their own
        /// type.
        /// </summary>
        public InteractType interactType = InteractType.None;

        public InteractReaction()
        {
        }

        public InteractReaction(InteractType inInteractType)
        {
            interactType = inInteractType;
        }
    }
}
