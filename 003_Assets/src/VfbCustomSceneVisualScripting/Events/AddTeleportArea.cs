using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object is ground the user can teleport onto.
    public class AddTeleportArea
    {
        /// <summary>
        /// Gets a TeleportableObject tagged Valid, and the Teleport layer if that layer exists.
        /// </summary>
        public GameObject theGameobject;
    }
}
