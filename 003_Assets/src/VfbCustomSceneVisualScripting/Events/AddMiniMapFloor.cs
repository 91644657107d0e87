using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object (with MiniMapFloorDrawer) gives the minimap floors.
    public class AddMiniMapFloor
    {
        /// <summary>
        /// Without a MiniMapFloorDrawer nothing is added. The drawer is destroyed after its values
        /// are copied.
        /// </summary>
        public GameObject theGameobject;
    }
}
