using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the controller laser pointers: a holder under the controller, a pointer under the holder,
    /// a raycast along the holder each frame and the in/hover/out events of what it hits.
    /// </summary>
    public abstract class ILaserPointer : MonoBehaviour
    {
        public Hand handId;
        protected Vector3 holderLocalPosition = Vector3.zero;
        /// <summary>
        /// Static, so it is shared by every laser pointer. It is the ray length and also the
        /// hitDistance reported on a miss.
        /// </summary>
        protected static float maxHitDistance = 100.0f;
        /// <summary>
        /// The object hit last frame. It decides when In and Out are raised.
        /// </summary>
        private Transform previousContact = null;
        /// <summary>
        /// Kept so OnEnable can restore the ray's visibility after the object was turned off.
        /// </summary>
        private bool isRayVisible = true;

        /// <summary> The layers the laser ray hits. </summary>
        public static int LaserLayerMask { get; private set; } = ~0;

        /// <summary> The layers that the ray renderer is put on. </summary>
        public static int MeshRendererLayerMask { get; private set; } = 0;

        /// <summary> Turns a layer (by name) on or off in the laser hit mask. </summary>
        public static void SetLayerMask(string layerName, bool isOn)
        {
            int layer = LayerMask.NameToLayer(layerName);
            // NameToLayer gives -1 for an unknown name; the mask is then left as it is.
            if (layer < 0)
            {
                return;
            }
            // Example: layer 8 sets or clears bit 1 << 8 = 256 and leaves the other layers as they
            // are.
            LaserLayerMask = isOn ? (LaserLayerMask | (1 << layer)) : (LaserLayerMask & ~(1 << layer));
        }

        public static void SetMeshRendererLayerMask(string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            // This holds a layer index, e.g. 8, not 1 << 8. An unknown name gives layer 0.
            MeshRendererLayerMask = layer < 0 ? 0 : layer;
        }

        protected abstract void InitializeLaserPointer(GameObject pointerParent);
        protected abstract void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, float hitDistance);

        public GameObject holder { get; protected set; }
        public GameObject pointer { get; protected set; }

        public event LaserPointerEventHandler PointerIn;
        public event LaserPointerEventHandler PointerHover;
        public event LaserPointerEventHandler PointerOut;

        public void SetOffset(Vector3 offset)
        {
            holderLocalPosition = offset;
            // Before Awake there is no holder yet; the stored offset is applied when
            // InitializeLaserPointerHolder creates it.
            if (holder != null)
            {
                holder.transform.localPosition = holderLocalPosition;
            }
        }

        public void SetRayVisible(bool visible)
        {
            isRayVisible = visible;
            // Before Awake the value is only stored, and OnEnable applies it once the pointer
            // exists.
            if (pointer != null)
            {
                pointer.SetActive(visible);
            }
        }

        protected void InitializeLaserPointerHolder()
        {
            holder = new GameObject("LaserPointer");
            holder.transform.parent = transform;
            holder.transform.localPosition = holderLocalPosition;
            holder.transform.localRotation = Quaternion.identity;
            holder.transform.localScale = Vector3.one;
        }

        protected virtual void OnPointerIn(LaserPointerEventArgs args)
        {
            if (PointerIn != null)
            {
                PointerIn(this, args);
            }
        }

        protected virtual void OnPointerHover(LaserPointerEventArgs args)
        {
            if (PointerHover != null)
            {
                PointerHover(this, args);
            }
        }

        protected virtual void OnPointerOut(LaserPointerEventArgs args)
        {
            if (PointerOut != null)
            {
                PointerOut(this, args);
            }
        }

        /// <summary>
        /// On a miss, hitDistance stays maxHitDistance and hitPosition stays zero. Hover is raised
        /// every frame the ray hits, In only when the target changes.
        /// </summary>
        protected bool RayCastHitObject(out float hitDistance, out Vector3 hitPosition)
        {
            hitDistance = maxHitDistance;
            hitPosition = Vector3.zero;

            Ray raycast = new Ray(holder.transform.position, holder.transform.forward);
            RaycastHit hit;
            bool bHit = Physics.Raycast(raycast, out hit, maxHitDistance, LaserLayerMask);

            // Out for the old target is raised before In for the new one, so listeners never have
            // two targets at once. Out always carries distance 0.
            if (previousContact && (!bHit || previousContact != hit.transform))
            {
                OnPointerOut(new LaserPointerEventArgs { handId = handId, distance = 0f, target = previousContact });
                previousContact = null;
            }

            if (bHit)
            {
                LaserPointerEventArgs args = new LaserPointerEventArgs { handId = handId, distance = hit.distance, target = hit.transform };
                if (previousContact != hit.transform)
                {
                    OnPointerIn(args);
                    previousContact = hit.transform;
                }
                OnPointerHover(args);
                hitDistance = hit.distance;
                hitPosition = hit.point;
            }

            return bHit;
        }

        /// <summary>
        /// The holder must exist before the pointer is parented under it, and the pointer before
        /// InitializeLaserPointer receives it.
        /// </summary>
        protected virtual void Awake()
        {
            InitializeLaserPointerHolder();
            pointer = new GameObject("Pointer");
            pointer.transform.parent = holder.transform;
            pointer.transform.localPosition = Vector3.zero;
            pointer.transform.localRotation = Quaternion.identity;
            InitializeLaserPointer(pointer);
        }

        protected virtual void Update()
        {
            float hitDistance;
            Vector3 hitPosition;
            // The raycast runs first, so the In, Hover and Out events of a frame come before the
            // pointer is drawn.
            bool isHit = RayCastHitObject(out hitDistance, out hitPosition);
            UpdatePointer(pointer, isHit, hitPosition, hitDistance);
        }

        protected virtual void OnEnable()
        {
            if (holder != null)
            {
                holder.SetActive(true);
            }
            if (pointer != null)
            {
                // Uses the stored visibility, so a ray hidden with SetRayVisible stays hidden
                // after the object is turned on again.
                pointer.SetActive(isRayVisible);
            }
        }

        protected virtual void OnDisable()
        {
            // Out is raised on disable so listeners don't keep a stale hover. Clearing
            // previousContact makes the next hit after re-enabling raise In again.
            if (previousContact)
            {
                OnPointerOut(new LaserPointerEventArgs { handId = handId, distance = 0f, target = previousContact });
                previousContact = null;
            }
            if (holder != null)
            {
                holder.SetActive(false);
            }
        }
    }
}
