/*
 * Runs a 3D transform gizmo for one model, made of child handle controls, and it keeps the
 * handles, their hover state and the drag guides in step. A grab on a handle's draggable component
 * calls Check, which starts a drag: it records the start positions, hides the other handles,
 * registers a touchpad command for the dragging hand and raises the start events. Release, or a
 * second grab, calls _Release, which undoes those steps for the same hand. Per-hand tool flags
 * come in over the EventBus and decide whether each hand's hover interaction stays enabled and
 * whether the colliders are on. Each Update repaints every handle by its grab or hover state, and
 * DrawGuideLines draws the guides while a drag runs. Touchpad input is held for one frame and read
 * through GetAxis2DInput.
 */
using CommonComponent;
using UnityEngine;

using VRMeeting.Menu;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Goes on the root above the TransformControl handles. Start subscribes to the
    /// GizmoHandleDraggable component on every handle, so each handle needs one.
    /// </summary>
    public class GizmoManager : MonoBehaviour
    {
        /// <summary>
        /// The manager's own transform. Start gives it to every handle, and in local mode
        /// ObjectPosition and ObjectRotation read from it.
        /// </summary>
        public Transform GizmoRoot
        { get { return this.transform; } }

        /// <summary>
        /// Public so that other code can set it. ObjectScale only reads it back. Unity
        /// serialization does not save it, so each instance starts at 1.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public float objectScale = 1.0f;
        /// <summary>
        /// In world-space mode SetPositionAndRotation keeps the helper child at local zero, so this
        /// reads the same point as the root. The branch matters mainly for rotation.
        /// </summary>
        public Vector3 ObjectPosition
        {
            get
            {
                if (isUseWorldSpace)
                {
                    return objectTransformForWorldSpace.position;
                }
                else
                {
                    return GizmoRoot.position;
                }
            }
        }
        /// <summary>
        /// In world-space mode the root is held at identity rotation and the object's rotation
        /// lives on the helper child, so the rotation comes from the child. Otherwise it comes from
        /// the root itself.
        /// </summary>
        public Quaternion ObjectRotation
        {
            get
            {
                if (isUseWorldSpace)
                {
                    return objectTransformForWorldSpace.rotation;
                }
                else
                {
                    return GizmoRoot.rotation;
                }
            }
        }
        public float ObjectScale { get { return objectScale; } }

        /// <summary>
        /// Assigned from outside. Its GameObject is the payload of the model-drag bus events and of
        /// the Ctrl+O context-menu event.
        /// </summary>
        [System.NonSerialized]
        public ModelControl modelControl;

        /// <summary>
        /// Filled once in Awake. Handles added under the root later are not recolored, flipped or
        /// wired.
        /// </summary>
        TransformControl[] childControls;
        /// <summary>
        /// Non-null only during a drag: Check sets it and _Release clears it. Update paints it with
        /// the click material and blocks hover highlighting on the other handles while it is set.
        /// </summary>
        TransformControl selectedHandle;

        /// <summary>
        /// The plain set is the fallback for every handle. The WithTexture set is preferred for
        /// ScalePoint and RotatePoint handles when it is assigned (see IsUsingTexturedMaterial).
        /// </summary>
        [SerializeField] Material hoverMat;
        [SerializeField] Material clickMat;
        [SerializeField] Material defaultMat;
        [SerializeField] Material hiddenMat;

        [SerializeField] Material hoverMatWithTexture;
        [SerializeField] Material clickMatWithTexture;
        [SerializeField] Material defaultMatWithTexture;
        [SerializeField] Material hiddenMatWithTexture;

        [SerializeField] Transform dragValueTransform;
        [SerializeField] TextMesh dragValueText;
        [SerializeField] Transform currValueTransform;
        [SerializeField] TextMesh currValueText;

        /// <summary>
        /// Set from outside. In this class it only decides whether DrawGuideLines adds the small
        /// yellow marker circle.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector] public bool isSpanToGrid;
        /// <summary>
        /// Set from outside. It switches ObjectPosition and ObjectRotation to the helper child and
        /// changes how SetPositionAndRotation applies a pose.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector] public bool isUseWorldSpace;
        bool isDragging;
        public bool IsDragging { get { return isDragging; } }

        /// <summary>
        /// Holds None outside a drag and the grabbed handle's CurrentDragHand during one. Every
        /// mapping below sends Left to LEFT and anything else, None included, to RIGHT.
        /// </summary>
        private WhichHand dragHand = WhichHand.None;
        public WhichHand DragHand { get { return dragHand; } }

        public enum DragType
        {
            None,
            Position,
            Rotation,
            Scaling,
        };
        /// <summary>
        /// Check sets it from the handle's subtype and DrawGuideLines reads it. A handle that is
        /// none of the three subtypes leaves it at None, so no guides are drawn.
        /// </summary>
        DragType draggingType;

        /// <summary>
        /// Together with touchpadPressed this forms a one-frame latch: OnTouchPadPress fills both,
        /// and LateUpdate clears them.
        /// </summary>
        Vector2 touchpadAxis2D = Vector2.zero;
        /// <summary>
        /// One instance is reused across drags. It is registered with the hot-key manager for
        /// dragHand only between Check and _Release, and Check passes it the current drag type.
        /// </summary>
        VRMeeting.Commands.Gizmo3DTouchPadCommand gizmoTouchPadCommand = new VRMeeting.Commands.Gizmo3DTouchPadCommand();

        /// <summary>
        /// Over one drag these fire in this order: OnStartDrag once in Check, OnDragging on every
        /// Update while dragging, and OnEndDrag once in _Release.
        /// </summary>
        public delegate void DragEvent(GizmoManager _gm);
        public event DragEvent OnStartDrag;
        public event DragEvent OnDragging;
        public event DragEvent OnEndDrag;

        /// <summary>
        /// Changed only by SetHandlesFlip, which passes the new value on to every handle.
        /// </summary>
        bool isHandlesFlipped = false;
        public bool IsHandlesFlipped { get { return this.isHandlesFlipped; } }
        /// <summary>
        /// The last result of CheckHandlesLessThanDistance for each hand, read by
        /// IsHandCloseHandle.
        /// </summary>
        bool isRightHandCloseHandle = false;
        bool isLeftHandCloseHandle = false;
        /// <summary>
        /// Returns false whenever the gizmo GameObject itself is inactive, even if a cached
        /// per-hand flag is still true from an earlier check.
        /// </summary>
        public bool IsHandCloseHandle { get { return (this.gameObject.activeSelf && (isRightHandCloseHandle || isLeftHandCloseHandle)); } }
        /// <summary>
        /// startDepthMovePos is the root position when a position drag began and anchors the depth
        /// rule. startScaleHandlePos is the grabbed handle's world position at grab time and
        /// anchors the scale guide.
        /// </summary>
        Vector3 startDepthMovePos;
        Vector3 startScaleHandlePos;

        bool touchpadPressed = false;

        [System.NonSerialized]
        [HideInInspector]
        public Transform objectTransformForWorldSpace;


        /// <summary>
        /// Any one of the Enabled or DraggingUI flags being true blocks that hand's hover
        /// interaction. The TurnOn flags play no part in hand validity; instead, either one being
        /// true turns off all colliders in Update.
        /// </summary>
        bool isLeftDrawingPenEnabled = false;
        bool isRightDrawingPenEnabled = false;
        bool isLeftLaserPenEnabled = false;
        bool isRightLaserPenEnabled = false;
        bool isLeftLaserPenTurnOn = false;
        bool isRightLaserPenTurnOn = false;
        bool isLeftEmojiEnabled = false;
        bool isRightEmojiEnabled = false;
        bool isLeftStickyNoteEnabled = false;
        bool isRightStickyNoteEnabled = false;
        bool isLeftHandDraggingUI = false;
        bool isRightHandDraggingUI = false;
        /// <summary>
        /// True only when none of the left hand's five blocking flags is set. IsRightHandlesValid
        /// is the mirror for the right hand.
        /// </summary>
        private bool IsLeftHandlesValid
        {
            get
            {
                return !isLeftDrawingPenEnabled && !isLeftLaserPenEnabled && !isLeftEmojiEnabled && !isLeftStickyNoteEnabled && !isLeftHandDraggingUI;
            }
        }
        private bool IsRightHandlesValid
        {
            get
            {
                return !isRightDrawingPenEnabled && !isRightLaserPenEnabled && !isRightEmojiEnabled && !isRightStickyNoteEnabled && !isRightHandDraggingUI;
            }
        }

        /// <summary>
        /// Creates the helper before anything else can read objectTransformForWorldSpace. Parenting
        /// it under the root makes its local pose relative to the gizmo.
        /// </summary>
        void Awake()
        {
            objectTransformForWorldSpace = new GameObject("Object Transform for WorldSpace").transform;
            objectTransformForWorldSpace.SetParent(transform);
            // Subscribed once for the object's lifetime. The command only raises presses while it
            // is registered during a drag.
            gizmoTouchPadCommand.OnPress += OnTouchPadPress;

            // Collected in Awake, so the list exists before Start wires it. The helper has no
            // TransformControl and is not included, and handles that are inactive at this point
            // are missed.
            childControls = GetComponentsInChildren<TransformControl>();
        }

        /// <summary>
        /// Runs after every Awake, so childControls is filled. Each handle gets the root and a
        /// back-reference to this manager, and its grab and release lead to Check and Release.
        /// </summary>
        void Start()
        {
            foreach (TransformControl tc in childControls)
            {
                tc.gizmoRoot = GizmoRoot;
                tc.GetComponent<GizmoHandleDraggable>().OnGrab += Check;
                tc.GetComponent<GizmoHandleDraggable>().OnRelease += Release;
                tc.gizmoManager = this;
            }
        }

        /// <summary>
        /// Listeners exist only while the component is enabled. Events missed while disabled are
        /// made up for by copying the current tool states from ModelViewingDevice and then
        /// refreshing both hands. The laser TurnOn flags are not copied.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.TriggerSelfLaserPenEvent>(OnTriggerSelfLaserPen);
            EventBus.StartListeningEvent<VRMeeting.Events.Emoji.EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StartListeningEvent<VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.UiStartDragEvent>(OnUiStartDrag);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.UiStopDragEvent>(OnUiStopDrag);

            // Sync the DrawingPen isEnabled status with ModelViewingDevice.
            isLeftDrawingPenEnabled = ModelViewingDevice.instance.IsLeftDrawingPenEnabled;
            isRightDrawingPenEnabled = ModelViewingDevice.instance.IsRightDrawingPenEnabled;
            isLeftLaserPenEnabled = ModelViewingDevice.instance.IsLeftLaserPenEnabled;
            isRightLaserPenEnabled = ModelViewingDevice.instance.IsRightLaserPenEnabled;
            isLeftEmojiEnabled = ModelViewingDevice.instance.IsLeftEmojiEnabled;
            isRightEmojiEnabled = ModelViewingDevice.instance.IsRightEmojiEnabled;
            isLeftStickyNoteEnabled = ModelViewingDevice.instance.IsLeftStickyNoteEnabled;
            isRightStickyNoteEnabled = ModelViewingDevice.instance.IsRightStickyNoteEnabled;
            isLeftHandDraggingUI = ModelViewingDevice.instance.IsLeftHandDraggingUI;
            isRightHandDraggingUI = ModelViewingDevice.instance.IsRightHandDraggingUI;

            // Both calls are needed because EnableOrDisableGizmoHandles writes only one hand per
            // call.
            EnableOrDisableGizmoHandles(Hand.LEFT);
            EnableOrDisableGizmoHandles(Hand.RIGHT);
        }

        /// <summary>
        /// Removes the same eight handlers that OnEnable added, so the bus stops calling into a
        /// disabled gizmo.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.TriggerSelfLaserPenEvent>(OnTriggerSelfLaserPen);
            EventBus.StopListeningEvent<VRMeeting.Events.Emoji.EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StopListeningEvent<VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.UiStartDragEvent>(OnUiStartDrag);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.UiStopDragEvent>(OnUiStopDrag);
        }

        /// <summary>
        /// A hand other than LEFT or RIGHT changes no flag. The refresh call still runs, but it
        /// does nothing for such a hand.
        /// </summary>
        private void OnDraw3DDeviceEnabledOrDisabled(VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent theEvent)
        {
            if (Hand.LEFT == theEvent.hand)
            {
                isLeftDrawingPenEnabled = theEvent.isEnable;
            }
            else if (Hand.RIGHT == theEvent.hand)
            {
                isRightDrawingPenEnabled = theEvent.isEnable;
            }
            EnableOrDisableGizmoHandles(theEvent.hand);
        }
        private void OnCreateSelfLaserPenEvent(VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent theEvent)
        {
            if (Hand.LEFT == theEvent.targetHand)
            {
                isLeftLaserPenEnabled = true;
                EnableOrDisableGizmoHandles(Hand.LEFT);
            }
            else if (Hand.RIGHT == theEvent.targetHand)
            {
                isRightLaserPenEnabled = true;
                EnableOrDisableGizmoHandles(Hand.RIGHT);
            }
        }
        /// <summary>
        /// Clears the laser flag for both hands, whatever the event carries, then refreshes both
        /// hands.
        /// </summary>
        private void OnDestroySelfLaserPenEvent(VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent theEvent)
        {
            isLeftLaserPenEnabled = false;
            isRightLaserPenEnabled = false;
            EnableOrDisableGizmoHandles(Hand.LEFT);
            EnableOrDisableGizmoHandles(Hand.RIGHT);
        }
        /// <summary>
        /// Does not refresh hover interaction. The new TurnOn value takes effect through the
        /// collider check in the next Update.
        /// </summary>
        private void OnTriggerSelfLaserPen(VRMeeting.Events.LaserPen.TriggerSelfLaserPenEvent theEvent)
        {
            switch (theEvent.handId)
            {
                case Hand.LEFT:
                    isLeftLaserPenTurnOn = theEvent.open;
                    break;
                case Hand.RIGHT:
                    isRightLaserPenTurnOn = theEvent.open;
                    break;
            }
        }
        private void OnEmojiEnabled(VRMeeting.Events.Emoji.EnableSelfEmojiEvent theEvent)
        {
            if (Hand.LEFT == theEvent.handId)
            {
                isLeftEmojiEnabled = theEvent.enable;
                EnableOrDisableGizmoHandles(Hand.LEFT);
            }
            else if (Hand.RIGHT == theEvent.handId)
            {
                isRightEmojiEnabled = theEvent.enable;
                EnableOrDisableGizmoHandles(Hand.RIGHT);
            }
        }
        private void OnUiStartDrag(VRMeeting.Events.UI.UiStartDragEvent theEvent)
        {
            if (Hand.LEFT == theEvent.Hand)
            {
                isLeftHandDraggingUI = true;
                EnableOrDisableGizmoHandles(Hand.LEFT);
            }
            else if (Hand.RIGHT == theEvent.Hand)
            {
                isRightHandDraggingUI = true;
                EnableOrDisableGizmoHandles(Hand.RIGHT);
            }
        }
        private void OnUiStopDrag(VRMeeting.Events.UI.UiStopDragEvent theEvent)
        {
            if (Hand.LEFT == theEvent.Hand)
            {
                isLeftHandDraggingUI = false;
                EnableOrDisableGizmoHandles(Hand.LEFT);
            }
            else if (Hand.RIGHT == theEvent.Hand)
            {
                isRightHandDraggingUI = false;
                EnableOrDisableGizmoHandles(Hand.RIGHT);
            }
        }
        private void OnCreateAnnotationToolEvent(VRMeeting.Events.Annotation.PDSCreateAnnotationToolEvent theEvent)
        {
            if (Hand.LEFT == theEvent.hand)
            {
                isLeftStickyNoteEnabled = theEvent.open;
                EnableOrDisableGizmoHandles(Hand.LEFT);
            }
            else if (Hand.RIGHT == theEvent.hand)
            {
                isRightStickyNoteEnabled = theEvent.open;
                EnableOrDisableGizmoHandles(Hand.RIGHT);
            }
        }

        /// <summary>
        /// Works out validity for both hands but writes it only into the given hand's info on every
        /// HoverInteractable of every handle. For example, turning on the left drawing pen makes
        /// isLeftValid false, so every leftInfo.enabled becomes false while rightInfo stays as it
        /// was.
        /// </summary>
        public void EnableOrDisableGizmoHandles(Hand theHand)
        {
            bool isLeftValid = this.IsLeftHandlesValid;
            bool isRightValid = this.IsRightHandlesValid;

            foreach (var childControl in childControls)
            {
                var hoverInteractables = childControl.GetComponents<HoverInteractable>();
                foreach (var item in hoverInteractables)
                {
                    switch (theHand)
                    {
                        case Hand.LEFT:
                            item.leftInfo.enabled = isLeftValid;
                            break;
                        case Hand.RIGHT:
                            item.rightInfo.enabled = isRightValid;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// ScalePoint and RotatePoint handles take the textured materials; PositionPoint and any
        /// other subtype take the plain ones.
        /// </summary>
        bool IsUsingTexturedMaterial(TransformControl _handle)
        {
            return ((_handle is ScalePoint) || (_handle is RotatePoint));
        }

        /// <summary>
        /// Picks one material per handle in priority order: grabbed, then hovered with nothing
        /// grabbed, then the visibility setting. It then raises the drag events and updates the
        /// colliders.
        /// </summary>
        void Update()
        {
            foreach (var _tc in childControls)
            {
                Material tcMat = null;

                if (_tc == selectedHandle)
                {
                    Material tmpMat = (IsUsingTexturedMaterial(_tc) && (null != clickMatWithTexture)) ? clickMatWithTexture : clickMat;
                    if (tmpMat)
                    {
                        _tc.SetHoverStatus(TransformControl.HoverStatus.HandleGrab, tmpMat);
                    }
                }
                else
                {
                    // Hover highlighting shows only when no handle is grabbed.
                    if (_tc.isHovered() && (null == selectedHandle))
                    {
                        // Fires when either Ctrl key is held and O is released this frame, and
                        // only while some handle is hovered and none is grabbed.
                        if ((Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp(KeyCode.O))
                            || (Input.GetKey(KeyCode.RightControl) && Input.GetKeyUp(KeyCode.O)))
                        {
                            Debug.Log("[GizmoManager] User clicked ctrl+o to open the Advanced 3D model transform UI");
                            if (null != modelControl)
                            {
                                EventBus.TriggerEvent(new VRMeeting.Events.ContextMenu.OpenModelTransformMenuEvent(modelControl.gameObject));
                            }
                            else
                            {
                                Debug.LogError("[GizmoManager] modelControl is null");
                            }
                        }

                        // Falls back to the plain hover material if the textured one is
                        // unassigned. If the chosen material is null, SetHoverStatus is skipped
                        // and the handle keeps its last material.
                        Material tmpMat = (IsUsingTexturedMaterial(_tc) && (null != hoverMatWithTexture)) ? hoverMatWithTexture : hoverMat;
                        if (tmpMat)
                        {
                            _tc.SetHoverStatus(TransformControl.HoverStatus.HandleHover, tmpMat);
                        }
                    }
                    else
                    {
                        // With this setting on, handles get the default material only while
                        // IsHoverd has been set from outside, and the hidden material otherwise.
                        // With it off, they always get the default material.
                        if (Gizmo3DParamsSettings.Instance.gizmoSettings.isAlwaysVisible)
                        {
                            if (isHoverd)
                            {
                                Material tmpMat = (IsUsingTexturedMaterial(_tc) && (null != defaultMatWithTexture)) ? defaultMatWithTexture : defaultMat;
                                if (tmpMat)
                                {
                                    _tc.SetHoverStatus(TransformControl.HoverStatus.GizmoHover, tmpMat);
                                }
                            }
                            else
                            {
                                Material tmpMat = (IsUsingTexturedMaterial(_tc)) ? hiddenMatWithTexture : hiddenMat;
                                if (tmpMat)
                                {
                                    _tc.SetHoverStatus(TransformControl.HoverStatus.None, tmpMat);
                                }
                            }
                        }
                        else
                        {
                            Material tmpMat = (IsUsingTexturedMaterial(_tc) && (null != defaultMatWithTexture)) ? defaultMatWithTexture : defaultMat;
                            if (tmpMat)
                            {
                                _tc.SetHoverStatus(TransformControl.HoverStatus.GizmoHover, tmpMat);
                            }
                        }
                    }
                }
            }

            // Runs after the repaint, on every frame of a drag, so listeners receive one
            // model-dragging event per frame.
            if (isDragging)
            {
                EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.ModelDraggingByControllerEvent(modelControl.gameObject));

                if (OnDragging != null)
                { OnDragging(this); }
            }

            // The && binds tighter than the ||, so colliders turn off when both hands are blocked,
            // or when either laser is turned on. With only the left pen enabled, the right hand is
            // still valid, so colliders stay on and only left hover is disabled.
            if (!IsLeftHandlesValid && !IsRightHandlesValid || isLeftLaserPenTurnOn || isRightLaserPenTurnOn)
            {
                EnableOrDisableColliders(false);
            }
            else
            {
                EnableOrDisableColliders(true);
            }
        }

        /// <summary>
        /// Caches the last state applied, so the scan of the children runs only when the state
        /// changes. It starts true, which assumes the colliders begin enabled.
        /// </summary>
        bool isCollidersEnabled = true;
        /// <summary>
        /// GetComponentsInChildren without includeInactive skips inactive objects, so handles
        /// hidden during a drag are not touched here.
        /// </summary>
        void EnableOrDisableColliders(bool toEnable)
        {
            if (isCollidersEnabled == toEnable)
                return;
            var colliders = this.gameObject.GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                collider.enabled = toEnable;
            }
            isCollidersEnabled = toEnable;
        }

        /// <summary>
        /// Runs after every Update, so a touchpad press is visible only to code that reads it
        /// earlier in the same frame as the press.
        /// </summary>
        public void LateUpdate()
        {
            touchpadAxis2D = Vector2.zero;
            touchpadPressed = false;
        }

        void OnTouchPadPress(Vector2 _axis)
        {
            touchpadAxis2D = _axis;
            touchpadPressed = true;
        }

        /// <summary>
        /// Returns true only in the frame of a press. In any other frame the axis is zero.
        /// </summary>
        public bool GetAxis2DInput(out Vector2 _axis2D)
        {
            _axis2D = touchpadAxis2D;
            return touchpadPressed;
        }

        /// <summary>
        /// With no handle selected, this starts a drag. Any grab while a handle is selected,
        /// including a second grab on the same handle, ends the current drag instead.
        /// </summary>
        void Check(TransformControl tc)
        {
            if (selectedHandle == null)
            {
                selectedHandle = tc;
                startScaleHandlePos = tc.transform.position;
                // Must be set before RegisterTouchPadCommand and the start event, since both take
                // their hand from it.
                dragHand = tc.CurrentDragHand;
                isDragging = true;

                if (tc is PositionPoint)
                {
                    draggingType = DragType.Position;
                    // Records the root position as the anchor for the depth rule drawn in
                    // DrawGuideLines.
                    startDepthMovePos = transform.position;
                }
                else if (tc is RotatePoint)
                {
                    draggingType = DragType.Rotation;
                }
                else if (tc is ScalePoint)
                {
                    draggingType = DragType.Scaling;
                }

                // Set before the command is registered, so the command knows the drag type from
                // its first press.
                gizmoTouchPadCommand.CurrentDragType = draggingType;

                // Guides are drawn through this DrawLineManager callback only for the length of
                // the drag; _Release unsubscribes it.
                DrawLineManager.Instance.OnDrawLines += DrawGuideLines;
                // The other handles become inactive, which also removes them from the collider and
                // distance scans that use GetComponentsInChildren.
                SetOtherHandlesVisibility(false);
                SetDragValueTextsActiveStatus(true, tc);
                RegisterTouchPadCommand();

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Gizmo3D.StartDragGizmoHandleEvent(dragHand == WhichHand.Left ? CommonComponent.Hand.LEFT : CommonComponent.Hand.RIGHT));

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.ModelStartDraggingByControllerEvent(modelControl.gameObject));

                //If the variable OnStartDrag is not set to null then execute properly. 
                if (OnStartDrag != null)
                { OnStartDrag(this); }
            }
            else
            {
                _Release();
            }
        }

        /// <summary>
        /// A release from any handle other than the selected one is ignored.
        /// </summary>
        void Release(TransformControl tc)
        {
            if (selectedHandle == tc)
            {
                _Release();
            }
        }

        /// <summary>
        /// The end event and the unregister call run while dragHand still holds the dragging hand.
        /// Clearing it first would map None to RIGHT and unregister from the wrong hand.
        /// </summary>
        void _Release()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Gizmo3D.EndDragGizmoHandleEvent(dragHand == WhichHand.Left ? CommonComponent.Hand.LEFT : CommonComponent.Hand.RIGHT));

            UnregisterTouchPadCommand();
            isDragging = false;
            draggingType = DragType.None;
            DrawLineManager.Instance.OnDrawLines -= DrawGuideLines;
            dragHand = WhichHand.None;
            SetOtherHandlesVisibility(true);
            SetDragValueTextsActiveStatus(false);
            // Cleared after SetOtherHandlesVisibility, which skips the handle that is still
            // selected and is already active.
            selectedHandle = null;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.ModelEndDraggingByControllerEvent(modelControl.gameObject));
            //If the variable OnEndDrag is not set to null then execute properly. 
            if (OnEndDrag != null)
            { OnEndDrag(this); }
        }

        /// <summary>
        /// Joystick-type controllers register on touch, and other controllers register on press.
        /// UnregisterTouchPadCommand must match both the kind and the hand, so both methods use the
        /// same check and the same dragHand.
        /// </summary>
        void RegisterTouchPadCommand()
        {
            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                VRMeetingControllerHotKeyManager.instance.
                   RegisterTouchPadWholeButtonTouchCommand(gizmoTouchPadCommand, dragHand == WhichHand.Left ? VRMeeting.Commands.Command.TriggerHand.LEFT : VRMeeting.Commands.Command.TriggerHand.RIGHT);  // Touch
            }
            else
            {
                VRMeetingControllerHotKeyManager.instance.
                    RegisterTouchPadWholeButtonPressCommand(gizmoTouchPadCommand, dragHand == WhichHand.Left ? VRMeeting.Commands.Command.TriggerHand.LEFT : VRMeeting.Commands.Command.TriggerHand.RIGHT);  // Click
            }
        }

        void UnregisterTouchPadCommand()
        {
            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                VRMeetingControllerHotKeyManager.instance.
                    UnregisterTouchPadWholeButtonTouchCommand(gizmoTouchPadCommand, dragHand == WhichHand.Left ? VRMeeting.Commands.Command.TriggerHand.LEFT : VRMeeting.Commands.Command.TriggerHand.RIGHT);
            }
            else
            {
                VRMeetingControllerHotKeyManager.instance.
                    UnregisterTouchPadWholeButtonPressCommand(gizmoTouchPadCommand, dragHand == WhichHand.Left ? VRMeeting.Commands.Command.TriggerHand.LEFT : VRMeeting.Commands.Command.TriggerHand.RIGHT);
            }
        }

        void SetDragValueTextsActiveStatus(bool _active, TransformControl _tc = null)
        {
        }

        /// <summary>
        /// Turns every handle except the selected one on or off. With nothing selected, it applies
        /// to all handles.
        /// </summary>
        void SetOtherHandlesVisibility(bool _visibility)
        {
            foreach (TransformControl tc in childControls)
            {
                if (tc != selectedHandle)
                {
                    tc.gameObject.SetActive(_visibility);
                }
            }
        }

        /// <summary>
        /// Tests the point against the closest point on each PositionPoint box, then each
        /// ScalePoint sphere, then each RotatePoint capsule, and stops at the first one within
        /// range. Disabled colliders and inactive handles are skipped. For example, a point 0.03
        /// from a box with _distance 0.05 returns true without checking spheres or capsules.
        /// </summary>
        public bool CheckHandlesLessThanDistance(Vector3 _v, float _distance, Hand _hand)
        {
            bool isCloseHandle = false;

            foreach (PositionPoint pp in this.gameObject.GetComponentsInChildren<PositionPoint>())
            {
                BoxCollider bc = pp.GetComponent<BoxCollider>();
                if (bc.enabled)
                {
                    // Collider.ClosestPoint returns the point itself when it lies inside, so a
                    // point inside a handle counts as distance 0.
                    var closestPoint = bc.ClosestPoint(_v);
                    if (Vector3.Magnitude(_v - closestPoint) < _distance)
                    {
                        isCloseHandle = true;
                        break;
                    }
                }
            }

            if (!isCloseHandle)
            {
                foreach (ScalePoint sp in this.gameObject.GetComponentsInChildren<ScalePoint>())
                {
                    SphereCollider sc = sp.GetComponent<SphereCollider>();
                    if (sc.enabled)
                    {
                        var closestPoint = sc.ClosestPoint(_v);
                        if (Vector3.Magnitude(_v - closestPoint) < _distance)
                        {
                            isCloseHandle = true;
                            break;
                        }
                    }
                }
            }

            if (!isCloseHandle)
            {
                foreach (RotatePoint rp in this.gameObject.GetComponentsInChildren<RotatePoint>())
                {
                    CapsuleCollider cc = rp.GetComponent<CapsuleCollider>();
                    if (cc.enabled)
                    {
                        var closestPoint = cc.ClosestPoint(_v);
                        if (Vector3.Magnitude(_v - closestPoint) < _distance)
                        {
                            isCloseHandle = true;
                            break;
                        }
                    }
                }
            }

            // For a hand other than LEFT or RIGHT the result is returned but not cached.
            if (Hand.RIGHT == _hand)
            {
                isRightHandCloseHandle = isCloseHandle;
            }
            else if (Hand.LEFT == _hand)
            {
                isLeftHandCloseHandle = isCloseHandle;
            }

            return isCloseHandle;
        }

        /// <summary>
        /// Handles are told only when the value changes, so repeated calls with the same value do
        /// nothing.
        /// </summary>
        public void SetHandlesFlip(bool _flip)
        {
            if (isHandlesFlipped != _flip)
            {
                isHandlesFlipped = _flip;

                foreach (TransformControl tc in childControls)
                {
                    tc.OnFlip(isHandlesFlipped);
                }
            }
        }

        /// <summary>
        /// Called by DrawLineManager only while subscribed between Check and _Release, so
        /// selectedHandle is set throughout.
        /// </summary>
        void DrawGuideLines()
        {
            Color lineCol = new Color(0.4f, 0.6f, 0.5f, 0.7f);

            if (draggingType == DragType.Position)
            {
                // The cell count is the grid width divided by the interval, rounded to the nearest
                // whole number. For example, width 1.0 and interval 0.1 give 10.5, truncated to
                // 10.
                DrawLineManager.DrawGrid(Matrix4x4.TRS(selectedHandle.StartDragPosition, selectedHandle.transform.rotation, Vector3.one),
                                        Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveInterval, (int)(Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveGridWidth / Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveInterval + 0.5f),
                                        lineCol, new Color(1, 1, 1, 0.5f));

                // This yellow segment shows the displacement from the handle's drag start to the
                // root's current position.
                DrawLineManager.DrawLine(Matrix4x4.identity, selectedHandle.StartDragPosition, transform.position, Color.yellow);

                if (isSpanToGrid)
                {
                    DrawLineManager.DrawCircle(Matrix4x4.TRS(ObjectPosition, selectedHandle.transform.rotation, Vector3.one),
                                                0.015f, Color.yellow, DrawLineManager.DrawingPlane.XY);
                }

                // A ruler along the handle's forward axis through the start root position, from
                // minus DepthMoveLength to plus DepthMoveLength. It has 0.05-long ticks every
                // DepthMoveInterval and 0.1-long ticks every DepthMoveLargeInterval.
                DrawLineManager.DrawDividingRule(Matrix4x4.TRS(startDepthMovePos, selectedHandle.transform.rotation, Vector3.one),
                                                    -Vector3.forward * Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLength, Vector3.forward * Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLength,
                                                    Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveInterval, 0.05f,
                                                    Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLargeInterval, 0.1f,
                                                    new Color(1, 1, 1, 0.5f), lineCol);
                // Connects the start root position to the handle's start point, so the ruler and
                // the in-plane guides stay visually linked.
                DrawLineManager.DrawLine(Matrix4x4.identity, startDepthMovePos, selectedHandle.StartDragPosition, Color.yellow);
            }
            else if (draggingType == DragType.Rotation)
            {
                // The dial is centred on the handle's start pose. Its radius is half the root's x
                // scale, so a scale of 0.4 gives 0.2.
                Matrix4x4 mat = Matrix4x4.TRS(selectedHandle.StartDragPosition, selectedHandle.StartDragRotation, Vector3.one);
                float radius = transform.localScale.x / 2f;

                // Axis 0, 1 and 2 select the planes YZ, XZ and XY, each perpendicular to that
                // axis.
                int rotateAxis = GetRotateAxis(selectedHandle.transform.up, transform);
                DrawLineManager.DrawingPlane plane = DrawLineManager.DrawingPlane.XZ;
                if (rotateAxis == 0)
                { plane = DrawLineManager.DrawingPlane.YZ; }
                else if (1 == rotateAxis)
                { plane = DrawLineManager.DrawingPlane.XZ; }
                else if (2 == rotateAxis)
                { plane = DrawLineManager.DrawingPlane.XY; }

                DrawLineManager.DrawCircle(mat, radius, lineCol, plane);
                // Tick length is radius minus 0.85 times radius, which is 0.15 times radius. A
                // radius of 0.2 gives 0.03.
                DrawLineManager.DrawCircleInterval(mat, radius, Gizmo3DParamsSettings.Instance.guideLinesSettings.RotateInterval,
                                                        radius - radius * 0.85f, lineCol, plane);
                float startRotate = 0;
                float currRotate = 0;
                if (rotateAxis == 0)
                {
                    startRotate = selectedHandle.StartDragRotation.eulerAngles.x;
                    currRotate = transform.rotation.eulerAngles.x;
                }
                else if (1 == rotateAxis)
                {
                    startRotate = selectedHandle.StartDragRotation.eulerAngles.y;
                    currRotate = transform.rotation.eulerAngles.y;
                }
                else if (2 == rotateAxis)
                {
                    startRotate = selectedHandle.StartDragRotation.eulerAngles.z;
                    currRotate = transform.rotation.eulerAngles.z;
                }

                Vector3 currPos = Vector3.zero;

                // The spoke vector must lie in the dial's plane: up lies in YZ and XY, and forward
                // lies in XZ. The white spoke shows the start orientation and the yellow one the
                // current orientation.
                if (rotateAxis == 0 || 2 == rotateAxis)
                {
                    DrawLineManager.DrawLine(Matrix4x4.identity, selectedHandle.StartDragPosition,
                                            selectedHandle.StartDragPosition + selectedHandle.StartDragRotation * Vector3.up * radius, Color.white);

                    currPos = selectedHandle.StartDragPosition + transform.rotation * Vector3.up * radius;
                    DrawLineManager.DrawLine(Matrix4x4.identity, selectedHandle.StartDragPosition, currPos, Color.yellow);
                }
                else if (1 == rotateAxis)
                {
                    DrawLineManager.DrawLine(Matrix4x4.identity, selectedHandle.StartDragPosition,
                                            selectedHandle.StartDragPosition + selectedHandle.StartDragRotation * Vector3.forward * radius, Color.white);

                    currPos = selectedHandle.StartDragPosition + transform.rotation * Vector3.forward * radius;
                    DrawLineManager.DrawLine(Matrix4x4.identity, selectedHandle.StartDragPosition, currPos, Color.yellow);
                }

                if (isSpanToGrid)
                {
                    // Marks the tip of the current spoke.
                    DrawLineManager.DrawCircle(Matrix4x4.TRS(currPos, selectedHandle.StartDragRotation, Vector3.one), 0.015f, Color.yellow, plane);
                }
            }
            else if (draggingType == DragType.Scaling)
            {
                // The scale axis runs from the object through the grabbed handle's start point.
                // The main line extends to twice that distance.
                Vector3 toSelectnHandle = startScaleHandlePos - ObjectPosition;
                Vector3 toSelectnHandleNorm = toSelectnHandle.normalized;
                DrawLineManager.DrawLine(Matrix4x4.identity, ObjectPosition,
                                        ObjectPosition + toSelectnHandleNorm * (toSelectnHandle.magnitude * 2.0f), lineCol);

                // World up minus its part along the axis, so the ticks stand at right angles to
                // the axis. If the axis is vertical this becomes the zero vector and the ticks
                // have no length.
                Vector3 tmpUp = (Vector3.up - Vector3.Project(Vector3.up, toSelectnHandleNorm)).normalized;

                float scaleInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleInterval;
                // Rounds ScaleLength divided by the interval and adds one, so both ends get a
                // tick. ScaleLength 2 with interval 0.25 gives 8 + 1 = 9 ticks, at 0, 0.25 and so
                // on up to 2. Positions are multiples of the start handle distance, so the tick at
                // 1 sits on the handle's start point.
                int count = (int)(Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleLength / scaleInterval + 0.5f) + 1;
                for (int i = 0; i < count; i++)
                {
                    float tmpLength = i * scaleInterval;
                    Vector3 p0 = ObjectPosition + toSelectnHandleNorm * (toSelectnHandle.magnitude * tmpLength);

                    // A tick is the long 0.1 dash where tmpLength is an exact multiple of 0.5, and
                    // the short 0.05 dash otherwise.
                    float dashLength = (0 == tmpLength % 0.5f) ? 0.1f : 0.05f;

                    Vector3 p1 = p0 + tmpUp * dashLength;
                    DrawLineManager.DrawLine(Matrix4x4.identity, p0, p1, lineCol);
                }

                // This yellow line shows how far the handle has moved from its start point during
                // the scale drag.
                DrawLineManager.DrawLine(Matrix4x4.identity, startScaleHandlePos, selectedHandle.transform.position, Color.yellow);

                if (isSpanToGrid)
                {
                    // A small marker at the current handle position. The cross product of the axis
                    // and tmpUp is perpendicular to both.
                    DrawLineManager.DrawCircle(selectedHandle.transform.position,
                                                Vector3.Cross(toSelectnHandle.normalized, tmpUp),
                                                0.015f, Color.yellow);
                }
            }
        }

        /// <summary>
        /// Returns the index of _transform's axis that is most nearly parallel to _handleUp.
        /// Absolute dot products make opposite directions count as a match. The strict comparisons
        /// keep the earlier axis on a tie: handleUp equal to up gives 1, while a 45° split between
        /// right and up gives 0.
        /// </summary>
        public static int GetRotateAxis(Vector3 _handleUp, Transform _transform)
        {
            float dotR = Mathf.Abs(Vector3.Dot(_handleUp, (_transform).right));
            float dotU = Mathf.Abs(Vector3.Dot(_handleUp, (_transform).up));
            float dotF = Mathf.Abs(Vector3.Dot(_handleUp, (_transform).forward));

            int rotateAxis = 0; // Vector3.right
            float tmpMatchValue = dotR;
            if (dotU > tmpMatchValue)
            {
                rotateAxis = 1;
                tmpMatchValue = dotU;
            }
            if (dotF > tmpMatchValue)
            {
                rotateAxis = 2;
                tmpMatchValue = dotF;
            }

            return rotateAxis;
        }

        /// <summary>
        /// In world-space mode only the root moves. Its rotation is held at identity, and _rot goes
        /// onto the helper child so that ObjectRotation still reports it. In local mode the pose is
        /// applied to the root directly, even during a drag.
        /// </summary>
        public void SetPositionAndRotation(Vector3 _pos, Quaternion _rot)
        {
            if (isUseWorldSpace)
            {
                // During a drag, world-space mode ignores the call entirely.
                if (!isDragging)
                {
                    transform.position = _pos;
                    transform.rotation = Quaternion.identity;
                    objectTransformForWorldSpace.localPosition = Vector3.zero;
                    objectTransformForWorldSpace.localRotation = _rot;
                }
            }
            else
            {
                transform.position = _pos;
                transform.rotation = _rot;
            }
        }

        /// <summary>
        /// Set from outside through IsHoverd. Update reads it only when the isAlwaysVisible setting
        /// is on, to choose between the default and hidden materials.
        /// </summary>
        [System.NonSerialized]
        bool isHoverd = false;
        public bool IsHoverd 
        { get { return isHoverd; } 
            set { isHoverd = value; } 
        }
    }
}
