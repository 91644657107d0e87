using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A decoration wall goes where the object is.
    public class AddDecoWall
    {
        /// <summary>
        /// Replaced by the template wall turned 180 degrees about Y, then destroyed.
        /// </summary>
        public GameObject theGameobject;
    }
}
