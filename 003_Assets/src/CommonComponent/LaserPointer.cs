using UnityEngine;

namespace CommonComponent
{
    /// <summary> The straight laser pointer of a controller: the pointer is stretched to what the ray hits. </summary>
    public class LaserPointer : ILaserPointer
    {
        public float HitDistance { get; private set; }
        public bool IsHit { get; private set; }

        protected override void InitializeLaserPointer(GameObject pointerParent)
        {
            pointerParent.layer = MeshRendererLayerMask;
        }

        protected override void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, float hitDistance)
        {
            IsHit = isHit;
            HitDistance = hitDistance;
            if (pointerObj != null)
            {
                // Only local Z is stretched: a pointer one unit long along Z then reaches the hit,
                // e.g. hitDistance 2.5 gives length 2.5.
                pointerObj.transform.localScale = new Vector3(1.0f, 1.0f, hitDistance);
            }
        }
    }
}
