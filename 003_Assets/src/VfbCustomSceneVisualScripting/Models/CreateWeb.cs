using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Opens the web view object on the url.
    [Serializable]
    public class CreateWeb : InteractReaction
    {
        public GameObject webObject;
        public string url;

        /// <summary>
        /// Fixes interactType to CreateWeb; url is the address the web object opens.
        /// </summary>
        public CreateWeb() : base(InteractType.CreateWeb)
        {
        }
    }
}
