using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object is ground the user can't teleport onto.
    public class AddNonTeleportArea
    {
        /// <summary>
        /// Gets a TeleportableObject tagged Invalid, and the Teleport layer if that layer exists.
        /// </summary>
        public GameObject theGameobject;
    }
}
