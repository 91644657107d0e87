/*
 * Drives a VR laser pen that either the local user or a remote participant can own. Awake builds a
 * holder object, a beam and a two-mode cursor, and Update raycasts from the holder every frame
 * while the pen is emitting. Update stretches the beam to the hit, places the cursor, and posts
 * cursor events to the EventBus so that viewer windows can mirror the pen. Each frame the local
 * pen also turns itself off while it points at menu UI layers and moves its holder onto the
 * tracked hand ray or the controller. Open and close calls change the emitting state, and for the
 * local pen they are sent to other players through the multiplayer manager.
 */
using System;
using UnityEngine;
using VRMeeting.Events.LaserPen;
using VRMeeting.HandTracking;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Multiplayer;

namespace VRMeeting
{
    /// <summary>
    /// One instance exists per pen, and isSelf separates the local user's pen from a copy that
    /// shows a remote user. Only the local pen reacts to UI pointing, reparents its holder, changes
    /// controller model modes and sends network messages. A remote pen only shows what
    /// OpenLaserPen, CloseLaserPen and ChangeColor tell it.
    /// </summary>
    public class LaserPen : MonoBehaviour
    {
        /// <summary>
        /// Line renderer object for the beam, a child of the holder. UpdatePointer stretches its
        /// local z scale to the hit distance.
        /// </summary>
        protected GameObject pointer;
        /// <summary>
        /// Empty root that carries the two cursor variants below, so that both move together when
        /// UpdateCursor places it.
        /// </summary>
        protected GameObject cursor;
        protected GameObject cursorOnObject;
        protected GameObject cursorOnUi;
        protected Material pointerMaterial;
        protected Material startPointMaterial;
        protected Material cursorOnObjectMaterial;
        protected Material cursorOnUiMaterial;
        /// <summary>
        /// Root of all the pen's visuals: start point, beam and cursor. Raycasts start at its
        /// position and follow its forward axis, so moving or reparenting it aims the whole pen.
        /// </summary>
        protected GameObject holder;
        /// <summary>
        /// True between OpenLaserPen and CloseLaserPen. Update raycasts and draws only while it is
        /// set, and Enable uses it to decide whether the holder is shown.
        /// </summary>
        protected bool isEmitting;
        protected bool isSelf;
        /// <summary>
        /// isInit and isOpening together let OpenLaserPen and CloseLaserPen skip repeated local
        /// calls. Before the first local call isInit is false, so that call always goes through.
        /// </summary>
        protected bool isInit;
        protected bool isOpening;
        protected bool reverseLaserPenShootBehavior;
        protected bool isTouching;

        /// <summary>
        /// Ray length for RayCastHitObject, and also the beam length on a miss, less the cursor
        /// offset.
        /// </summary>
        protected float maxHitDistance = 100f;
        protected LaserPenColor currentLaserPenColor;
        protected string userName;
        protected Hand handId;
        protected bool pointAtUi = false;
        /// <summary>
        /// Holds the UI pointing result from the last frame, so Update can react only to changes
        /// between frames.
        /// </summary>
        private bool previousPointingAtUi;

        /// <summary>
        /// Starts with only layer 0 set. SetLayerMask adds and removes layers by name.
        /// </summary>
        protected int layerMask = 1 << 0;

        [SerializeField] protected LayerMask hittableLayerMask;

        /// <summary>
        /// Controller-specific local offset for the holder, chosen each frame by
        /// UpdateHolderLocalPosition. It is applied only when UpdateParent moves the holder to a
        /// new parent.
        /// </summary>
        protected Vector3 holderLocalPosition = Vector3.zero;

        /// <summary>
        /// Layers that count as menu UI. IsPointingAtGenie builds its mask from them, and
        /// RayCastHitObject uses them to mark a hit as a UI hit.
        /// </summary>
        protected string[] uiLayerNames = new[]
        {
            "SyncMenuSystemUi",
            "SyncMenuSystemUiExcludeFromScreenCapture"
        };

        public LaserPenColor CurrentLaserPenColor { get { return currentLaserPenColor; } set { currentLaserPenColor = value; } }
        public string UserName { get { return userName; } set { userName = value; } }
        public virtual bool IsSelf { get { return isSelf; } set { isSelf = value; } }
        public bool ReverseLaserPenShootBehavior { get { return this.reverseLaserPenShootBehavior; } set { this.reverseLaserPenShootBehavior = value; } }

        public bool IsTouching { get { return this.isTouching; } set { this.isTouching = value; } }

        public Hand HandId { get { return handId; } set { handId = value; } }
        public bool PointingAtUi { get { return pointAtUi; } }

        public int HittableLayerMaskValue { get { return hittableLayerMask.value; } set { hittableLayerMask.value = value; } }

        /// <summary>
        /// Draws a 10 unit editor line along the holder's forward axis: green while
        /// IsPointingAtGenie is true, red otherwise.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (IsPointingAtGenie())
                Gizmos.color = Color.green;
            else
                Gizmos.color = Color.red;

            Gizmos.DrawLine(holder.transform.position, holder.transform.position + holder.transform.forward * 10f);
        }
        protected bool IsPointingAtGenie()
        {
            // Casts up to 1000 units on the UI layers only, which is separate from the hittable
            // mask and the shorter pen ray.
            bool result = Physics.Raycast(new Ray(holder.transform.position, holder.transform.forward), out RaycastHit hit, 1000f, LayerMask.GetMask(uiLayerNames));
            // A hit on an object tagged MirrorCursorInteractable does not count as pointing at UI,
            // so the pen stays on for those surfaces.
            if (result && hit.transform.gameObject.tag == "MirrorCursorInteractable")
                result = false;
            return result;
        }

        protected virtual void Awake()
        {
            // Order matters here: the beam and the cursor are parented to the holder, so the
            // holder must exist first. With isEmitting still false by default, the last call hides
            // it all.
            InitializeLaserPointerHolder();
            InitializeLaserPointer(holder);
            InitializeCursor(holder);
            SetLaserPointerVisible(isEmitting);
        }

        protected void OnEnable()
        {
            Enable();
        }

        protected void OnDisable()
        {
            // Sends hide events for the mirrored cursor and the viewer window cursor, so that no
            // stale cursor for this instance id stays shown after the component is off.
            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.one, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
            EventBus.TriggerEvent(new ViewerContentWindowLaserPenCursorEvent(false, null, null, gameObject.GetInstanceID(), "", LaserPenColor.Orange));
            Disable();
        }

        protected void OnDestroy()
        {
            // Lets listeners drop the mirrored cursor tied to this instance id for good, not just
            // hide it.
            EventBus.TriggerEvent(new DestroyMirrorCursorEvent(gameObject.GetInstanceID()));
        }

        protected void Update()
        {
            if (isEmitting)
            {
                float _hitDistance = 0.0f;
                Vector3 _hitPosition = Vector3.zero;
                Vector3 _hitNormal = Vector3.zero;
                Transform _hitTransform = null;
                bool _isHitOnUi = false;
                // The out values keep their defaults on a miss: full max distance, zero position
                // and a normal facing back along the ray. UpdatePointer works with these.
                bool _isHit = RayCastHitObject(out _hitDistance, out _hitPosition, out _hitNormal, out _hitTransform, out _isHitOnUi);
                UpdatePointer(pointer, _isHit, _hitPosition, _hitNormal, _hitDistance, _hitTransform, _isHitOnUi);
            }
            else
            {
                // While the pen is not emitting, hide events for both cursor kinds are sent on
                // every frame.
                EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.one, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
                EventBus.TriggerEvent(new ViewerContentWindowLaserPenCursorEvent(false, null, null, gameObject.GetInstanceID(), "", LaserPenColor.Orange));
            }

            if (isSelf)
            {
                pointAtUi = IsPointingAtGenie();

                // Works on changes only. On the frame the ray first reaches UI, the pen is
                // disabled; on the frame it leaves, it is enabled again. Nothing happens while the
                // state stays the same.
                if (!previousPointingAtUi && pointAtUi)
                {
                    Disable();
                }

                if (previousPointingAtUi && !pointAtUi)
                {
                    Enable();
                }

                // This runs after the Disable call on entering UI, which has just reset the flag
                // to false. Setting it again keeps the next frame from seeing a second change.
                previousPointingAtUi = pointAtUi;

                UpdateHolderLocalPosition();
                UpdateParent();
            }
        }

        /// <summary>
        /// Picks the holder offset for the hand's controller model. If the left hand manager
        /// reports a detected hand, the offset is zero. Otherwise the matching controller manager's
        /// render model type chooses one of the fixed offsets, and any type not listed gets the
        /// Vive offset.
        /// </summary>
        private void UpdateHolderLocalPosition()
        {
            if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
            {
                holderLocalPosition = Vector3.zero;
                return;
            }

            if (handId == Hand.LEFT)
            {
                switch (VRSystem.instance.LeftControllerManager.GetRenderModelType())
                {
                    case VRControllerRenderModelType.Vive:
                    default:
                    holderLocalPosition = VRMeetingControllerModelManager.ViveLeftControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Horus:
                    case VRControllerRenderModelType.Oculus:
                    case VRControllerRenderModelType.Index:
                    holderLocalPosition = VRMeetingControllerModelManager.JoystickLeftControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Focus:
                    holderLocalPosition = VRMeetingControllerModelManager.FocusPlusLeftControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.FocusFinch:
                    holderLocalPosition = VRMeetingControllerModelManager.FocusFinchLeftControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.OculusQuest:
                    holderLocalPosition = VRMeetingControllerModelManager.QuestLeftControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Phone:
                    holderLocalPosition = VRMeetingControllerModelManager.PacLeftControllerLaserPointerOffset;
                        break;
                }
            }
            else
            {
                switch (VRSystem.instance.RightControllerManager.GetRenderModelType())
                {
                    case VRControllerRenderModelType.Vive:
                    default:
                    holderLocalPosition = VRMeetingControllerModelManager.ViveRightControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Horus:
                    case VRControllerRenderModelType.Oculus:
                    case VRControllerRenderModelType.Index:
                    holderLocalPosition = VRMeetingControllerModelManager.JoystickRightControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Focus:
                    holderLocalPosition = VRMeetingControllerModelManager.FocusPlusRightControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.FocusFinch:
                    holderLocalPosition = VRMeetingControllerModelManager.FocusFinchRightControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.OculusQuest:
                    holderLocalPosition = VRMeetingControllerModelManager.QuestRightControllerLaserPointerOffset;
                        break;
                    case VRControllerRenderModelType.Phone:
                    holderLocalPosition = VRMeetingControllerModelManager.PacRightControllerLaserPointerOffset;
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the pen object at the scene root, then hangs the holder on the hand ray object
        /// when that hand is tracked, or else on the controller object if there is one. Local
        /// position and rotation are reset only when the parent changes, which avoids resetting
        /// them on every frame. If neither a tracked hand nor a controller exists, the holder keeps
        /// its current parent.
        /// </summary>
        private void UpdateParent()
        {
            if (transform.parent != null)
            {
                transform.parent = null;
            }

            switch(handId)
            {
                case Hand.LEFT:
                    if(HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                    {
                        if(holder.transform.parent != HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform)
                        {
                            holder.transform.parent = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
                            holder.transform.localPosition = holderLocalPosition;
                            holder.transform.localRotation = Quaternion.identity;
                        }
                    }
                    else if(VRSystem.instance.LeftControllerManager.ControllerObj != null)
                    {
                        if(holder.transform.parent != VRSystem.instance.LeftControllerManager.ControllerObj.transform)
                        {
                            holder.transform.parent = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                            holder.transform.localPosition = holderLocalPosition;
                            holder.transform.localRotation = Quaternion.identity;
                        }
                    }
                    break;
                case Hand.RIGHT:
                    if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                    {
                        if (holder.transform.parent != HandTrackingSystem.instance.RightHandManager.HandRayObj.transform)
                        {
                            holder.transform.parent = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                            holder.transform.localPosition = holderLocalPosition;
                            holder.transform.localRotation = Quaternion.identity;
                        }
                    }
                    else if (VRSystem.instance.RightControllerManager.ControllerObj != null)
                    {
                        if (holder.transform.parent != VRSystem.instance.RightControllerManager.ControllerObj.transform)
                        {
                            holder.transform.parent = VRSystem.instance.RightControllerManager.ControllerObj.transform;
                            holder.transform.localPosition = holderLocalPosition;
                            holder.transform.localRotation = Quaternion.identity;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the emitting state with the hand, then the color as its integer enum value, so
        /// other players can copy both.
        /// </summary>
        public void NotifyOthersMyLaserPointerStatus()
        {
            VRMeetingMultiplayerManager.instance.SendTriggerLaserPenMessage(isEmitting, handId);
            VRMeetingMultiplayerManager.instance.SendChangeLaserPenColorMessage((int)currentLaserPenColor);
        }

        /// <summary>
        /// Does nothing for remote pens. For the local pen it posts an enable event, puts this
        /// hand's controller model into laser pen mode and shows the pinch indicator. The holder
        /// becomes visible only if the pen is already emitting.
        /// </summary>
        public virtual void Enable()
        {
            if (isSelf == false)
                return;

            EventBus.TriggerEvent(new EnableSelfLaserPenEvent(this.handId));

            bool isRightHand = this.handId == Hand.RIGHT;
            VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRightHand, ControllerModel.Mode.LaserPen, true);

            CreateSelfHandTrackingIcon(this.handId);

            holder.SetActive(this.isEmitting);
        }

        public virtual void Disable()
        {
            if (isSelf == false)
                return;

            // Reset here so that, after a disable from elsewhere such as OnDisable, the next frame
            // that points at UI counts as a new change again.
            previousPointingAtUi = false;

            EventBus.TriggerEvent(new DisableSelfLaserPenEvent(this.handId));

            bool isRightHand = this.handId == Hand.RIGHT;
            VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRightHand, ControllerModel.Mode.LaserPen, false);

            DestroySelfHandTrackingIcon();

            // Hides the holder without changing isEmitting, so a later Enable shows the beam again
            // if the pen was open.
            holder.SetActive(false);
        }

        /// <summary>
        /// Sets the laser pen style on the pinch indicator of the given hand, white and cyan, then
        /// its type with the third argument true.
        /// </summary>
        private void CreateSelfHandTrackingIcon(Hand targetHand)
        {
            var canBeDragged = true;

            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorStyle(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                                                                                   Color.white,
                                                                                   Color.cyan,
                                                                                   targetHand);

            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen,
                                                                                  targetHand,
                                                                                  canBeDragged);
        }

        private void DestroySelfHandTrackingIcon()
        {
            var destroyIndicator = false;

            // Left & right hand indicator might both have laser pen indicator type
            // It will cause bug if only destroy one of it
            // I think it is ok to just destroy both left and right indicators
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen, Hand.LEFT, destroyIndicator);
            // The same type call as CreateSelfHandTrackingIcon, but with the third argument false
            // and made for both hands.
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.LaserPen, Hand.RIGHT, destroyIndicator);
        }

        public virtual void SetLaserPenActive(bool enabled)
        {

        }

        /// <summary>
        /// The isSelf parameter shadows the field and tells a local request from a remote one. A
        /// local open is skipped if the pen is already open. A remote open always sets emitting and
        /// sends nothing. A local open also posts a trigger event and sends the new state to other
        /// players.
        /// </summary>
        public virtual void OpenLaserPen(bool isSelf)
        {
            if (isSelf && this.isInit && this.isOpening)
                return;

            SetLaserPenEmitting(true);

            if (isSelf)
            {
                EventBus.TriggerEvent(new TriggerSelfLaserPenEvent(this.isEmitting, this.handId));
                NotifyOthersMyLaserPointerStatus();

                this.isInit = true;
                this.isOpening = true;
            }
        }

        public virtual void CloseLaserPen(bool isSelf)
        {
            // Skips a repeated local close only once a local open or close has run. Hide events go
            // out before emitting stops, so mirrored and viewer cursors for this instance are
            // cleared even when the caller is remote.
            if (isSelf && this.isInit && !this.isOpening)
                return;

            EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.zero, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
            EventBus.TriggerEvent(new ViewerContentWindowLaserPenCursorEvent(false, null, null, gameObject.GetInstanceID(), "", LaserPenColor.Orange));

            SetLaserPenEmitting(false);

            if (isSelf)
            {
                EventBus.TriggerEvent(new TriggerSelfLaserPenEvent(this.isEmitting, this.handId));
                NotifyOthersMyLaserPointerStatus();

                this.isInit = true;
                this.isOpening = false;
            }

        }

        /// <summary>
        /// Keeps the emitting flag and the holder's visibility in step. If Awake has not created
        /// the holder yet, the visibility part does nothing.
        /// </summary>
        protected void SetLaserPenEmitting(bool toEmit)
        {
            isEmitting = toEmit;
            SetLaserPointerVisible(toEmit);
        }

        protected void SetLaserPointerVisible(bool visible)
        {
            if(holder)
            {
                holder.SetActive(visible);
            }
        }

        protected void SetCursorVisible(bool visible)
        {
            if(cursor)
            {
                cursor.SetActive(visible);
            }
        }

        protected void SetLayerMask(string name, bool value)
        {
            // An unknown name makes NameToLayer return -1, and the shift then gives a negative
            // value, so the method returns and the mask stays as it was.
            int put = 1 << LayerMask.NameToLayer(name);

            if (put < 0)
                return;

            if (value)
            {
                layerMask |= put;        
            }
            else
            {
                // Clears the bit only when it is set. A plain XOR would turn on a bit that was
                // clear.
                if (layerMask == (layerMask | put))
                    layerMask ^= put;
            }
        }

        /// <summary>
        /// Places the cursor 0.02 units in front of the surface, toward the holder, so that it does
        /// not sink into what it hits. The beam is shortened by the same amount. Example: a hit at
        /// 5 units gives a beam z scale of 4.98; a miss keeps the default 100 and gives 99.98.
        /// </summary>
        protected void UpdatePointer(GameObject pointerObj, bool isHit, Vector3 hitPosition, Vector3 hitNormal, float hitDistance, Transform hitTransform, bool isHitOnUi)
        {
            float cursorOffset = 0.02f;

            Vector3 pointDirection = (hitPosition - holder.transform.position).normalized;
            hitPosition -= pointDirection * cursorOffset;
            hitDistance -= cursorOffset;


            pointerObj.transform.localScale = new Vector3(1f, 1f, hitDistance);

            if(isHit)
            {
                SetCursorVisible(true);
                UpdateCursor(hitPosition, isHit ? hitNormal : pointDirection);

                if (isSelf)
                {
                    // Turns each cursor variant on or off only when its state is wrong, so the
                    // object cursor shows for object hits and the UI cursor for UI hits. Remote
                    // pens keep whichever variant was active before.
                    if (cursorOnObject.activeSelf == isHitOnUi)
                    {
                        cursorOnObject.SetActive(!isHitOnUi);
                    }

                    if(cursorOnUi.activeSelf != isHitOnUi)
                    {
                        cursorOnUi.SetActive(isHitOnUi);
                    }
                }

                // Sends the hit transform, the cursor, this pen's user name and its color, so a
                // viewer window can draw this pen's cursor. On a miss a hide event is sent
                // instead.
                EventBus.TriggerEvent(new ViewerContentWindowLaserPenCursorEvent(isHit, hitTransform, cursor, gameObject.GetInstanceID(), userName, CurrentLaserPenColor));
            }
            else
            {
                SetCursorVisible(false);
                EventBus.TriggerEvent(new ViewerContentWindowLaserPenCursorEvent(false, null, null, gameObject.GetInstanceID(), "", LaserPenColor.Orange));
            }
        }

        /// <summary>
        /// The object cursor starts active and the UI variant starts inactive, and the whole cursor
        /// starts hidden until UpdatePointer gets a hit. Each prefab must have a
        /// ParticleSystemRenderer on its first child, or getting the material throws.
        /// </summary>
        protected void InitializeCursor(GameObject cursorParent)
        {
            cursor = new GameObject();

            cursorOnObject = Instantiate(LaserPenDevice.laserPenVfxPrefabs.AimPointVfxPrefab);
            cursorOnObject.transform.SetParent(cursor.transform);

            cursorOnUi = Instantiate(LaserPenDevice.laserPenVfxPrefabs.AimPointVfxForUiPrefab);
            cursorOnUi.transform.SetParent(cursor.transform);
            cursorOnUi.SetActive(false);

            cursor.transform.SetParent(cursorParent.transform);
            cursor.SetActive(false);
            // Renderer.material gives this renderer its own material copy, so ChangeColor changes
            // only this pen and not others from the same prefab.
            cursorOnObjectMaterial = cursorOnObject.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material;
            cursorOnUiMaterial = cursorOnUi.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material;

        }

        protected void UpdateCursor(Vector3 hitPosition, Vector3 lookAtDirection)
        {
            cursor.transform.position = hitPosition;
            // Turns the cursor's forward axis along the hit normal, so the cursor lies flat on the
            // surface.
            cursor.transform.LookAt(cursor.transform.position + lookAtDirection);
        }

        protected Vector3 pointingDirection = new Vector3(0f, 0f, 1f);

        /// <summary>
        /// Adds the start point effect and the beam line at the holder's origin with no rotation,
        /// so the beam runs along the holder's forward axis. It keeps their materials for
        /// ChangeColor.
        /// </summary>
        protected void InitializeLaserPointer(GameObject pointerParent)
        {
            GameObject startPoint = Instantiate(LaserPenDevice.laserPenVfxPrefabs.StartPointVfxPrefab);
            startPoint.transform.parent = pointerParent.transform;
            startPoint.transform.localPosition = Vector3.zero;
            startPoint.transform.localRotation = Quaternion.identity;
            startPointMaterial = startPoint.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material;

            pointer = Instantiate(LaserPenDevice.laserPenVfxPrefabs.LineVfxPrefab);
            pointer.transform.parent = pointerParent.transform;
            pointer.transform.localPosition = Vector3.zero;
            pointer.transform.localRotation = Quaternion.identity;
            pointerMaterial = pointer.transform.GetComponent<LineRenderer>().material;
        }

        protected void InitializeLaserPointerHolder()
        {
            // Created under this object with the current offset, which is zero at Awake.
            // UpdateParent later moves it onto a hand or a controller.
            holder = new GameObject("LaserPenPointer");
            holder.transform.parent = this.transform;
            holder.transform.localPosition = holderLocalPosition;
            holder.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Returns whether anything on the hittable layers is within maxHitDistance. Only a hit
        /// closer than the max replaces the default out values, and the layer check marks a hit on
        /// a uiLayerNames layer as a UI hit.
        /// </summary>
        protected bool RayCastHitObject(out float hitDistance, out Vector3 hitPosition, out Vector3 hitNormal, out Transform hitTransform, out bool isHitOnUi)
        {
            hitDistance = maxHitDistance;
            hitPosition = Vector3.zero;
            hitNormal = -holder.transform.forward;
            hitTransform = null;
            isHitOnUi = false;
            bool result = Physics.Raycast(new Ray(holder.transform.position, holder.transform.forward), out RaycastHit hit, maxHitDistance, hittableLayerMask.value);
            if (result)
            {
                if(hit.distance < maxHitDistance)
                {
                    hitDistance = hit.distance;
                    hitPosition = hit.point;
                    hitNormal = hit.normal;
                    hitTransform = hit.transform;

                    for(int i = 0; i < uiLayerNames.Length; i++)
                    {
                        if (hit.transform.gameObject.layer == LayerMask.NameToLayer(uiLayerNames[i]))
                        {                                           
                            isHitOnUi = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a ray result into a mirrored cursor event. Only a hit on an object with a
        /// MirrorCursorDisplayGroup, within range, sends a visible event with its texture
        /// coordinate and display group. Every other case sends a hide event for this instance.
        /// </summary>
        protected void RayCastHitLaserPenInteraction(bool isHit, RaycastHit hit)
        {
           
            if (isHit)
            {
                if(hit.distance < maxHitDistance)
                {

                    MirrorCursorDisplayGroup displayGroup = hit.transform.gameObject.GetComponent<MirrorCursorDisplayGroup>();
                    if (displayGroup != null)
                    {
                        EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(isHit, hit.transform.gameObject, hit.textureCoord, gameObject.GetInstanceID(), userName, displayGroup.displayGroup));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.zero, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
                    }
                }
                else
                {
                    EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.zero, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
                }
            }
            else
            {
                EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(false, null, Vector2.zero, gameObject.GetInstanceID(), "", MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen));
            }
        }
        /// <summary>
        /// Sets _MainTex on the beam, start point and both cursor materials. It relies on the
        /// materials Awake captured, so it must not run before Awake.
        /// </summary>
        public virtual void ChangeColor(Color color, Texture2D lineTexture, Texture2D startPointTexture, Texture2D cursorOnObjTexture, Texture cursorOnUiTexture)
        {
            pointerMaterial.SetTexture("_MainTex", lineTexture);         
            startPointMaterial.SetTexture("_MainTex", startPointTexture);
            cursorOnObjectMaterial.SetTexture("_MainTex", cursorOnObjTexture);
            cursorOnUiMaterial.SetTexture("_MainTex", cursorOnUiTexture);
        }
    }
}
