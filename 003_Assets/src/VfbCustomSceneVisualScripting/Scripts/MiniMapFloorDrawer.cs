using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Scripts
{
    // Bounds of the room and its floors, set in the scene, for the minimap.
    public class MiniMapFloorDrawer : MonoBehaviour
    {
        [Serializable]
        public class Floor
        {
            public string FloorName;
            public float MinY;
            public float MaxY;
        }

        public float minX;
        public float maxX;
        public float minZ;
        public float maxZ;
        /// <summary>
        /// Starts as an empty array, not null; each Floor gives a height band from MinY to MaxY.
        /// </summary>
        public Floor[] floors = new Floor[0];
    }
}
