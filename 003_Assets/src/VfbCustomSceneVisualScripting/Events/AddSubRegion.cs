using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // The room has sub regions.
    public class AddSubRegion
    {
        /// <summary>
        /// A SubregionDevice is added only when none exists in the scene.
        /// </summary>
        public GameObject theGameobject;
    }
}
