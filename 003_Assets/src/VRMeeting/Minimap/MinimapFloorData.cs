/*
 * Describes the minimap area as one XZ rectangle shared by all floors, with each floor a named
 * vertical band from MinY to MaxY. The minimap camera and the portal-to-floor lookup both read
 * these values. When the object is selected in the editor, each floor is drawn as a translucent
 * box.
 */
using UnityEngine;

namespace VRMeeting.Minimap
{
    public class MinimapFloorData : MonoBehaviour
    {
        [System.Serializable]
        public class FloorData
        {
            public string FloorName;
            public float MinY;
            public float MaxY;
        }

        public float MinX;
        public float MaxX;
        public float MinZ;
        public float MaxZ;
        public FloorData[] Floors;

        /// <summary>
        /// There are six gizmo colours. Floors beyond six reuse them in order, so floor 7 gets the
        /// second colour.
        /// </summary>
        private Color[] floorVisColor = new Color[]
        {
            new Color(1, 0.5f, 0.5f, 0.6f),
            new Color(0.5f, 1, 0.5f, 0.6f),
            new Color(0.5f, 0.5f, 1, 0.6f),
            new Color(1, 1, 0.5f, 0.6f),
            new Color(0.5f, 1, 1, 0.6f),
            new Color(1, 0.5f, 1, 0.6f)
        };

        private void OnDrawGizmosSelected()
        {
            float centerX = (MinX + MaxX) * 0.5f;
            float centerZ = (MinZ + MaxZ) * 0.5f;
            float sizeX = Mathf.Abs(MaxX - MinX);
            float sizeZ = Mathf.Abs(MaxZ - MinZ);

            for (int i = 0; i < Floors.Length; i++)
            {
                Gizmos.color = floorVisColor[i % floorVisColor.Length];

                float centerY = (Floors[i].MinY + Floors[i].MaxY) * 0.5f;
                float sizeY = Mathf.Abs(Floors[i].MaxY - Floors[i].MinY);

                // Every box shares the XZ centre and size, and differs only in its vertical centre
                // and height.
                Gizmos.DrawCube(new Vector3(centerX, centerY, centerZ), new Vector3(sizeX, sizeY, sizeZ));
            }
        }
    }
}
