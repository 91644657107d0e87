/*
 * Wraps a loaded 3D model under this object's transform and lets users move, rotate and scale it
 * with a handle gizmo or by grabbing it. UpdateBounds fills two shared boxes: objectBounds, always
 * in root-local space, and gizmoBounds, in root-local or world space depending on useWorldSpace.
 * The scale, ray, containment and sphere queries all read those boxes. Update and LateUpdate pick
 * each frame whether the gizmo or the grabbable proxy is shown, from hand highlight, touch and
 * lock state. Drag and grab callbacks write the result into this transform. Ownership, lock,
 * auto-rotate and co-owner changes go to the multiplayer manager and the server. AttachModel (or
 * Start) must run before the gizmo exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.ModelInteraction;
using VRMeeting.Multiplayer;
using VRMeeting.Particle;
using VRMeeting.UI;
using CommonComponent.HandTracking;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events;
using VRMeeting.ObjectInteraction;
using VRMeeting.Multiview;
using VRMeeting;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Owns two separately instantiated helper objects, the gizmo and the grabbable proxy, and
    /// keeps them posed and sized to match this root. Hand interaction code drives it through
    /// setHighLightHand, IntersectRay and Contains.
    /// </summary>
    public class ModelControl : MonoBehaviour
    {
        /// <summary>
        /// When true, neither SetGizmoActive nor SetGrabbaleActive will switch its object on unless
        /// forceActive is passed. The gizmo and grabbable then appear only through the forced calls
        /// in Update, which react to highlight and touch.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public bool isHideGizmo = true;
        [SerializeField]
        GameObject gizmoPrefab;
        [SerializeField]
        GameObject grabbablePrefab;
        /// <summary>
        /// Stays 0 until Start copies it from settings. Bounds built before that have zero-size
        /// gizmo cubes until the minimum clamp applies, and UpdateGizmoScale produces a zero scale.
        /// </summary>
        float gizmosExtendPercent = 0f;

        /// <summary>
        /// World-space padding added around the gizmo cube, growing linearly with the distance from
        /// the viewer's eye. For example, a base of 0.05 with a scale factor of 0.5 at 2 units away
        /// gives 0.05 * (1 + 1) = 0.1. With no gizmo yet, the base value is returned unchanged.
        /// </summary>
        float BoundsExtendSize
        {
            get
            {
                float extendSize = Gizmo3DParamsSettings.Instance.gizmoSettings.boundsExtendSize;
                if (null != gizmoObject)
                {
                    float distanceToHmd = (gizmoObject.transform.position - GetHMDCameraEyeTransform().position).magnitude;
                    float sizeMultiplyFactor = 1f + (distanceToHmd * Gizmo3DParamsSettings.Instance.gizmoSettings.boundsExtendScaleFactor);
                    extendSize = extendSize * sizeMultiplyFactor;
                }
                return extendSize;
            }
        }
        /// <summary>
        /// Used as the model's key in every multiplayer message and, as a string, in the transform
        /// sync manager.
        /// </summary>
        long objectId = 0;

        public long ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        }

        [SerializeField]
        bool isAnimatedModel = false;
        public bool IsAnimatedModel
        {
            get { return isAnimatedModel; }
            set { isAnimatedModel = value; }
        }


        /// <summary>
        /// objectBounds lives in root-local space, so this center is relative to this transform,
        /// not to the world.
        /// </summary>
        public Vector3 CenterOfObjectBounds
        {
            get
            {
                return objectBounds.center;
            }
        }

        /// <summary>
        /// Half the diagonal of the root-local box. For extents (1, 2, 2) this is 3.
        /// </summary>
        public float RadiusOfObjectBounds
        {
            get
            {
                return objectBounds.extents.magnitude;
            }
        }

        /// <summary>
        /// Returns the half-height (extents.y), not the full height of the box.
        /// </summary>
        public float HeightOfObjectBounds
        {
            get
            {
                return (objectBounds.extents.y);
            }
        }

        /// <summary>
        /// Full edge length in world units. UpdateBounds halves it before comparing it with
        /// half-extents. Like the maximum below, it grows with viewer distance via
        /// minMaxScaleFactor.
        /// </summary>
        float MinimumGizmosBoundsSize
        {
            get
            {
                float minSize = Gizmo3DParamsSettings.Instance.gizmoSettings.minimumBoundsSize;
                if (null != gizmoObject)
                {
                    float distanceToHmd = (gizmoObject.transform.position - GetHMDCameraEyeTransform().position).magnitude;
                    float sizeMultiplyFactor = 1f + (distanceToHmd * Gizmo3DParamsSettings.Instance.gizmoSettings.minMaxScaleFactor);
                    minSize = minSize * sizeMultiplyFactor;
                }
                return minSize;
            }
        }
        /// <summary>
        /// Upper counterpart of MinimumGizmosBoundsSize, using the same distance scaling.
        /// UpdateBounds shrinks any larger gizmo cube to half this value.
        /// </summary>
        float MaximumGizmosBoundsSize
        {
            get
            {
                float maxSize = Gizmo3DParamsSettings.Instance.gizmoSettings.maximumBoundsSize;
                if (null != gizmoObject)
                {
                    float distanceToHmd = (gizmoObject.transform.position - GetHMDCameraEyeTransform().position).magnitude;
                    float sizeMultiplyFactor = 1f + (distanceToHmd * Gizmo3DParamsSettings.Instance.gizmoSettings.minMaxScaleFactor);
                    maxSize = maxSize * sizeMultiplyFactor;
                }
                return maxSize;
            }
        }

        public GameObject GizmoObject
        {
            get { return gizmoObject; }
        }

        public GameObject GrabbableObject
        {
            get { return grabbableObject; }
        }

        /// <summary>
        /// Created once by CreateGizmo and instantiated without a parent, so it is not a child of
        /// this object. OnDestroy removes it explicitly.
        /// </summary>
        GameObject gizmoObject;
        [System.NonSerialized]
        public GizmoManager gizmoManager;

        /// <summary>
        /// Created only together with the gizmo in CreateGizmo. It is also parentless, and its pose
        /// is copied from this transform by SetGrabbablePosRot.
        /// </summary>
        GameObject grabbableObject;
        [System.NonSerialized]
        public Grabbable grabbable;

        /// <summary>
        /// Per-hand hover and touch flags, written only by setHighLightHand and combined in the
        /// IsHighlight and IsTouchingObj properties.
        /// </summary>
        bool isLeftHighlight = false;
        bool isRightHighlight = false;

        bool isLeftTouchingObj = false;
        bool isRightTouchingObj = false;

        public bool IsHighlight
        {
            get { return isLeftHighlight || isRightHighlight; }
        }

        public bool IsTouchingObj
        {
            get { return isLeftTouchingObj || isRightTouchingObj; }
        }

        /// <summary>
        /// While true, LateUpdate hides both the gizmo and the grabbable every frame, and
        /// CanUseGizmo blocks showing either.
        /// </summary>
        bool isLocked = false;
        public bool IsLocked
        {
            get { return isLocked; }
            set { isLocked = value; }
        }

        /// <summary>
        /// Only passed through unchanged in the transform and co-owner updates sent to the
        /// multiplayer manager.
        /// </summary>
        long createTimeStamp = 357L;
        public long CreateTimeStamp
        {
            get { return createTimeStamp; }
            set { createTimeStamp = value; }
        }

        string ownerName;
        public string OwnerName
        {
            get { return ownerName; }
            set { ownerName = value; }
        }

        long fileSize;
        public long FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }

        /// <summary>
        /// objectBounds is always in root-local space. gizmoBounds is a cube in root-local space
        /// when useWorldSpace is false, and in world space when it is true. Every reader of
        /// gizmoBounds branches on useWorldSpace for this reason.
        /// </summary>
        Bounds objectBounds;
        Bounds gizmoBounds;
        /// <summary>
        /// Recomputed on each access, so it always reflects the current pose. It maps world points
        /// into the root-local space of objectBounds.
        /// </summary>
        Matrix4x4 RootInvMatrix
        {
            get
            {
                return this.transform.localToWorldMatrix.inverse;
            }
        }

        BoundingSphere gizmoBoundingSphere;
        /// <summary>
        /// Builds a world-space sphere from the gizmo cube minus its padding. In local mode the
        /// center is mapped to world and the extents are scaled by lossyScale.x, assuming uniform
        /// scale. For example, extents (0.5, 0.5, 0.5) at scale 2 give a radius of |(1, 1, 1)| ≈
        /// 1.73.
        /// </summary>
        public BoundingSphere GizmoBoundingSphere
        {
            get
            {
                Bounds bounds = GetGizmoBoundsWithoutExtendSize();
                if (!useWorldSpace)
                {
                    gizmoBoundingSphere.position = transform.localToWorldMatrix.MultiplyPoint(bounds.center);
                    gizmoBoundingSphere.radius = (bounds.extents * transform.lossyScale.x).magnitude;
                }
                else
                {
                    gizmoBoundingSphere.position = bounds.center;
                    gizmoBoundingSphere.radius = (bounds.extents).magnitude;
                }
                return gizmoBoundingSphere;
            }
        }

        /// <summary>
        /// Local copy of gizmoManager.isUseWorldSpace. Update compares the two each frame to detect
        /// a space switch and rebuild the bounds.
        /// </summary>
        bool useWorldSpace = false;
        bool autoRotate = false;

        public bool IsAutoRotating
        {
            get { return autoRotate; }
        }

        bool isPolygonStreaming = false;

        public bool IsPolygonStreaming
        {
            get { return isPolygonStreaming; }
            set { isPolygonStreaming = value; }
        }

        /// <summary>
        /// Hover events fire only on a hand's transition into or out of highlight, never on
        /// repeated identical calls.
        /// </summary>
        public delegate void ModelHoverEvent(Hand theHand);
        public event ModelHoverEvent OnModelHoverEnter;
        public event ModelHoverEvent OnModelHoverExit;

        #region [For Multiplayer]
        // sync with multiplayer
        public ModelCoOwnerData modelCoOwnerData;

        [System.NonSerialized]
        public string modelName = string.Empty;

        /// <summary>
        /// The owner of this model can control the model
        /// </summary>
        [System.NonSerialized]
        public string modelControlOwner = string.Empty;

        [System.NonSerialized]
        public FileType fileType = FileType.Unknown;

        public bool isPublishedByRoomCreator;

        /// <summary>
        /// If a non-administrating user changes the model's transform, the timestamp must be updated.
        /// If timestamp is updated, other user's can know that the latest transform and change the transform.
        /// </summary>
        long lastWriteTimeStamp = 0;
        public long LastWriteTimeStamp
        {
            get { return lastWriteTimeStamp; }
            set { lastWriteTimeStamp = value; }
        }

        /// <summary>
        /// Reads only the x component, so it assumes a uniform scale.
        /// </summary>
        public float CurrentRatio
        {
            get { return this.gameObject.transform.localScale.x; }
        }
        #endregion

        #region [For Gizmo]
        private Matrix4x4 RootToWorldMatrix
        {
            get
            {
                return transform.localToWorldMatrix;
            }
        }
        #endregion

        #region [private Monobehaviour function]
        /// <summary>
        /// The extend percent must be read before UpdateBounds, because both the gizmo cube size
        /// and the gizmo scale multiply by it.
        /// </summary>
        void Start()
        {
            gizmosExtendPercent = Gizmo3DParamsSettings.Instance.gizmoSettings.extendPercent;

            CreateGizmo();
            UpdateBounds();
        }

        /// <summary>
        /// Keeps the shared static list to exactly the currently enabled instances.
        /// </summary>
        void OnEnable()
        {
            modelControls.Add(this);
        }

        void OnDisable()
        {
            modelControls.Remove(this);
        }

        /// <summary>
        /// Static and shared by all instances. Entries are added in OnEnable and removed in
        /// OnDisable, not at destruction time.
        /// </summary>
        public static List<ModelControl> modelControls = new List<ModelControl>();

        /// <summary>
        /// Releases menu focus only for the owner, matching the focus AttachModel raised. The
        /// gizmo, grabbable and request UIs are separate root objects, so they must be destroyed
        /// here or they would outlive the model.
        /// </summary>
        void OnDestroy()
        {
            if (IsMyOwnModel())
            {
                EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent("ModelControl-" + this.gameObject.GetInstanceID().ToString()));
            }

            if (null != gizmoObject)
            {
                Destroy(gizmoObject);
            }
            if (null != grabbableObject)
            {
                Destroy(grabbableObject);
            }
            if (null != this.requestControlUi)
            {
                Destroy(this.requestControlUi.gameObject);
            }
            if (null != this.waitingRequestControllerUi)
            {
                Destroy(this.waitingRequestControllerUi.gameObject);
            }
        }
        #endregion

        #region [public function]
        public struct ResetInfo
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
        }
        public ResetInfo resetInfo;
        /// <summary>
        /// Stores world position and rotation, but local scale. ResetTransform restores from these
        /// values.
        /// </summary>
        public void RecordResetInfo()
        {
            resetInfo.position = transform.position;
            resetInfo.rotation = transform.rotation;
            resetInfo.scale = transform.localScale;
        }
        /// <summary>
        /// Makes this object the model's parent and pivot. The model keeps its world pose, because
        /// SetParent keeps world position by default. In centering mode the pivot is moved to the
        /// model's bounds center before parenting.
        /// </summary>
        public void AttachModel(GameObject _model)
        {
            CreateGizmo();

            if (null != gizmoManager)
            {
                // Seeds the gizmo's scale from the model, so the first drag starts from its
                // current uniform scale.
                gizmoManager.objectScale = _model.transform.localScale.x;
            }

            if (Gizmo3DParamsSettings.Instance.gizmoSettings.isCenterToObject)
            {
                transform.localPosition = _model.transform.position;
                transform.localRotation = _model.transform.rotation;
                transform.localScale = _model.transform.localScale;

                // The model is parented only so UpdateBounds can measure its meshes in root space,
                // then unparented so the root can move without carrying it.
                _model.transform.SetParent(transform);
                UpdateBounds();
                _model.transform.SetParent(null);

                // The root briefly shares the model's pose, so the root-space bounds center maps
                // to world through the model's matrix. Reparenting afterwards leaves the pivot at
                // the visual center, and the second UpdateBounds measures relative to it.
                transform.position = _model.transform.localToWorldMatrix.MultiplyPoint(objectBounds.center);
                _model.transform.SetParent(transform);
                UpdateBounds();
            }
            else
            {
                transform.position = _model.transform.position;
                transform.rotation = _model.transform.rotation;
                transform.localScale = _model.transform.localScale;

                _model.transform.SetParent(transform);
                UpdateBounds();
            }

            // Recorded after placement so ResetTransform returns to the attached pose.
            RecordResetInfo();

            if (IsMyOwnModel())
            {
                EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent("ModelControl-" + this.gameObject.GetInstanceID().ToString()));
            }
        }
        #endregion

        #region [private function]
        /// <summary>
        /// Idempotent: the null check means repeated calls from Start and AttachModel create and
        /// subscribe only once. The gizmo always starts hidden.
        /// </summary>
        void CreateGizmo()
        {
            Debug.Log("[ModelControl][CreateGizmo][Enter]");
            if (null == gizmoObject)
            {
                Debug.Log("[ModelControl][CreateGizmo] Instantiate gizmoPrefab");
                gizmoObject = Instantiate(gizmoPrefab);

                gizmoManager = gizmoObject.GetComponent<GizmoManager>();
                gizmoManager.modelControl = this;
                gizmoManager.OnStartDrag += OnStartDrag;
                gizmoManager.OnDragging += OnDragging;
                gizmoManager.OnEndDrag += OnEndDrag;

                // Every handle reports move start and end back here. Each also gets a marker
                // component pointing at this model, for context menus.
                TransformControl[] tcs = gizmoManager.GetComponentsInChildren<TransformControl>();
                foreach (TransformControl tc in tcs)
                {
                    tc.OnStartMove += OnStartMove;
                    tc.OnEndMove += OnEndMove;

                    var cmf = tc.gameObject.AddComponent<ModelContextMenuAvailable>();
                    cmf.ModelObject = this.gameObject;
                }

                if (null == grabbableObject)
                {
                    Debug.Log("[ModelControl][CreateGizmo] Instantiate grabbableObject");
                    this.grabbableObject = Instantiate(grabbablePrefab);
                    this.grabbable = this.grabbableObject.GetComponent<Grabbable>();
                    this.grabbable.OnStartGrab += this.OnStartGrab;
                    this.grabbable.OnEndGrab += this.OnEndGrab;
                }

                SetGizmoActive(false);
            }
            Debug.Log("[ModelControl][CreateGizmo][Leave]");
        }





        /// <summary>
        /// Polls once per frame until the grabbable carries a HandTrackingInteractable, destroys
        /// that component, and stops. It also ends if the grabbable becomes null.
        /// </summary>
        IEnumerator DisableHandTrackingCoroutine()
        {
            while (this.grabbable != null)
            {
                HandTrackingInteractable htInteractable = this.grabbable.GetComponent<HandTrackingInteractable>();
                if (htInteractable != null)
                {
                    Debug.Log("[ModelControl][DisableHandTrackingCoroutine] Destroy HandTrackingInteractable");
                    GameObject.Destroy(htInteractable);
                    yield break;
                }
                yield return null;
            }
        }
        /// <summary>
        /// Runs several steps in a fixed order: follow an active grab, pick gizmo or grabbable
        /// visibility in hide mode, refresh distance-dependent bounds, handle a space switch or
        /// animated bounds, flip handles, auto-rotate, and finally re-sync everything after any
        /// transform change.
        /// </summary>
        void Update()
        {
            if (null != this.grabbable && this.grabbable.IsGrabbing)
            {
                OnGrabbing(grabbable.transform);
            }

            if (null != gizmoObject)
            {
                // Touch takes priority over highlight. When neither applies and the gizmo is still
                // visible, it is hidden and the frame ends early. The later steps, including the
                // hasChanged sync, run next frame because hasChanged stays set.
                if (isHideGizmo)
                {
                    if (IsTouchingObj)
                    {
                        // Forcing only when the grabbable is inactive makes the re-pose and
                        // activation happen once per touch rather than every frame.
                        if (!grabbableObject.activeSelf)
                        {
                            SetGizmoActive(false);
                            SetGrabbaleActive(true, true);
                        }
                    }
                    else
                    {
                        SetGrabbaleActive(false);
                        if (IsHighlight)
                        {
                            if (!gizmoObject.activeSelf)
                            {
                                SetGizmoActive(true, true);
                            }
                        }
                        else if (gizmoObject.activeSelf)
                        {
                            SetGizmoActive(false);
                            return;
                        }
                    }
                }

                // get bound gizomes depend on camera position always.
                if (0f != Gizmo3DParamsSettings.Instance.gizmoSettings.minMaxScaleFactor && false == gizmoManager.IsDragging)
                {
                    UpdateBounds(false);
                    UpdateGizmoScale();
                }

                // gizmos space is changed
                if (useWorldSpace != gizmoManager.isUseWorldSpace)
                {
                    // The boxes must be rebuilt in the new space before anything reads them. If
                    // the gizmo is visible it is also re-posed and rescaled, and the frame ends
                    // there.
                    useWorldSpace = gizmoManager.isUseWorldSpace;
                    UpdateBounds();

                    if (gizmoObject.activeSelf)
                    {
                        gizmoManager.SetPositionAndRotation(transform.position, transform.rotation);
                        SetGrabbablePosRot(transform.position, transform.rotation);
                        UpdateGizmoScale();
                        return;
                    }
                }
                else if (isAnimatedModel)
                {
                    // Animated meshes can move every frame, so the object box is fully rescanned.
                    UpdateBounds();
                }

                // flip handle by the HMD view direction
                if (gizmoObject.activeSelf && false == gizmoManager.IsDragging)
                {
                    // The cube is scaled by a settings factor and tested against the eye position,
                    // converted to root-local space in local mode. When the viewer stands inside
                    // it, the handles are flipped.
                    Bounds gizmoBoundsTemp = gizmoBounds;
                    gizmoBoundsTemp.extents *= Gizmo3DParamsSettings.Instance.gizmoSettings.boundsScaleFactorForHMDCheck;

                    bool flip = false;
                    if (!useWorldSpace)
                    {
                        flip = gizmoBoundsTemp.Contains(RootInvMatrix.MultiplyPoint(GetHMDCameraEyeTransform().position));
                    }
                    else
                    {
                        flip = gizmoBoundsTemp.Contains(GetHMDCameraEyeTransform().position);
                    }
                    gizmoManager.SetHandlesFlip(flip);
                }
            }

            // animated model
            if (autoRotate && false == gizmoManager.IsDragging)
            {
                bool canAutoRot = false;
                if (isHideGizmo)
                {
                    canAutoRot = true;
                }
                else
                {
                    if (Gizmo3DParamsSettings.Instance.gizmoSettings.isAlwaysVisible)
                    {
                        canAutoRot = !gizmoManager.IsHoverd;
                    }
                    else
                    {
                        canAutoRot = !gizmoManager.isActiveAndEnabled;
                    }
                }

                if (canAutoRot)
                {
                    // Per-frame step from the configured speed. For example, a speed of 30 at 0.02
                    // s per frame gives 0.6 per call.
                    float rotSpeed = Gizmo3DParamsSettings.Instance.modelControlSettings.autoRotateSpeed * Time.deltaTime;
                    if (null != VRMeetingMultiplayerTransformSyncManager.instance)
                    {
                        VRMeetingMultiplayerTransformSyncManager.instance.DoAutoRotate(ObjectId.ToString(), rotSpeed);
                    }

                    // Re-posed immediately only in always-visible mode. In other modes the
                    // hasChanged step below re-poses the helpers after the rotation changes the
                    // transform.
                    if (Gizmo3DParamsSettings.Instance.gizmoSettings.isAlwaysVisible)
                    {
                        gizmoManager.SetPositionAndRotation(transform.position, transform.rotation);
                        SetGrabbablePosRot(transform.position, transform.rotation);
                    }
                }
            }

            //update scale, poisition from syncing object.
            if (transform.hasChanged)
            {
                UpdateBounds();
                gizmoManager.SetPositionAndRotation(transform.position, transform.rotation);
                SetGrabbablePosRot(transform.position, transform.rotation);
                UpdateGizmoScale();
                
                EventBus.TriggerEvent<ModelScaleChangedEvent>(new ModelScaleChangedEvent(this.gameObject, this.CurrentRatio));
                transform.hasChanged = false;
            }
        }

        /// <summary>
        /// Runs after Update each frame with strict priority: locked hides everything, touching
        /// shows only the grabbable, otherwise the gizmo follows always-visible mode or highlight.
        /// These unforced calls cannot activate anything while isHideGizmo is true.
        /// </summary>
        void LateUpdate()
        {
            if (IsLocked)
            {
                SetGizmoActive(false);
                SetGrabbaleActive(false);
                return;
            }

            if (IsTouchingObj)
            {
                SetGizmoActive(false);
                SetGrabbaleActive(true);
                return;
            }
            else
            {
                SetGrabbaleActive(false);
            }


            if (null != gizmoManager)
            {
                if (Gizmo3DParamsSettings.Instance.gizmoSettings.isAlwaysVisible)
                {
                    SetGizmoActive(true);
                    // The hover flag written here is read by next frame's auto-rotate check in
                    // Update.
                    gizmoManager.IsHoverd = (IsHighlight || gizmoManager.IsHandCloseHandle) ? true : false;
                }
                else
                {
                    if (!IsHighlight)
                    {
                        bool focusOnGizmo = gizmoManager.IsHandCloseHandle;
                        // Without a highlight, the gizmo stays up only while a hand is near one of
                        // its handles.
                        SetGizmoActive(focusOnGizmo);
                    }
                    else
                    {
                        SetGizmoActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Activation requires CanUseGizmo. The grabbable is re-posed before it turns on, so it
        /// never appears at a stale place. forceActive re-poses and activates even if it is already
        /// active or hide mode is on. Deactivation is unconditional.
        /// </summary>
        void SetGrabbaleActive(bool _isActive, bool forceActive = false)
        {
            if (null != grabbableObject)
            {
                if (_isActive && CanUseGizmo())
                {
                    if ((!grabbableObject.activeSelf && !isHideGizmo) || forceActive)
                    {
                        SetGrabbablePosRot(transform.position, transform.rotation);
                        grabbableObject.SetActive(true);
                    }
                }
                else
                {
                    if (grabbableObject.activeSelf)
                    {
                        grabbableObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as SetGrabbaleActive, but activation also re-poses the grabbable and rescales
        /// both helpers before the gizmo appears.
        /// </summary>
        void SetGizmoActive(bool _isActive, bool forceActive = false)
        {
            if (null != gizmoObject)
            {
                if (_isActive && CanUseGizmo())
                {
                    if ((!gizmoObject.activeSelf && !isHideGizmo) || forceActive)
                    {
                        gizmoManager.SetPositionAndRotation(transform.position, transform.rotation);
                        SetGrabbablePosRot(transform.position, transform.rotation);
                        UpdateGizmoScale();
                        gizmoObject.SetActive(true);
                    }
                }
                else
                {
                    if (gizmoObject.activeSelf)
                    {
                        gizmoObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sizes both helpers from the unpadded gizmo cube. The width is converted to world units
        /// in local mode and multiplied by the extend percent. For example, half-extent 0.6, local
        /// scale 2 and percent 1.2 give 0.6 * 2 * 2 * 1.2 = 2.88.
        /// </summary>
        void UpdateGizmoScale()
        {
            float rootScale = (false == useWorldSpace) ? transform.localScale.x : 1f;

            float radius = GetGizmoBoundsWithoutExtendSize().extents.x * 2 * rootScale;
            float gizmosScale = radius * gizmosExtendPercent;
            gizmoObject.transform.localScale = new Vector3(gizmosScale, gizmosScale, gizmosScale);
            grabbableObject.transform.localScale = new Vector3(gizmosScale, gizmosScale, gizmosScale);
        }

        void SetGrabbablePosRot(Vector3 _pos, Quaternion _rot)
        {
            // Unity's object truth test also treats a destroyed grabbable as absent.
            if (grabbableObject)
            {
                grabbableObject.transform.position = _pos;
                grabbableObject.transform.rotation = _rot;
            }
        }

        /// <summary>
        /// Updates one hand's flags and raises hover enter or exit only on a change. The touch flag
        /// is overwritten without any event. Hand values other than LEFT and RIGHT are ignored.
        /// </summary>
        public void setHighLightHand(Hand _hand, bool _isHighlight, bool _isTouchingObj)
        {
            if (Hand.RIGHT == _hand)
            {
                if (false == isRightHighlight && _isHighlight)
                {
                    if (OnModelHoverEnter != null)
                    {
                        OnModelHoverEnter(_hand);
                    }
                }
                else if (true == isRightHighlight && false == _isHighlight)
                {
                    if (OnModelHoverExit != null)
                    {
                        OnModelHoverExit(_hand);
                    }
                }
                isRightHighlight = _isHighlight;
                isRightTouchingObj = _isTouchingObj;
            }
            else if (Hand.LEFT == _hand)
            {
                if (false == isLeftHighlight && _isHighlight)
                {
                    if (OnModelHoverEnter != null)
                    {
                        OnModelHoverEnter(_hand);
                    }
                }
                else if (true == isLeftHighlight && false == _isHighlight)
                {
                    if (OnModelHoverExit != null)
                    {
                        OnModelHoverExit(_hand);
                    }
                }
                isLeftHighlight = _isHighlight;
                isLeftTouchingObj = _isTouchingObj;
            }
        }
        #endregion

        #region [called by InteractionObjectManager]
        public enum BoundsType
        {
            Object,
            Gizmo
        }
        /// <summary>
        /// The ray is moved into root-local space for the object box, and for the gizmo box in
        /// local mode. Unity renormalizes the direction. In local mode, a hit distance measured in
        /// root units is scaled to world units. For example, 0.5 at scale 4 gives 2.
        /// </summary>
        public bool IntersectRay(Ray _ray, BoundsType _type, out float _dist)
        {
            if (BoundsType.Object == _type || false == useWorldSpace)
            {
                _ray.origin = RootInvMatrix.MultiplyPoint(_ray.origin);
                _ray.direction = RootInvMatrix.MultiplyVector(_ray.direction);
            }

            bool ret = false;
            if (BoundsType.Object == _type)
            {
                ret = objectBounds.IntersectRay(_ray, out _dist);
            }
            else
            {
                ret = gizmoBounds.IntersectRay(_ray, out _dist);
            }

            if (ret && false == useWorldSpace)
            {
                _dist = _dist * transform.lossyScale.x;
            }
            return ret;
        }

        /// <summary>
        /// The extra margin is given in world units and is divided by lossyScale.x in local mode.
        /// For example, 0.1 at scale 2 adds 0.05 per side locally. A zero margin skips the
        /// adjustment, and the point is mapped to root-local space to match the box.
        /// </summary>
        public bool Contains(Vector3 _point, float _additiveExtend = 0f)
        {
            Bounds checkBounds = gizmoBounds;
            if (0f != _additiveExtend)
            {
                if (false == useWorldSpace)
                {
                    _additiveExtend /= transform.lossyScale.x;
                }

                checkBounds.extents += new Vector3(_additiveExtend, _additiveExtend, _additiveExtend);
            }

            if (false == useWorldSpace)
            {
                Vector3 pt = RootInvMatrix.MultiplyPoint(_point);
                return checkBounds.Contains(pt);
            }
            else
            {
                return checkBounds.Contains(_point);
            }
        }
        #endregion

        #region calculate bounds
        /// <summary>
        /// Passing false keeps the cached object box and only rebuilds or re-clamps the gizmo cube.
        /// The min, max and padding values depend on viewer distance, so this cheaper path is
        /// enough each frame.
        /// </summary>
        void UpdateBounds(bool _reculateObjectBounds = true)
        {
            if (_reculateObjectBounds)
            {
                // Inverted infinite bounds make the first Encapsulate call set both min and max to
                // that point, so no stale size survives.
                objectBounds.SetMinMax(Vector3.positiveInfinity, Vector3.negativeInfinity);
                MeshFilter[] meshFilters = this.GetComponentsInChildren<MeshFilter>();
                if (0 != meshFilters.Length)
                {
                    foreach (MeshFilter mf in meshFilters)
                    {
                        Mesh mesh = mf.sharedMesh;
                        Bounds meshBounds = mesh.bounds;
                        // Maps each mesh's local space through world into root space. Its eight
                        // transformed corners then give an axis-aligned box, which covers rotated
                        // child meshes.
                        Matrix4x4 mat = RootInvMatrix * mf.transform.localToWorldMatrix;

                        Vector3 meshCenter = meshBounds.center;
                        Vector3 meshExtent = meshBounds.extents;

                        meshBounds.SetMinMax(Vector3.positiveInfinity, Vector3.negativeInfinity);
                        Encapsulate(ref meshBounds, new Vector3(meshExtent.x, -meshExtent.y, -meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(meshExtent.x, -meshExtent.y, meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(-meshExtent.x, -meshExtent.y, meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(-meshExtent.x, -meshExtent.y, -meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(meshExtent.x, meshExtent.y, -meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(meshExtent.x, meshExtent.y, meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(-meshExtent.x, meshExtent.y, meshExtent.z) + meshCenter, mat);
                        Encapsulate(ref meshBounds, new Vector3(-meshExtent.x, meshExtent.y, -meshExtent.z) + meshCenter, mat);

                        objectBounds.Encapsulate(meshBounds.min);
                        objectBounds.Encapsulate(meshBounds.max);
                    }
                }
                else
                {
                    // Fallback when there are no meshes. A combined renderer box from the helper
                    // has its corners mapped through RootInvMatrix into root space.
                    Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
                    if (0 != renderers.Length)
                    {
                        Bounds rendererBounds = TriLibCore.TriLib1_8Utils.TransformExtensions.EncapsulateBounds(this.transform);
                        Matrix4x4 mat = RootInvMatrix;

                        Vector3 center = rendererBounds.center;
                        Vector3 extent = rendererBounds.extents;

                        rendererBounds.SetMinMax(Vector3.positiveInfinity, Vector3.negativeInfinity);
                        Encapsulate(ref rendererBounds, new Vector3(extent.x, -extent.y, -extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(extent.x, -extent.y, extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(-extent.x, -extent.y, extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(-extent.x, -extent.y, -extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(extent.x, extent.y, -extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(extent.x, extent.y, extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(-extent.x, extent.y, extent.z) + center, mat);
                        Encapsulate(ref rendererBounds, new Vector3(-extent.x, extent.y, -extent.z) + center, mat);
                        objectBounds = rendererBounds;
                    }
                    else
                    {
                        // With neither meshes nor renderers, a unit cube around the pivot stands
                        // in for the object.
                        objectBounds.SetMinMax(Vector3.one * -0.5f, Vector3.one * 0.5f);
                    }
                }
            }

            if (!useWorldSpace)
            {
                // gizmo bounds square
                float edge = getLongestEdge(objectBounds);
                gizmoBounds.center = objectBounds.center;
                gizmoBounds.extents = new Vector3(edge, edge, edge);
                gizmoBounds.extents *= gizmosExtendPercent;

                // minimum gizmo bound, when model is too small
                float minSize = MinimumGizmosBoundsSize / 2;
                if (gizmoBounds.extents.x * transform.localScale.x < minSize)
                {
                    minSize /= transform.localScale.x;
                    gizmoBounds.extents = new Vector3(minSize, minSize, minSize);
                }

                // maximum gizmo bound, when model is too big
                float maxSize = MaximumGizmosBoundsSize / 2;
                if (gizmoBounds.extents.x * transform.localScale.x > maxSize)
                {
                    maxSize /= transform.localScale.x;
                    gizmoBounds.extents = new Vector3(maxSize, maxSize, maxSize);
                }

                // additve extends
                float extendSize = BoundsExtendSize / transform.localScale.x;
                gizmoBounds.extents += new Vector3(extendSize, extendSize, extendSize);

            }
            else
            {
                // Only on a full recompute is the world cube rebuilt. Its corners are taken around
                // the root origin, not objectBounds.center, so the cube is centered on the root's
                // world position. Otherwise the existing gizmoBounds is clamped and padded as it
                // stands.
                if (_reculateObjectBounds)
                {
                    // world space bounds square
                    gizmoBounds.SetMinMax(Vector3.positiveInfinity, Vector3.negativeInfinity);

                    Vector3 extent = objectBounds.extents;
                    Encapsulate(ref gizmoBounds, new Vector3(extent.x, -extent.y, -extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(extent.x, -extent.y, extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(-extent.x, -extent.y, extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(-extent.x, -extent.y, -extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(extent.x, extent.y, -extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(extent.x, extent.y, extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(-extent.x, extent.y, extent.z), transform.localToWorldMatrix);
                    Encapsulate(ref gizmoBounds, new Vector3(-extent.x, extent.y, -extent.z), transform.localToWorldMatrix);

                    float WorldEdge = getLongestEdge(gizmoBounds);
                    gizmoBounds.center = gizmoBounds.center;
                    gizmoBounds.extents = new Vector3(WorldEdge, WorldEdge, WorldEdge);
                    gizmoBounds.extents *= gizmosExtendPercent;
                }

                // minimum gizmo bound, when model is too small
                float minSize = MinimumGizmosBoundsSize / 2;
                if (gizmoBounds.extents.x < minSize)
                {
                    gizmoBounds.extents = new Vector3(minSize, minSize, minSize);
                }

                // maximum gizmo bound, when model is too big
                float maxSize = MaximumGizmosBoundsSize / 2;
                if (gizmoBounds.extents.x > maxSize)
                {
                    gizmoBounds.extents = new Vector3(maxSize, maxSize, maxSize);
                }

                // additve extends
                float extendSize = BoundsExtendSize;
                gizmoBounds.extents += new Vector3(extendSize, extendSize, extendSize);
            }
        }

        /// <summary>
        /// Removes the padding by recomputing it from the current viewer distance. The result
        /// matches the stored cube exactly only if that distance has not changed since the last
        /// UpdateBounds.
        /// </summary>
        Bounds GetGizmoBoundsWithoutExtendSize()
        {
            Bounds bounds = gizmoBounds;

            float extendSize = BoundsExtendSize;
            float actualExtendSize = extendSize;
            if (!useWorldSpace)
            {
                actualExtendSize = extendSize / transform.localScale.x;
            }
            bounds.extents -= new Vector3(actualExtendSize, actualExtendSize, actualExtendSize);

            return bounds;
        }

        /// <summary>
        /// Returns the largest half-extent, not a full edge length. For example, extents (0.1, 0.4,
        /// 0.2) give 0.4.
        /// </summary>
        float getLongestEdge(Bounds _bounds)
        {
            float edge = _bounds.extents.x;
            edge = (_bounds.extents.y > edge) ? _bounds.extents.y : edge;
            edge = (_bounds.extents.z > edge) ? _bounds.extents.z : edge;

            return edge;
        }

        /// <summary>
        /// Transforms one corner by the matrix, then grows the box to include it. The UpdateBounds
        /// corner loops rely on this.
        /// </summary>
        void Encapsulate(ref Bounds _bounds, Vector3 _ptInLocal, Matrix4x4 _mat)
        {
            _ptInLocal = _mat.MultiplyPoint(_ptInLocal);
            _bounds.Encapsulate(_ptInLocal);
        }
        #endregion

        #region draw bounds
        /// <summary>
        /// In edit mode Start has not run, so the bounds are rebuilt before drawing. The object box
        /// is drawn in root space. The gizmo box is drawn in whichever space it is kept in, yellow
        /// while highlighted. The matrix is reset afterwards.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (!Application.isPlaying)
            {
                UpdateBounds();
            }

            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = new Color(0f, 0f, 0f, 0.45f);
            Gizmos.DrawWireCube(objectBounds.center, objectBounds.extents * 2);

            if (useWorldSpace)
            {
                Gizmos.matrix = Matrix4x4.identity;
            }
            Gizmos.color = IsHighlight ? Color.yellow : Color.blue;
            Gizmos.DrawWireCube(gizmoBounds.center, gizmoBounds.extents * 2);

            Gizmos.matrix = Matrix4x4.identity;
        }
        #endregion

        #region [call back function]
        void OnStartMove(TransformControl _tc)
        {

        }
        /// <summary>
        /// After a scale handle, animators are rebound to the rescaled hierarchy and bounds and
        /// scale are rebuilt. After other handles, only world mode needs a rebuild, because a
        /// world-space cube changes with rotation while the root-local one does not.
        /// </summary>
        void OnEndMove(TransformControl _tc)
        {
            if (_tc is ScalePoint)
            {
                Animator[] animators = this.gameObject.GetComponentsInChildren<Animator>();
                foreach (Animator ani in animators)
                {
                    ani.Rebind();
                }

                UpdateBounds();
                UpdateGizmoScale();
            }
            else
            {
                if (useWorldSpace)
                {
                    UpdateBounds();
                    UpdateGizmoScale();
                    gizmoManager.SetPositionAndRotation(transform.position, transform.rotation);
                    SetGrabbablePosRot(transform.position, transform.rotation);
                }
            }
        }

        /// <summary>
        /// A gizmo drag and a grab both announce the start of interaction through the same event.
        /// </summary>
        void OnStartDrag(GizmoManager _gm)
        {
            StartModelInteraction();
        }

        void OnStartGrab(Grabbable grabbable)
        {
            StartModelInteraction();
        }

        public void StartModelInteraction()
        {
            EventBus.TriggerEvent<StartModelInteractionEvent>(new StartModelInteractionEvent(this.gameObject));
        }
        /// <summary>
        /// The final drag pose is applied before stopping, so the transform sent to the server
        /// includes the last movement.
        /// </summary>
        void OnEndDrag(GizmoManager _gm)
        {
            OnDragging(_gm);
            StopModelInteraction();
        }

        /// <summary>
        /// The last grab pose is applied and a far release is pulled back before the stop event, so
        /// the synced transform is the corrected one.
        /// </summary>
        void OnEndGrab(Grabbable grabbable)
        {
            OnGrabbing(grabbable.transform);
            CheckGrabEndPos(grabbable.transform);
            StopModelInteraction();
        }

        /// <summary>
        /// Sends the full model state, including pose, co-owners, lock and auto-rotate flags, after
        /// the stop event has been raised.
        /// </summary>
        public void StopModelInteraction()
        {
            // Defelecated from the common screen to prevent changes to the spectator while grabbing.
            EventBus.TriggerEvent<StopModelInteractionEvent>(new StopModelInteractionEvent(this.gameObject));

            VRMeetingMultiplayerManager.instance.Update3DModelTransform(objectId, transform.position, transform.rotation,
                transform.localScale, modelCoOwnerData.coOwnerIds, LastWriteTimeStamp, isLocked, autoRotate, createTimeStamp, ownerName, fileSize);
        }

        /// <summary>
        /// Copies the gizmo's object pose every drag tick. Scale is applied uniformly and announced
        /// only when the x component actually changes.
        /// </summary>
        void OnDragging(GizmoManager _gm)
        {
            transform.position = _gm.ObjectPosition;
            transform.rotation = _gm.ObjectRotation;
            if (transform.localScale.x != _gm.ObjectScale)
            {
                transform.localScale = new Vector3(_gm.ObjectScale, _gm.ObjectScale, _gm.ObjectScale);
                EventBus.TriggerEvent<ModelScaleChangedEvent>(new ModelScaleChangedEvent(this.gameObject, gizmoManager.objectScale));
            }
        }

        /// <summary>
        /// Copies only position and rotation; grabbing never changes scale. Update calls this every
        /// frame while a grab is active.
        /// </summary>
        void OnGrabbing(Transform inTransform)
        {
            transform.position = inTransform.position;
            transform.rotation = inTransform.rotation;
        }


        /// <summary>
        /// Hides the gizmo, keeps the gizmo's scale in step so the next drag starts from the new
        /// value, rebuilds bounds, then announces and syncs the change.
        /// </summary>
        public void SetScale(float _scale)
        {
            SetGizmoActive(false);
            if (null != gizmoManager)
            {
                gizmoManager.objectScale = _scale;
            }
            transform.localScale = new Vector3(_scale, _scale, _scale);
            UpdateBounds();
            EventBus.TriggerEvent<ModelScaleChangedEvent>(new ModelScaleChangedEvent(this.gameObject, _scale));
            VRMeetingMultiplayerManager.instance.Update3DModelTransform(objectId, transform.position, transform.rotation,
                transform.localScale, modelCoOwnerData.coOwnerIds, LastWriteTimeStamp, isLocked, autoRotate, createTimeStamp, ownerName, fileSize);
        }

        /// <summary>
        /// Moves the root by a world-space offset. The Euler delta is applied in the root's own
        /// axes, because it is multiplied on the right. For example, (0, 90, 0) turns it about its
        /// local up axis.
        /// </summary>
        public void SetPositionFromUi(Vector3 positionDelta, Vector3 rotationDelta)
        {
            // [3D Device] The position and direction of multiple models have not changed.
            SetGizmoActive(false);
            transform.position += positionDelta;
            transform.rotation *= Quaternion.Euler(rotationDelta);

            OnSetPositionRotationFromUi();
        }



        /// <summary>
        /// Bounds are rebuilt before syncing so local queries match the new pose. The optional
        /// callbacks are passed straight to the multiplayer manager.
        /// </summary>
        private void OnSetPositionRotationFromUi(CallbackDefs.StringDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            UpdateBounds();

            VRMeetingMultiplayerManager.instance.Update3DModelTransform(objectId, transform.position, transform.rotation,
                transform.localScale, modelCoOwnerData.coOwnerIds, LastWriteTimeStamp, isLocked, autoRotate, createTimeStamp, ownerName, fileSize, inCb, inErrCb);
        }

        public void UpdateTransformToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[ModelControl][UpdateTransformToServer]");
            OnSetPositionRotationFromUi(inCb, inErrCb);
        }

        /// <summary>
        /// Keeps the current x and z position and restores only the height, together with rotation
        /// and scale. The gizmo's scale is synced, then events fire and the state is sent.
        /// </summary>
        public void ResetTransform()
        {
            SetGizmoActive(false);
            transform.position = new Vector3(transform.position.x, resetInfo.position.y, transform.position.z);
            transform.rotation = resetInfo.rotation;
            transform.localScale = resetInfo.scale;
            gizmoManager.objectScale = transform.localScale.x;
            UpdateBounds();

            EventBus.TriggerEvent<ModelTransformChangedEvent>(new ModelTransformChangedEvent(objectId.ToString()));
            EventBus.TriggerEvent<ModelScaleChangedEvent>(new ModelScaleChangedEvent(this.gameObject, gizmoManager.objectScale));
            EventBus.TriggerEvent<ModelScaleChangedEvent>(new ModelScaleChangedEvent(this.gameObject, gizmoManager.objectScale));

            VRMeetingMultiplayerManager.instance.Update3DModelTransform(objectId, transform.position, transform.rotation,
                transform.localScale, modelCoOwnerData.coOwnerIds, LastWriteTimeStamp, isLocked, autoRotate, createTimeStamp, ownerName, fileSize);
        }

        /// <summary>
        /// Changes only the local flag and raises an event. Unlike OnToggleAutoRot, nothing is sent
        /// to the server.
        /// </summary>
        public void SetAutoRotate(bool _enable)
        {
            autoRotate = _enable;

            EventBus.TriggerEvent<SetModelAutoRotateEvent>(new SetModelAutoRotateEvent(modelControlOwner, this.gameObject, autoRotate));
        }

        /// <summary>
        /// Re-records the reset info, so ResetTransform afterwards returns to this scale together
        /// with the current pose.
        /// </summary>
        public void SetInitScale(Vector3 inScale)
        {
            this.transform.localScale = inScale;

            if (null != gizmoManager)
            {
                gizmoManager.objectScale = inScale.x;
            }

            RecordResetInfo();
        }
        #endregion

        #region [sync with multiplayer]
        /// <summary>
        /// Returns false only when user data is available and the owner id differs from mine. It
        /// returns true when the data manager or current user is missing. For example, an empty
        /// owner string with a logged-in user gives false.
        /// </summary>
        public bool IsMyOwnModel()
        {
            if (null != VRMeetingDataManager.instance
                && VRMeetingDataManager.instance.UsersData.Me != null
                && !string.Equals(modelControlOwner, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when user data and co-owner data exist and my id is among the co-owners.
        /// </summary>
        public bool IsCoOwner()
        {
            if (null != VRMeetingDataManager.instance
                && VRMeetingDataManager.instance.UsersData.Me != null
                && null != modelCoOwnerData
                && modelCoOwnerData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Owners may always remove. Other users depend on the model viewing device's setting, and
        /// are denied when that device is absent.
        /// </summary>
        public bool CanRemoveModel()
        {
            bool isMyModel = IsMyOwnModel();
            if (isMyModel)
            {
                return true;
            }
            else
            {
                if (null != ModelViewingDevice.instance)
                {
                    return ModelViewingDevice.instance.CanRemoveModel;
                }
            }
            return false;
        }
        public bool UseVfbNewContextMenu()
        {
            return true;
        }

        /// <summary>
        /// True when the stored requesting user equals my id, which is set by
        /// SendRequestControlMessage.
        /// </summary>
        public bool IsCoOwnRequestingUser()
        {
            if (null != VRMeetingDataManager.instance
                && VRMeetingDataManager.instance.UsersData.Me != null
                && null != modelCoOwnerData
                && modelCoOwnerData.requestingUser.Equals(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Locked models and non-VR mode on mobile platforms both disable the gizmo and grabbable.
        /// </summary>
        public bool CanUseGizmo()
        {
            bool result = !IsLocked;
            if (VRSystem.instance.IsNonVRMode && Application.isMobilePlatform)
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Uses the spectator camera when spectator view is on and that camera exists, otherwise
        /// the HMD eye. All distance-based sizing and the handle flip test use this position.
        /// </summary>
        private Transform GetHMDCameraEyeTransform()
        {
            if (VRSystem.instance.HmdManager.IsSpectatorViewActive
                && null != VRMeetingDebugManager.instance.SpectatorCamera)
            {
                return VRMeetingDebugManager.instance.SpectatorCamera.transform;
            }
            else
            {
                return VRSystem.instance.HmdManager.CameraEyeObj.transform;
            }
        }
        #endregion

        #region model outline
        /// <summary>
        /// True if any child outline controller reports transparent mode.
        /// </summary>
        public bool IsTransparentMode()
        {
            ModelOutlineController[] controllers = this.gameObject.GetComponentsInChildren<ModelOutlineController>();
            foreach (ModelOutlineController controller in controllers)
            {
                if (controller.IsTransparentMode)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region controlling model message schedul
        /// <summary>
        /// Records me as requester locally before messaging the owner, so IsCoOwnRequestingUser
        /// becomes true immediately.
        /// </summary>
        public void SendRequestControlMessage()
        {
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            modelCoOwnerData.requestingUser = selfId;
            VRMeetingMultiplayerManager.instance.Send3DModelRequestControlContentWindowMessage(this.ObjectId, this.modelControlOwner, selfId);
        }

        /// <summary>
        /// Clears the request only locally and raises a status event; no message is sent.
        /// </summary>
        public void CancelRequestControl()
        {
            Debug.Log("[ModelControl][CancelRequestControl][Enter]");
            modelCoOwnerData.requestingUser = string.Empty;
            EventBus.TriggerEvent<ModelRequestControlStatusChangedEvent>(new ModelRequestControlStatusChangedEvent(this.ObjectId));
            Debug.Log("[ModelControl][CancelRequestControl][Leave]");
        }

        /// <summary>
        /// Tells the owner this user withdraws a control request. Local requestingUser is left
        /// unchanged here.
        /// </summary>
        public virtual void SendUnrequestControlMessage()
        {
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log($"[ModelControl][SendUnrequestControlMessage] model id : {ObjectId}, owner : {this.modelControlOwner}, requester id : {selfId}");
            VRMeetingMultiplayerManager.instance.Send3DModelUnrequestControlMessage(this.ObjectId, this.modelControlOwner, selfId);
            Debug.Log("[ModelControl][SendUnrequestControlMessage][Leave]");
        }

        /// <summary>
        /// The flag is flipped before the server update so the payload carries the new value. Other
        /// users are messaged only after the server succeeds. On error the local flag stays
        /// flipped.
        /// </summary>
        public void OnToggleAutoRot()
        {
            this.autoRotate = !this.autoRotate;
            UpdateCoOwnerDataToServer((inStr) =>
            {
                Debug.Log($"[ModelControl][OnToggleAutoRot][Result] modelId : {ObjectId}, Owner : {this.modelControlOwner}, autoRotate :{this.autoRotate}");
                SendAutoRotMessage();
            },
            (inErr) =>
            {
                Debug.LogError("[ModelControl][OnToggleAutoRot] Send web request error : " + inErr);
            });
        }

        /// <summary>
        /// Broadcasts the current auto-rotate state, read after the server update.
        /// </summary>
        private void SendAutoRotMessage()
        {
            Debug.Log("[ModelControl][SendAutoRotMessage][Enter]");
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log($"[ModelControl][SendAutoRotMessage] model id : {ObjectId}, owner : {this.modelControlOwner}, requester id : {selfId}");
            VRMeetingMultiplayerManager.instance.Send3DModelSetAutoRotateMessage(this.ObjectId, this.modelControlOwner, selfId, this.IsAutoRotating);
            Debug.Log("[ModelControl][SendAutoRotMessage][Leave]");
        }

        /// <summary>
        /// Lock and unlock messages carry the same three ids and differ only in the manager call.
        /// </summary>
        public void SendLockMessage()
        {
            Debug.Log("[ModelControl][SendLockMessage][Enter]");
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log($"[ModelControl][SendLockMessage] model id : {ObjectId}, owner : {this.modelControlOwner}, requester id : {selfId}");
            VRMeetingMultiplayerManager.instance.Send3DModelLockMessage(this.ObjectId, this.modelControlOwner, selfId);
            Debug.Log("[ModelControl][SendLockMessage][Leave]");
        }
        public void SendUnLockMessage()
        {
            Debug.Log("[ModelControl][SendUnLockMessage][Enter]");
            string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log($"[ModelControl][SendUnLockMessage] model id : {ObjectId}, owner : {this.modelControlOwner}, requester id : {selfId}");
            VRMeetingMultiplayerManager.instance.Send3DModelUnLockMessage(this.ObjectId, this.modelControlOwner, selfId);
            Debug.Log("[ModelControl][SendUnLockMessage][Leave]");
        }

        /// <summary>
        /// Sets the flag first so it is included in the server payload. The lock or unlock message
        /// goes out only on success. On error a status event lets the UI refresh, while the local
        /// flag stays set.
        /// </summary>
        public void SetLock(bool inIsLocked)
        {
            Debug.Log("[ModelControl][SetLock]");
            this.isLocked = inIsLocked;

            UpdateCoOwnerDataToServer((inStr) =>
            {
                Debug.Log($"[ModelControl][SetLock][Result] modelId : {ObjectId}, Owner : {this.modelControlOwner}, isLocked :{this.isLocked}");
                if (inIsLocked)
                {
                    SendLockMessage();
                }
                else
                {
                    SendUnLockMessage();
                }
            },
            (inErr) =>
            {
                Debug.LogError("[ModelControl][SetLock] Send web request error : " + inErr);
                EventBus.TriggerEvent<ModelRequestControlStatusChangedEvent>(new ModelRequestControlStatusChangedEvent(this.ObjectId));
            });
        }

        /// <summary>
        /// Sends a full state snapshot, not only co-owner data. Either callback may be null and is
        /// then skipped after logging.
        /// </summary>
        public void UpdateCoOwnerDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[ModelControl][UpdateCoOwner][Enter]");
            VRMeetingMultiplayerManager.instance.UpdateCoOwnerDataToServer(
                this.ObjectId,
                this.modelControlOwner,
                this.modelCoOwnerData.coOwnerIds,
                this.transform.position,
                this.transform.rotation,
                this.transform.localScale,
                this.lastWriteTimeStamp,
                this.isLocked,
                this.autoRotate,
                this.createTimeStamp,
                this.ownerName,
                this.fileSize,
                (inStr) =>
            {
                Debug.Log($"[ModelControl][UpdateCoOwner][Result] modelId : {ObjectId}, Owner : {this.modelControlOwner}, reason :{inStr}");
                if (null != inCb)
                {
                    inCb(inStr);
                }
            },
            (inErr) =>
            {
                Debug.LogError("[ModelControl][UpdateCoOwner] Send web request error : " + inErr);
                if (null != inErrCb)
                {
                    inErrCb(inErr);
                }
            });
            Debug.Log("[ModelControl][UpdateCoOwner][Leave]");
        }

        /// <summary>
        /// Removes the id locally, tells the sync manager whether any co-owners remain, and raises
        /// the status event before the server call. Local state and UI change even if the request
        /// later fails.
        /// </summary>
        public void RemoveCoOwner(string inCoOwnerId, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[ModelControl][RemoveCoOwner][Enter] inCoOwnerId : " + inCoOwnerId);
            this.modelCoOwnerData.RemoveCoOwnerId(inCoOwnerId);

            // Updated as priority.
            VRMeetingMultiplayerTransformSyncManager.instance.UpdateCoOwner(this.ObjectId.ToString(), this.modelCoOwnerData.IsCoOwnerEmpty());
            EventBus.TriggerEvent<ModelRequestControlStatusChangedEvent>(new ModelRequestControlStatusChangedEvent(this.ObjectId));

            // Update control owner server.
            VRMeetingMultiplayerManager.instance.UpdateCoOwnerDataToServer(
                this.ObjectId,
                this.modelControlOwner,
                this.modelCoOwnerData.coOwnerIds,
                this.transform.position,
                this.transform.rotation,
                this.transform.localScale,
                this.lastWriteTimeStamp,
                this.isLocked,
                this.autoRotate,
                this.createTimeStamp,
                this.ownerName,
                this.fileSize,
                (inStr) =>
                {
                    Debug.Log($"[ModelControl][RemoveCoOwner][Result] modelId : {ObjectId}, Owner : {this.modelControlOwner}, requesterId : {inCoOwnerId}, reason :{inStr}");
                    if (null != inCb)
                    {
                        inCb(inStr);
                    }
                },
                (inErr) =>
                {
                    Debug.LogError("[ModelControl][RemoveCoOwner] Send web request error : " + inErr);
                    if (null != inErrCb)
                    {
                        inErrCb(inErr);
                    }
                });
            Debug.Log("[ModelControl][RemoveCoOwner][Leave]");
        }



        WaitingRequest3DModelControlUiController waitingRequestControllerUi;
        /// <summary>
        /// The UI is created lazily, and only for a show request; hiding when none exists does
        /// nothing. A failed instantiate is logged and leaves the field null.
        /// </summary>
        public void ShowWaitingRequestControlUi(bool inShow)
        {
            Debug.Log("[ModelControl][ShowWaitingRequestControlUi][Enter] inShow : " + inShow);

            if (inShow && null == waitingRequestControllerUi)
            {
                GameObject uiObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.waitingRequest3DModelControlUiPrefab, Vector3.zero, Quaternion.identity);
                if (null != uiObj)
                {
                    waitingRequestControllerUi = uiObj.GetComponent<WaitingRequest3DModelControlUiController>();
                    waitingRequestControllerUi.initialize(this);
                }
                else
                {
                    Debug.LogError("[ModelControl][ShowWaitingRequestControlUi] Create PDSWaitingRequestWindowControlUiController UI failed");
                }
            }

            if (null != waitingRequestControllerUi)
            {
                waitingRequestControllerUi.Show(inShow);
            }
            Debug.Log("[ModelControl][ShowWaitingRequestControlUi][Leave]");
        }

        /// <summary>
        /// Reports the UI object's own active flag; false when it was never created.
        /// </summary>
        public virtual bool IsShowingWaitingRequestControlUi()
        {
            Debug.Log("[ModelControl][IsShowingWaitingRequestControlUi][Enter]");
            if (null != waitingRequestControllerUi)
            {
                Debug.Log("[ModelControl][IsShowingWaitingRequestControlUi][Leave] showing : " + waitingRequestControllerUi.gameObject.activeSelf);
                return waitingRequestControllerUi.gameObject.activeSelf;
            }
            Debug.Log("[ModelControl][IsShowingWaitingRequestControlUi][Enter] showing : false");
            return false;
        }

        Request3DModelControlUiController requestControlUi;
        /// <summary>
        /// Creates the request UI on first show. The requester id is passed on every call,
        /// including hide calls.
        /// </summary>
        public virtual void ShowSomeoneRequestControlUi(bool inShow, string inRequesterId)
        {
            Debug.Log($"[ModelControl][ShowSomeoneRequestControlUi][Enter] inShow : {inShow}, inRequesterId : {inRequesterId}");

            if (inShow && null == requestControlUi)
            {
                GameObject uiObj = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.request3DModelControlUiPrefab, Vector3.zero, Quaternion.identity);
                if (null != uiObj)
                {
                    requestControlUi = uiObj.GetComponent<Request3DModelControlUiController>();
                    requestControlUi.initialize(this);
                }
                else
                {
                    Debug.LogError("[ModelControl][ShowSomeoneRequestControlUi] Create Request3DModelControlUiController UI failed");
                }
            }

            if (null != requestControlUi)
            {
                requestControlUi.SetRequesterIdAndShowInfo(inRequesterId);
                requestControlUi.Show(inShow);
            }
            Debug.Log("[ModelControl][ShowSomeoneRequestControlUi][Leave]");
        }

        /// <summary>
        /// False when the request UI was never created.
        /// </summary>
        public virtual bool IsRequestControlUiShowing()
        {
            if (null != requestControlUi)
            {
                return requestControlUi.gameObject.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Acts as if the reject button had been clicked, but only while the request UI is visible.
        /// </summary>
        public void ForceRejectRequestPermissionControl()
        {
            Debug.Log("[ModelControl][ForceRejectRequestPermissionControl][Enter]");
            if (null != requestControlUi
                && requestControlUi.gameObject.activeSelf)
            {
                requestControlUi.OnRejectBtnClick();
            }
            Debug.Log("[ModelControl][ForceRejectRequestPermissionControl][Leave]");
        }

        /// <summary>
        /// Does nothing when there are already no co-owners. Otherwise the id string is cleared and
        /// the sync manager, server and listeners are updated without callbacks.
        /// </summary>
        public void ForceRemoveCoOwners()
        {
            if (!this.modelCoOwnerData.IsCoOwnerEmpty())
            {
                this.modelCoOwnerData.coOwnerIds = string.Empty; // clear all coOwners
                UpdateCoOwner(null, null);
            }
        }

        /// <summary>
        /// The sync manager is updated first, then the server request is started, then the status
        /// event fires.
        /// </summary>
        void UpdateCoOwner(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Updated as priority.
            VRMeetingMultiplayerTransformSyncManager.instance.UpdateCoOwner(this.ObjectId.ToString(), this.modelCoOwnerData.IsCoOwnerEmpty());
            UpdateCoOwnerDataToServer(inCb, inErrCb); // Update control owner server.

            EventBus.TriggerEvent<ModelRequestControlStatusChangedEvent>(new ModelRequestControlStatusChangedEvent(this.ObjectId));
        }
        #endregion

        #region grabbing
        /// <summary>
        /// Measures from the head object, not the eye. A release more than 1.5 units away moves the
        /// model to the menu manager's position 1.0 in front of the player. For example, a release
        /// at 2.3 is snapped back.
        /// </summary>
        void CheckGrabEndPos(Transform inTransform)
        {
            float distanceCamera2Obj = Vector3.Distance(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, inTransform.position);

            float safeDistance = 1.5f;
            if (distanceCamera2Obj > safeDistance)
            {
                Debug.LogError("[ModelControl][CheckGrabEndPos] Release pos too far! distance: " + distanceCamera2Obj);
                Vector3 targetPos = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1.0f);
                this.transform.position = targetPos;
            }
        }
        #endregion
    }
}
