// Stand-in for CurvedUI: the canvas keeps its curve settings and maps points as a flat canvas (no bending here).
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        public enum CurvedUIShape { CYLINDER = 0, RING = 1, SPHERE = 2, CYLINDER_VERTICAL = 3 }

        public CurvedUIShape Shape = CurvedUIShape.CYLINDER;
        public int Angle = 90;
        public bool Interactable = true;

        /// <summary>A point of the canvas (local space) on the curved canvas; the canvas is drawn flat, so it is unchanged.</summary>
        public Vector3 CanvasToCurvedCanvas(Vector3 pos) { return pos; }

        /// <summary>The canvas normal at a point (local space): the flat canvas faces back along its z axis.</summary>
        public Vector3 CanvasToCurvedCanvasNormal(Vector3 pos) { return Vector3.back; }
    }
}
