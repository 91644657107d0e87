using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Hides the object.
    [Serializable]
    public class HideObject : InteractReaction
    {
        public GameObject theObject;

        /// <summary>
        /// Fixes interactType to HideObject, so each serialized entry carries its own kind.
        /// </summary>
        public HideObject() : base(InteractType.HideObject)
        {
        }
    }
}
