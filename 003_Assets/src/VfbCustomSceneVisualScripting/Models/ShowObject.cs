using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Shows the object.
    [Serializable]
    public class ShowObject : InteractReaction
    {
        public GameObject theObject;

        /// <summary>
        /// Fixes interactType to ShowObject, so each serialized entry carries its own kind.
        /// </summary>
        public ShowObject() : base(InteractType.ShowObject)
        {
        }
    }
}
