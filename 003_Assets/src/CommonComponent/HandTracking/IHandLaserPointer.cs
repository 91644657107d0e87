/*
 * Base behaviour for hand laser pointers. It creates a holder child, lets a subclass build the
 * visible beam under it, and each frame casts a ray from the holder. Changes in the hit object
 * become in, hover and out events, and the result goes to the subclass to redraw. Awake creates
 * the holder before InitializeLaserPointer so subclasses can parent to it, and Update runs
 * RayCastHitObject before UpdatePointer. In and out events are also posted to the EventBus with
 * the hand and target; hover goes only to the local event.
 */
using UnityEngine;

namespace CommonComponent.HandTracking
{
    /**
     *  This abstract class defines the basic interface       
     */
    public abstract class IHandLaserPointer : MonoBehaviour
    {
        public Hand handId;
        /// <summary>
        /// Set through SetColorProfile; subclasses decide when to apply them through SetColor.
        /// </summary>
        protected Color normalColor = Color.white;
        protected Color pinchColor = Color.white;
        protected Color currentColor = Color.white;
        protected float thickness = 0.002f;
        protected Vector3 holderLocalPosition = Vector3.zero;

        /// <summary>
        /// Transform hit on the last cast, or null; it is what the in, hover and out decisions
        /// compare against across frames.
        /// </summary>
        private Transform previousContact = null;
        /// <summary>
        /// Static, so this range is shared by every pointer instance.
        /// </summary>
        protected static float maxHitDistance = 100.0f;

        // Abstract (virtual) methods
        protected abstract void InitializeLaserPointer(GameObject pointerParent);
        protected abstract void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, float hitDistance);
        protected abstract void SetColor(Color laserPointerColor);

        /// <summary>
        /// Pointer holder
        /// </summary>
        /// <value>The holder.</value>
        public GameObject holder { get; protected set; }

        /// <summary>
        /// Laser pointer root.
        /// </summary>
        /// <value>The pointer.</value>
        public GameObject pointer { get; protected set; }

		#region Events and Event Handlers

		public event HandLaserPointerEventHandler PointerIn;
        public event HandLaserPointerEventHandler PointerHover;
        public event HandLaserPointerEventHandler PointerOut;
			
		#endregion

        /// <summary>
        /// Only stores the colours; nothing is repainted until a subclass calls SetColor.
        /// </summary>
        public void SetColorProfile(Color normalColor, Color pinchColor)
        {
            this.normalColor = normalColor;
            this.pinchColor = pinchColor;
        }

        /// <summary>
        /// Sets the hand ID
        /// </summary>
        /// <param name="handId">Hand identifier.</param>
		public void SetHandId(Hand handId)
        {
            this.handId = handId;
        }

        /// <summary>
        /// Sets the laser pointer offset.
        /// </summary>
        /// <param name="offset">Offset. from controller center point</param>
        public void SetOffset(Vector3 offset)
        {
            // Before Awake has created the holder, the offset is only stored and is used when the
            // holder is built; after that it moves the holder at once.
            this.holderLocalPosition = offset;
            if (holder != null)
            {
                holder.transform.localPosition = holderLocalPosition;
            }
        }

        /// <summary>
        /// Places the holder under this object at the stored offset, with identity rotation and
        /// unit scale, so the beam follows this object's transform.
        /// </summary>
        protected void InitializeLaserPointerHolder()
        {
            holder = new GameObject("LaserPointer");
            holder.transform.parent = transform;
            holder.transform.localPosition = holderLocalPosition;
            holder.transform.localRotation = Quaternion.identity;
            holder.transform.localScale = Vector3.one;
        }
			
        public void OnPointerIn(HandLaserPointerEventArgs eventArguments)
        {
            if (PointerIn != null) {
                PointerIn (this, eventArguments);
            }

            EventBus.TriggerEvent(new Events.HandTracking.HandLaserPointerHoverInEvent(handId, eventArguments.target));
        }

        public void OnPointerHover(HandLaserPointerEventArgs eventArguments)
        {
            if (PointerHover != null) {
                PointerHover (this, eventArguments);
            }
        }

        public void OnPointerOut(HandLaserPointerEventArgs eventArguments)
        {
            if (PointerOut != null) {
                PointerOut (this, eventArguments);
            }

            EventBus.TriggerEvent(new Events.HandTracking.HandLaserPointerHoverOutEvent(handId, eventArguments.target));
        }

        /// <summary>
        /// Judges the and send event base on raycast hit object.
        /// </summary>
        /// <returns>True if laser hit something.</returns>
        /// <param name="hitDistance">Hit distance.</param>
        protected bool RayCastHitObject(out float hitDistance, out Vector3 hitPosition)
        {
            // Defaults returned on a miss: the full range and the origin.
            hitDistance = maxHitDistance;
            hitPosition = Vector3.zero;

            // Setup ray
            Ray raycast = new Ray(holder.transform.position, holder.transform.forward);
            RaycastHit hit;

            // raycast hit
            bool bHit = Physics.Raycast(raycast, out hit, maxHitDistance, ILaserPointer.LaserLayerMask);
            // On a miss hit.transform is null, so any previous contact gets an out event. Moving
            // straight from A to B in one frame raises out(A), in(B), then hover(B). A destroyed
            // contact tests false under Unity's object comparison, so no out event is sent for it.
            if (previousContact && previousContact != hit.transform) {
                HandLaserPointerEventArgs args = new HandLaserPointerEventArgs();
                args.handId = handId;
                args.distance = 0f;
                args.target = previousContact;
                OnPointerOut(args);
                previousContact = null;
            }

            if (bHit == true && previousContact != hit.transform) {
                HandLaserPointerEventArgs args = new HandLaserPointerEventArgs();
                args.handId = handId;
                args.distance = hit.distance;
                args.target = hit.transform;
                OnPointerIn(args);
                previousContact = hit.transform;
            }
			
            // Also true on the frame of entry, since previousContact was just set, so every frame
            // with a hit raises a hover.
            if (bHit == true && previousContact == hit.transform) {
                HandLaserPointerEventArgs args = new HandLaserPointerEventArgs();
                args.handId = handId;
                args.distance = hit.distance;
                args.target = hit.transform;
                OnPointerHover(args);
            }

            if (bHit == false) {
                previousContact = null;
            }

            if (bHit == true && hit.distance < maxHitDistance) {
                hitDistance = hit.distance;
                hitPosition = hit.point;
            }

            return bHit;
        }

        /// <summary>
        /// Sets the laser pointer visabel.
        /// </summary>
        /// <param name="isVisible">True set visable</param>
        public void SetLaserPointerVisible(bool isVisible)
        {
            if (holder)
            {
                holder.SetActive(isVisible);
            }
        }

        /// <summary>
        /// Unity runs Awake before OnEnable, so the holder already exists when OnEnable shows it.
        /// </summary>
        protected void Awake()
        {
            InitializeLaserPointerHolder();
            InitializeLaserPointer(holder);
        }

        /// <summary>
        /// Casts first and then redraws, once per frame while enabled.
        /// </summary>
        protected void Update()
        {
            float _hitDistance = 0;
            Vector3 _hitPosition = Vector3.zero;

            // check if the raycast from pointerholder hit something
            bool _isHit = RayCastHitObject(out _hitDistance, out _hitPosition);

            // update pointer look according to raycast
            UpdatePointer(pointer, _isHit, _hitPosition, _hitDistance);
        }

        protected void OnEnable()
        {
            SetLaserPointerVisible(true);
        }

        protected void OnDisable()
        {
            // if laser pointer is previous hitting gameObject (set pointer out)
            // avoid close animation and standplatform has conflict
            if (previousContact) {
                HandLaserPointerEventArgs args = new HandLaserPointerEventArgs();
                args.handId = handId;
                args.distance = 0f;
                args.target = previousContact;
                OnPointerOut(args);
                previousContact = null;
            }
            SetLaserPointerVisible(false);
        }

        protected void OnDestroy()
        {
            // Destroys the holder GameObject, taking the beam built under it along with it.
            Object.Destroy(holder);
        }
    }

}
