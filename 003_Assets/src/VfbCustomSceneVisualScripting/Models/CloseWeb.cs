using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Closes the web view object.
    [Serializable]
    public class CloseWeb : InteractReaction
    {
        public GameObject webObject;

        /// <summary>
        /// Fixes interactType to CloseWeb, so each serialized entry carries its own kind.
        /// </summary>
        public CloseWeb() : base(InteractType.CloseWeb)
        {
        }
    }
}
