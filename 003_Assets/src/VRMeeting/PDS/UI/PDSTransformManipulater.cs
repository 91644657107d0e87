/*
 * Lets a user move, rotate or scale a target transform by pointing a controller or hand-tracking
 * ray at gizmo handles. Each press-down handler records the start state, sets one per-hand mode
 * flag, subscribes a guide-line drawer and fires the start callback. Update then runs the matching
 * Do* method every frame and fires the update callback; on trigger or pinch release it restores
 * parenting, visuals and lines and fires the end callback. With no drag active, Update resizes the
 * gizmo by head distance and places the option buttons. IsDraggingByOthers blocks presses and
 * Update, and cancels a local drag without callbacks.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Commands;
using VRMeeting.Gizmo3D;

namespace VRMeeting.PDS.UI {
    /// <summary>
    /// A MonoBehaviour placed on the gizmo root. Its own transform is the manipulator center: the
    /// drag planes are anchored at it, moves carry the target along as a child, and it snaps back
    /// onto the target after a rotation. Press handlers must be called with the hand whose ray hit
    /// a handle, and SetTargetTransform must be called first, because most paths dereference
    /// targetTransform without a null check.
    /// </summary>
    public class PDSTransformManipulater : MonoBehaviour {
        #region private serializable fields
        /// <summary>
        /// Handle objects that are hidden for the length of a drag and shown again on release.
        /// Update also averages their world positions to find the horizontal center for the option
        /// buttons, so the array is expected to hold at least one entry.
        /// </summary>
        [SerializeField]
        private GameObject[] visuals;

        [SerializeField]
        private GameObject blueLine;

        /// <summary>
        /// Root of the option buttons, which Update repositions above the gizmo each frame. When it
        /// is left unassigned, that placement step is skipped.
        /// </summary>
        [SerializeField]
        private Transform optionBtnsTransform;

        /// <summary>
        /// Height of the option buttons above the gizmo center, multiplied by the gizmo's current Y
        /// scale so the gap grows and shrinks with the auto-sizing done in Update.
        /// </summary>
        [SerializeField]
        private float optionBtnsHeightOffset = 0.1f;

        /// <summary>
        /// Indexed by (int)MovePlane, so element order must match the enum values. Each element's
        /// position relative to the gizmo center gives the drag plane's normal, and its rotation
        /// orients the grid and depth rule in the move guide lines.
        /// </summary>
        [SerializeField]
        private Transform[] movePlaneTransforms;

        /// <summary>
        /// Reference frame re-aimed at each scale or rotate press. Its up axis is the scale plane's
        /// normal, and its local X axis measures sideways ray travel during rotation. It is
        /// unparented while rotating so pivot changes cannot move it, and it is re-parented under
        /// the gizmo with identity rotation on release.
        /// </summary>
        [SerializeField]
        private GameObject lookAtUserGo;

        /// <summary>
        /// Turned about one local axis during a rotate drag; its world rotation is copied onto the
        /// target every frame. Its local rotation is reset to identity on release, after the gizmo
        /// has adopted the target's rotation.
        /// </summary>
        [SerializeField]
        private GameObject pivotTransform;
        #endregion

        #region private nonserializable fields
        /// <summary>
        /// Chosen by whichever rotate press came last, and read both by DoRotateBasedOnPlane and by
        /// the rotation guide lines.
        /// </summary>
        private RotateAxis curRotateAxis = RotateAxis.RotateY;
        private Transform targetTransform = null; // The transform we are transforming(Manipulating)

        /// <summary>
        /// World distance the move plane shifts on each touchpad up or down press. For example,
        /// five presses shift it 0.05 along the move normal.
        /// </summary>
        private readonly float changeDepthStep = 0.01f;
        /// <summary>
        /// Six flags, one per mode and hand. The press handlers set the one for the pressing hand,
        /// Update clears it on release, and the force-stop methods clear all of them. When every
        /// flag is false, Update treats the gizmo as idle.
        /// </summary>
        private bool isRotateRightHandPressed = false;
        private bool isRotateLeftHandPressed = false;
        private bool isScaleRightHandPressed = false;
        private bool isScaleLeftHandPressed = false;
        private bool isMoveRightHandPressed = false;
        private bool isMoveLeftHandPressed = false;
        /// <summary>
        /// While true, Update returns before doing anything, and every press handler logs an error
        /// and returns without starting a drag.
        /// </summary>
        private bool isDraggingByOthers = false; // Others are dragging

        /// <summary>
        /// Remembered from the move press so that the move guide lines can look up the matching
        /// plane transform.
        /// </summary>
        private MovePlane curMovePlane;

        /// <summary>
        /// Set by SetStartDragPos from the ray's hit point. For rotation it is then replaced by the
        /// point where the ray meets the rotation plane, which is the reference for measuring
        /// sideways travel.
        /// </summary>
        private Vector3 startDragPos;
        /// <summary>
        /// Horizontal unit vector from the gizmo center toward the camera rig, fixed at press time.
        /// It is the normal of the plane the rotation ray is intersected with.
        /// </summary>
        private Vector3 startDragRotateNormal;
        /// <summary>
        /// World position of the grabbed scale handle at press time. The scale guide lines use it
        /// as the direction of the measuring line.
        /// </summary>
        private Vector3 startDragScaleSpherePos = Vector3.zero;
        /// <summary>
        /// Target position at press time, used as the anchor point for every guide-line drawer.
        /// </summary>
        private Vector3 startTargetTransformPos;
        /// <summary>
        /// A point on the move plane. It starts as the gizmo center at press time, and only the
        /// depth commands shift it afterwards.
        /// </summary>
        private Vector3 originalManipulterPos;
        /// <summary>
        /// Unit vector from the gizmo center toward the chosen move-plane transform; it serves as
        /// the move plane's normal and as the depth-step direction.
        /// </summary>
        private Vector3 startMoveDragNormal;
        /// <summary>
        /// The target's local scale captured at scale press. Only its X component is read when the
        /// new scale is computed.
        /// </summary>
        private Vector3 startDragTargetScale = Vector3.one;
        /// <summary>
        /// Distance from the gizmo center to the grabbed scale handle at press. It is the
        /// denominator of the scale ratio, so a handle sitting exactly at the center would make
        /// that ratio divide by zero.
        /// </summary>
        private float startScaleDragToCenterDis;
        /// <summary>
        /// Pivot local Euler angle on the rotated axis at press. Each frame's offset is added to
        /// this value rather than to the current angle, so the rotation never accumulates drift.
        /// </summary>
        private float startDragXRot;
        private float startDragYRot;
        private float startDragZRot;
        /// <summary>
        /// Pivot world pose at press. It is used as the fixed origin and start orientation of the
        /// rotation guide circle and its white reference line.
        /// </summary>
        private Vector3 startRotatePivotPos;
        private Quaternion startRotatePivotQuat;

        /// <summary>
        /// Set externally when another participant starts or stops dragging the same object.
        /// </summary>
        public bool IsDraggingByOthers
        {
            get => isDraggingByOthers;
            set
            {
                // Only a transition from false to true cancels a local drag. Setting it to true
                // again while it is already true does not repeat the cancel.
                if (!isDraggingByOthers)
                {
                    if (value)
                    {
                        ForceStopDraggingWithoutExecCb();
                    }
                }
                isDraggingByOthers = value;
                Debug.Log("[PDSTransformManipulater][IsDraggingByOthers] Set isDraggingByOthers to : "
                    + isDraggingByOthers);
            }
        }

        /// <summary>
        /// Single-slot hooks, so setting one replaces any previous delegate and never combines
        /// them. Each is invoked with the Hand of the drag as its argument, and each is checked for
        /// null before the call.
        /// </summary>
        private CallbackDefs.ObjDelegate startScaleCallback = null;
        private CallbackDefs.ObjDelegate startRotateCallback = null;
        private CallbackDefs.ObjDelegate startMoveCallback = null;
        private CallbackDefs.ObjDelegate updateScaleCallback = null;
        private CallbackDefs.ObjDelegate updateRotateCallback = null;
        private CallbackDefs.ObjDelegate updateMoveCallback = null;
        private CallbackDefs.ObjDelegate endScaleCallback = null;
        private CallbackDefs.ObjDelegate endRotateCallback = null;
        private CallbackDefs.ObjDelegate endMoveCallback = null;

        /// <summary>
        /// Created lazily on a move press and subscribed to the depth step methods. They are
        /// unregistered and dropped on release, on a force stop and on destroy.
        /// </summary>
        private ObjDragIncreaseDepthCommand incDepthCmdForRightHand = null;
        private ObjDragDecreaseDepthCommand decDepthCmdForRightHand = null;

        private ObjDragIncreaseDepthCommand incDepthCmdForLeftHand = null;
        private ObjDragDecreaseDepthCommand decDepthCmdForLeftHand = null;

        //tangentHalfFovDegree is the value of Mathf.Tan(BRARIBEX VIVE focus FOVx/2 / 180 * Mathf.PI)
        private static readonly float tangentHalfFovDegree = 1.428148f;

        /// <summary>
        /// Multiplier in the on-screen size formula in Update. It is also the smallest local scale
        /// that DoScaleAlongPlane lets the target reach.
        /// </summary>
        private static readonly float ratioOfHalfScreen = 0.25f;



        /// <summary>
        /// Chosen at press by whether the pressing hand's control carries a hand manager. It picks
        /// hand-ray or controller transforms for the ray, and it allows a pinch-up as well as a
        /// trigger release to end the drag.
        /// </summary>
        private bool isUseHandTracking = false;

        /// <summary>
        /// Collider transform hit by the scale press ray. It is read every frame by
        /// DoScaleAlongPlane and the scale guide lines, so it must outlive the drag.
        /// </summary>
        private Transform startDragScaleSphereTrans;

        #endregion
        #region MonoBehaviour functions
        /// <summary>
        /// Removes every registration this component holds, so that the hotkey manager and
        /// DrawLineManager keep no delegates pointing to a destroyed object.
        /// </summary>
        private void OnDestroy() {
            UnRegThenDestroyOperateDepthCommands(Hand.RIGHT);
            UnRegThenDestroyOperateDepthCommands(Hand.LEFT);
            UnRegOnFirstHandHoverEnter();
            UnRegOnLastHandHoverExit();
            UnRegAllGuideLines();
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Must be called before any press handler or Update work; Update returns at once while
        /// this is null.
        /// </summary>
        public void SetTargetTransform(Transform inTrans) {
            Debug.Log("[PDSTransformManipulater][SetTargetTransform][Enter]");
            targetTransform = inTrans;
            Debug.Log("[PDSTransformManipulater][SetTargetTransform][Leave]");
        }

        /// <summary>
        /// Each setter replaces the stored hook for one phase of one mode; the matching Clear
        /// method sets it back to null.
        /// </summary>
        public void SetStartScaleCallback(CallbackDefs.ObjDelegate inCb) {
            startScaleCallback = inCb;
        }
        public void SetStartRotateCallback(CallbackDefs.ObjDelegate inCb) {
            startRotateCallback = inCb;
        }
        public void SetStartMoveCallback(CallbackDefs.ObjDelegate inCb) {
            startMoveCallback = inCb;
        }

        public void SetUpdateScalingCallback(CallbackDefs.ObjDelegate inCb) {
            updateScaleCallback = inCb;
        }
        public void SetUpdateRotatingCallback(CallbackDefs.ObjDelegate inCb) {
            updateRotateCallback = inCb;
        }
        public void SetUpdateMovingCallback(CallbackDefs.ObjDelegate inCb) {
            updateMoveCallback = inCb;
        }

        public void SetEndScaleCallback(CallbackDefs.ObjDelegate inCb) {
            endScaleCallback = inCb;
        }
        public void SetEndRotateCallback(CallbackDefs.ObjDelegate inCb) {
            endRotateCallback = inCb;
        }
        public void SetEndMoveCallback(CallbackDefs.ObjDelegate inCb) {
            endMoveCallback = inCb;
        }

        /// <summary>
        /// Clearing a hook only stops its future invocations; any drag in progress keeps running.
        /// </summary>
        public void ClearStartScaleCallback() {
            startScaleCallback = null;
        }
        public void ClearStartRotateCallback() {
            startRotateCallback = null;
        }
        public void ClearStartMoveCallback() {
            startMoveCallback = null;
        }

        public void ClearUpdateScalingCallback() {
            updateScaleCallback = null;
        }
        public void ClearUpdateRotatingCallback() {
            updateRotateCallback = null;
        }
        public void ClearUpdateMovingCallback() {
            updateMoveCallback = null;
        }

        public void ClearEndScaleCallback() {
            endScaleCallback = null;
        }
        public void ClearEndRotateCallback() {
            endRotateCallback = null;
        }
        public void ClearEndMoveCallback() {
            endMoveCallback = null;
        }

        /// <summary>
        /// Starts a scale drag. It records the grabbed handle, aims the reference frame at it,
        /// captures the handle distance and the target's scale and position, hides the handles and
        /// subscribes the scale guide lines. The inInfo control for the pressing hand must carry a
        /// raycast hit, because .Value on an empty nullable throws.
        /// </summary>
        public void OnScaleBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnScaleBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnScaleBtnPressDown] Other user is dragging");
                return;
            }

            // For a Hand value that is neither right nor left, both scale flags stay false, so
            // Update never runs a scale step. The code below still reads startDragScaleSphereTrans
            // from an earlier press.
            if (Hand.RIGHT == inHand) {
                isUseHandTracking = null != inInfo.RightControl.handManager;
                isScaleRightHandPressed = true;
                isScaleLeftHandPressed = false;
                startDragScaleSphereTrans = inInfo.RightControl.raycastHit.Value.collider.transform;
                startDragScaleSpherePos = startDragScaleSphereTrans.position;
            } else if (Hand.LEFT == inHand) {
                isUseHandTracking = null != inInfo.LeftControl.handManager;
                isScaleRightHandPressed = false;
                isScaleLeftHandPressed = true;
                startDragScaleSphereTrans = inInfo.LeftControl.raycastHit.Value.collider.transform;
                startDragScaleSpherePos = startDragScaleSphereTrans.position;
            } else {
                isScaleRightHandPressed = false;
                isScaleLeftHandPressed = false;
            }
            SetStartDragPos(inHand, inInfo);

            // LookRotation(center-to-handle, gizmo up) turns the frame's forward toward the
            // handle. Its up axis, which becomes the scale plane normal, is therefore
            // perpendicular to the handle direction, so that direction lies inside the plane.
            if (null != startDragScaleSphereTrans) {
                lookAtUserGo.transform.rotation = Quaternion.LookRotation(
                    startDragScaleSphereTrans.position - transform.position, transform.up);
            }
            if (isScaleRightHandPressed) {
                var originOfRay = Vector3.zero;
                var normalRayDir = Vector3.one;
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            } else if (isScaleLeftHandPressed) {
                var originOfRay = Vector3.zero;
                var normalRayDir = Vector3.one;
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
                }
            }

            var centerSpherePos = transform.position;
            var lookAtPlaneNormal = lookAtUserGo.transform.up;
            var raySphereIntersectPoint = Vector3.zero;
            // Example: handle at (0.5, 0, 0) with the center at the origin gives 0.5, so a later
            // ray distance of 1.0 doubles the scale.
            startScaleDragToCenterDis = Vector3.Magnitude(startDragScaleSphereTrans.position - centerSpherePos);

            startDragTargetScale = targetTransform.localScale;

            // The handles are hidden before the callback runs; they are restored only by release
            // or by ForceStopDraggingWithoutExecCb.
            ShowVisual(false);
            ShowLines(false);

            if (null != targetTransform) {
                startTargetTransformPos = targetTransform.position;
            } else {
                startTargetTransformPos = Vector3.zero;
            }

            // Adds to the multicast event. A second press without a release in between would
            // subscribe the drawer twice, and UnRegAllGuideLines removes only one of those entries
            // per call.
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForScaling;

            if (null != startScaleCallback) {
                startScaleCallback(inHand);
            }
            Debug.Log("[PDSTransformManipulater][OnScaleBtnPressDown][Leave]");
        }

        /// <summary>
        /// Starts a rotation about the pivot's local X axis. The axis must be stored before the
        /// shared setup, which reads it to pick the reference frame's up hint.
        /// </summary>
        public void OnRotateXBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnRotateXBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnRotateXBtnPressDown] Other user is dragging");
                return;
            }

            curRotateAxis = RotateAxis.RotateX;
            RotateBtnPressDownProcess(inHand, inInfo, RotateAxis.RotateX);

            ShowVisual(false);
            ShowLines(false);

            if (null != startRotateCallback) {
                startRotateCallback(inHand);
            }
            Debug.Log("[PDSTransformManipulater][OnRotateXBtnPressDown][Leave]");
        }

        public void OnRotateYBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnRotateYBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnRotateYBtnPressDown] Other user is dragging");
                return;
            }

            curRotateAxis = RotateAxis.RotateY;
            RotateBtnPressDownProcess(inHand, inInfo, RotateAxis.RotateY);

            ShowVisual(false);
            ShowLines(false);

            if (null != startRotateCallback) {
                startRotateCallback(inHand);
            }
            Debug.Log("[PDSTransformManipulater][OnRotateYBtnPressDown][Leave]");
        }

        public void OnRotateZBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnRotateZBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnRotateZBtnPressDown] Other user is dragging");
                return;
            }

            curRotateAxis = RotateAxis.RotateZ;
            RotateBtnPressDownProcess(inHand, inInfo, RotateAxis.RotateZ);

            ShowVisual(false);
            ShowLines(false);

            if (null != startRotateCallback) {
                startRotateCallback(inHand);
            }
            Debug.Log("[PDSTransformManipulater][OnRotateZBtnPressDown][Leave]");
        }

        /// <summary>
        /// Shared rotate setup. It records the start angle on the chosen axis and builds a
        /// user-facing reference plane through the gizmo center. Its start point is the spot where
        /// the ray meets that plane, so that later frames can measure sideways travel against it.
        /// </summary>
        private void RotateBtnPressDownProcess(Hand inHand, InputInfo inInfo, RotateAxis inRotateAxis) {

            if (Hand.RIGHT == inHand) {
                isUseHandTracking = null != inInfo.RightControl.handManager;
                isRotateRightHandPressed = true;
                isRotateLeftHandPressed = false;
            } else if (Hand.LEFT == inHand) {
                isUseHandTracking = null != inInfo.LeftControl.handManager;
                isRotateRightHandPressed = false;
                isRotateLeftHandPressed = true;
            } else {
                isRotateRightHandPressed = false;
                isRotateLeftHandPressed = false;
            }

            SetStartDragPos(inHand, inInfo);

            // The camera rig position is flattened to the gizmo's height, so the normal is
            // horizontal and the rotation plane stands upright between the gizmo and the user.
            startDragRotateNormal = (
                new Vector3(VRSystem.instance.CameraRigRoot.transform.position.x, transform.position.y,
                VRSystem.instance.CameraRigRoot.transform.position.z) - transform.position).normalized;

            // Detaching keeps the frame's world pose fixed while the pivot and gizmo turn, so the
            // local X measurements in DoRotateBasedOnPlane stay in one stable frame for the whole
            // drag.
            lookAtUserGo.transform.SetParent(null);
            // With forward set to the plane normal and up set to the rotation axis, the frame's
            // local X runs across the axis inside the plane; sideways ray travel along it becomes
            // the angle.
            if (RotateAxis.RotateX == inRotateAxis) {
                startDragXRot = pivotTransform.transform.localRotation.eulerAngles.x;
                lookAtUserGo.transform.rotation = Quaternion.LookRotation(startDragRotateNormal, transform.right);
            } else if (RotateAxis.RotateY == inRotateAxis) {
                startDragYRot = pivotTransform.transform.localRotation.eulerAngles.y;
                // The up hint is flipped when the gizmo is upside down relative to world up, so
                // that a drag in one direction turns the object the same visual way in both cases.
                if (Vector3.Dot(transform.up, Vector3.up) >= 0f) {
                    lookAtUserGo.transform.rotation = Quaternion.LookRotation(startDragRotateNormal, transform.up);
                } else {
                    lookAtUserGo.transform.rotation = Quaternion.LookRotation(startDragRotateNormal, -transform.up);
                }
            } else if (RotateAxis.RotateZ == inRotateAxis) {
                startDragZRot = pivotTransform.transform.localRotation.eulerAngles.z;
                lookAtUserGo.transform.rotation = Quaternion.LookRotation(startDragRotateNormal, transform.forward);
            }

            // Captured after the frame is aimed, so that the rotation guide lines have a fixed
            // origin and reference direction even as the pivot turns.
            startRotatePivotPos = pivotTransform.transform.position;
            startRotatePivotQuat = pivotTransform.transform.rotation;

            // When the hand is neither right nor left, the right hand's ray is used.
            var originOfRay = Vector3.zero;
            var normalRayDir = Vector3.one;
            if (isRotateRightHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            } else if (isRotateLeftHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
                }
            } else {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            }

            // Overwrites the raycast hit from SetStartDragPos with the ray-plane intersection, so
            // that start and current points lie on the same plane. If the ray runs parallel to the
            // plane or away from it, the hit point is kept.
            var planePoint = transform.position;
            var planeNormal = startDragRotateNormal;
            var outIntersectPoint = Vector3.zero;
            if (IsRayIntersectWithPlane(originOfRay, normalRayDir, planePoint, planeNormal, out outIntersectPoint)) {
                startDragPos = outIntersectPoint;
            }

            if (null != targetTransform) {
                startTargetTransformPos = targetTransform.position;
            } else {
                startTargetTransformPos = Vector3.zero;
            }

            // Rotation does not parent the target; DoRotateBasedOnPlane copies the pivot's
            // rotation onto it every frame instead.
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForRotating;
        }

        /// <summary>
        /// Starts a move constrained to the plane facing the front XY plane transform. The target
        /// is parented to the gizmo after the setup, so it keeps its offset from the gizmo while
        /// DoMoveAlongPlane moves the gizmo.
        /// </summary>
        public void OnMoveFrontXYPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveFrontXYPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveFrontXYPlaneBtnPressDown] Other user is dragging");
                return;
            }

            // Must run before the depth commands are registered, because their callbacks step
            // along the normal this setup stores.
            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.FrontXY);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            // SetParent keeps the target's world pose by default, so it does not jump at the
            // moment the drag starts.
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveFrontXYPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Same sequence as the front move, with the plane normal taken from the back XY plane
        /// transform.
        /// </summary>
        public void OnMoveBackXYPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveBackXYPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveBackXYPlaneBtnPressDown] Other user is dragging");
                return;
            }

            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.BackXY);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveBackXYPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Same sequence, with the normal taken from the right YZ plane transform.
        /// </summary>
        public void OnMoveRightYZPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveRightYZPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveRightYZPlaneBtnPressDown] Other user is dragging");
                return;
            }

            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.RightYZ);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveRightYZPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Same sequence, with the normal taken from the left YZ plane transform.
        /// </summary>
        public void OnMoveLeftYZPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveLeftYZPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveLeftYZPlaneBtnPressDown] Other user is dragging");
                return;
            }

            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.LeftYZ);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveLeftYZPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Same sequence, with the normal taken from the upper ZX plane transform.
        /// </summary>
        public void OnMoveUpperZXPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveUpperZXPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveUpperZXPlaneBtnPressDown] Other user is dragging");
                return;
            }

            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.UpperZX);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveUpperZXPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Same sequence, with the normal taken from the bottom ZX plane transform.
        /// </summary>
        public void OnMoveBottomZXPlaneBtnPressDown(Hand inHand, InputInfo inInfo) {
            Debug.Log("[PDSTransformManipulater][OnMoveBottomZXPlaneBtnPressDown][Enter]");
            if (isDraggingByOthers) {
                Debug.LogError("[PDSTransformManipulater][OnMoveBottomZXPlaneBtnPressDown] Other user is dragging");
                return;
            }

            MoveBtnPressDownProcess(inHand, inInfo, MovePlane.BottomZX);
            CreateDepthOperationCommandAndReg(inHand);
            DrawLineManager.Instance.OnDrawLines += DrawGuideLinesForMoving;
            targetTransform.SetParent(transform);
            ShowVisual(false);
            ShowLines(false);

            if (null != startMoveCallback) {
                startMoveCallback(inHand);
            }

            Debug.Log("[PDSTransformManipulater][OnMoveBottomZXPlaneBtnPressDown][Leave]");
        }

        /// <summary>
        /// Shared move setup. It records the hand and plane, then anchors the drag plane at the
        /// current gizmo center with a normal pointing toward the chosen plane transform.
        /// </summary>
        private void MoveBtnPressDownProcess(Hand inHand, InputInfo inInfo, MovePlane inMovePlane) {
            // Unlike the scale and rotate setups, a Hand value that is neither right nor left
            // leaves both move flags and isUseHandTracking untouched.
            if (Hand.RIGHT == inHand) {
                isUseHandTracking = null != inInfo.RightControl.handManager;
                isMoveRightHandPressed = true;
                isMoveLeftHandPressed = false;
            } else if (Hand.LEFT == inHand) {
                isUseHandTracking = null != inInfo.LeftControl.handManager;
                isMoveRightHandPressed = false;
                isMoveLeftHandPressed = true;
            }

            curMovePlane = inMovePlane;

            SetStartDragPos(inHand, inInfo);
            // This anchor is the drag plane's point; only the depth commands change it, while the
            // gizmo's own position follows the ray.
            originalManipulterPos = transform.position;
            // Example: center (0, 1, 0) and plane transform at (0, 1, 0.2) give the normal (0, 0,
            // 1), so the drag plane is the one perpendicular to Z through the anchor.
            startMoveDragNormal = (movePlaneTransforms[(int)inMovePlane].position - transform.position).normalized;

            if (null != targetTransform) {
                startTargetTransformPos = targetTransform.position;
            } else {
                startTargetTransformPos = Vector3.zero;
            }
        }

        #endregion
        #region private functions
        /// <summary>
        /// Per-frame driver. Each active mode flag runs its Do* step and update callback, then
        /// checks for trigger-up, or pinch-up when hand tracking is in use, and on release undoes
        /// that mode's setup and fires its end callback. The flags are tested one after another
        /// rather than as else-if branches, so more than one could run in the same frame.
        /// </summary>
        private void Update() {
            if (null == targetTransform) {
                return;
            }
            // Skipping the frame while another user drags stops both the local input handling and
            // the auto-resizing, so the remote side can drive the pose.
            if (isDraggingByOthers) {
                return;
            }

            // Auto-sizing runs only when no drag is active, because the scale step writes the
            // gizmo's own scale during a scale drag.
            if (false == isMoveRightHandPressed && false == isMoveLeftHandPressed &&
                false == isScaleRightHandPressed && false == isScaleLeftHandPressed &&
                false == isRotateRightHandPressed && false == isRotateLeftHandPressed) {
                // Scale grows with head distance and target size. Example: 2 m away with target
                // scale 1 gives 0.25 × 2 × 1.428148 ≈ 0.71, which the clamp below raises to 1.5;
                // 10 m with scale 2 gives about 7.14.
                float inViewScaleRatio = ratioOfHalfScreen * (transform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position).magnitude * tangentHalfFovDegree;
                if (null != targetTransform) {
                    inViewScaleRatio *= targetTransform.localScale.x;
                }
                // Clamped to the range 1.5 to 15, so the gizmo never shrinks below or grows above
                // these scale factors whatever the distance.
                if (inViewScaleRatio < 1.5f) {
                    inViewScaleRatio = 1.5f;
                }
                if (inViewScaleRatio > 15f) {
                    inViewScaleRatio = 15f;
                }
                transform.localScale = new Vector3(inViewScaleRatio, inViewScaleRatio, inViewScaleRatio);
            }

            // The drag step runs before the release check, so the frame in which the trigger comes
            // up still applies one last move.
            if (isMoveRightHandPressed) {
                DoMoveAlongPlane();
                if (null != updateMoveCallback) {
                    updateMoveCallback(Hand.RIGHT);
                }
                // The Input call checks only the right hand's trigger. The pinch test is added
                // only when hand tracking started the drag, so a pinch cannot end a controller
                // drag.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))) {

                    UnRegThenDestroyOperateDepthCommands(Hand.RIGHT);
                    isUseHandTracking = false;
                    isMoveRightHandPressed = false;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForMoving;
                    // Unparenting keeps the target where the gizmo carried it, and the gizmo stays
                    // at its new position for the next drag.
                    targetTransform.SetParent(null);
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endMoveCallback) {
                        endMoveCallback(Hand.RIGHT);
                    }
                }
            } if (isMoveLeftHandPressed) {
                DoMoveAlongPlane();
                if (null != updateMoveCallback) {
                    updateMoveCallback(Hand.LEFT);
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))) {

                    UnRegThenDestroyOperateDepthCommands(Hand.LEFT);
                    isUseHandTracking = false;
                    isMoveLeftHandPressed = false;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForMoving;
                    targetTransform.SetParent(null);
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endMoveCallback) {
                        endMoveCallback(Hand.LEFT);
                    }
                }
            } if (isScaleRightHandPressed) {
                // Scale release additionally sets the gizmo's scale to one, because the scale step
                // wrote the drag ratio into it; auto-sizing takes over again from the next idle
                // frame.
                DoScaleAlongPlane();
                if (null != updateScaleCallback) {
                    updateScaleCallback(Hand.RIGHT);
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))) {
                    isUseHandTracking = false;
                    isScaleRightHandPressed = false;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForScaling;
                    targetTransform.SetParent(null);
                    transform.localScale = Vector3.one;
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endScaleCallback) {
                        endScaleCallback(Hand.RIGHT);
                    }
                }
            } if (isScaleLeftHandPressed) {
                DoScaleAlongPlane();
                if (null != updateScaleCallback) {
                    updateScaleCallback(Hand.LEFT);
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))) {
                    isUseHandTracking = false;
                    isScaleLeftHandPressed = false;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForScaling;
                    targetTransform.SetParent(null);
                    transform.localScale = Vector3.one;
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endScaleCallback) {
                        endScaleCallback(Hand.LEFT);
                    }
                }
            } if (isRotateRightHandPressed) {
                // Rotation release snaps the gizmo onto the target's final pose and clears the
                // pivot's local rotation, so the handles line up with the rotated object for the
                // next drag.
                DoRotateBasedOnPlane();
                if (null != updateRotateCallback) {
                    updateRotateCallback(Hand.RIGHT);
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))) {
                    isUseHandTracking = false;
                    isRotateRightHandPressed = false;
                    targetTransform.SetParent(null);
                    // Re-parents the reference frame that was detached at press and resets its
                    // local rotation, so that the next press starts from the gizmo's own
                    // orientation.
                    lookAtUserGo.transform.SetParent(transform);
                    lookAtUserGo.transform.localRotation = Quaternion.identity;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForRotating;
                    // The pivot is reset before the gizmo adopts the target's rotation; together
                    // these leave the pivot's world rotation equal to the target's.
                    pivotTransform.transform.localRotation = Quaternion.identity;
                    transform.position = targetTransform.position;
                    transform.rotation = targetTransform.rotation;
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endRotateCallback) {
                        endRotateCallback(Hand.RIGHT);
                    }
                }
            } if (isRotateLeftHandPressed) {
                DoRotateBasedOnPlane();
                if (null != updateRotateCallback) {
                    updateRotateCallback(Hand.LEFT);
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT)
                    || (isUseHandTracking && HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))) {
                    isUseHandTracking = false;
                    isRotateLeftHandPressed = false;
                    targetTransform.SetParent(null);
                    lookAtUserGo.transform.SetParent(transform);
                    lookAtUserGo.transform.localRotation = Quaternion.identity;
                    DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForRotating;
                    pivotTransform.transform.localRotation = Quaternion.identity;
                    transform.position = targetTransform.position;
                    transform.rotation = targetTransform.rotation;
                    ShowVisual(true);
                    ShowLines(true);

                    if (null != endRotateCallback) {
                        endRotateCallback(Hand.LEFT);
                    }
                }
            }

            // Runs every frame, dragging or not. It places the option buttons at the average X and
            // Z of the handles, lifts them by the scaled offset above the gizmo center, and turns
            // them toward the head about the vertical axis only.
            if (null != optionBtnsTransform) {
                var pos = Vector3.zero;
                for (int i = 0; i < visuals.Length; i++) {
                    pos += visuals[i].transform.position;
                }
                // Divides by the handle count to turn the summed positions into their mean.
                pos /= visuals.Length;
                optionBtnsTransform.transform.position = new Vector3(pos.x, transform.position.y + optionBtnsHeightOffset
                    * transform.localScale.y, pos.z);
                // LookAt points the forward axis at the head. The Euler rewrite then drops the
                // pitch and adds 180° of yaw, so the forward axis points away from the head and
                // the buttons stay upright.
                optionBtnsTransform.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                optionBtnsTransform.transform.eulerAngles = new Vector3(0f,
                    optionBtnsTransform.transform.rotation.eulerAngles.y + 180f,
                    optionBtnsTransform.transform.rotation.eulerAngles.z);
            }
        }

        /// <summary>
        /// Moves the gizmo center to the point where the active hand's ray meets the move plane.
        /// Because the target is a child of the gizmo, it follows, and depth steps take effect next
        /// frame since they move the plane's anchor point.
        /// </summary>
        private void DoMoveAlongPlane() {
            Vector3 originOfRay;
            Vector3 normalRayDir;

            if (isMoveRightHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            } else if (isMoveLeftHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
                }
            } else {
                // Won't exec here
                originOfRay = Vector3.zero;
                normalRayDir = Vector3.one;
            }

            // The plane passes through the depth-adjusted anchor with the normal captured at
            // press, so ray movement along the normal cannot change the position.
            var planePoint = originalManipulterPos;
            var planeNormal = startMoveDragNormal;

            var outIntersectPoint = Vector3.zero;

            // When the ray is parallel to the plane or points away from it, the gizmo keeps last
            // frame's position. The offset plus the anchor equals the intersection point, so the
            // gizmo center lands exactly where the ray meets the plane.
            if (IsRayIntersectWithPlane(originOfRay, normalRayDir, planePoint, planeNormal, out outIntersectPoint)) {
                var dragOffset = outIntersectPoint - originalManipulterPos;
                transform.position = originalManipulterPos + dragOffset;
            }
        }

        /// <summary>
        /// Scales the target by the ratio of the ray's current distance from the center to the
        /// handle's distance at press. The ray is intersected with a plane through the center whose
        /// normal is the reference frame's up axis, so the handle direction lies inside the plane.
        /// </summary>
        private void DoScaleAlongPlane() {
            Vector3 originOfRay;
            Vector3 normalRayDir;

            if (isScaleRightHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            } else if (isScaleLeftHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
                }
            } else {
                // Won't exec here
                originOfRay = Vector3.zero;
                normalRayDir = Vector3.one;
            }

            // The gizmo center is read every frame, but the gizmo does not move during a scale
            // drag, so the plane stays put.
            var planePoint = transform.position;
            var planeNormal = lookAtUserGo.transform.up;

            var outIntersectPoint = Vector3.zero;

            if (IsRayIntersectWithPlane(originOfRay, normalRayDir, planePoint, planeNormal, out outIntersectPoint)) {
                // The scale changes only while the intersection lies on the same side of the
                // center as the grabbed handle, measured by a positive dot product. Pulling the
                // ray through to the opposite side leaves the last scale in place.
                var fromCenterToOriDir = (planePoint - startDragScaleSphereTrans.position).normalized;
                var fromCenterToIntersectPointDir = (planePoint - outIntersectPoint).normalized;
                if (Vector3.Dot(fromCenterToOriDir, fromCenterToIntersectPointDir) > 0f) {
                    var dragToCenterDis = Vector3.Magnitude(outIntersectPoint - planePoint);
                    // Example: press distance 0.5 and current distance 1.0 give ratio 2, so a
                    // starting scale of 0.3 becomes 0.6 on all three axes. Only the X component is
                    // used, so the result is always uniform.
                    var scaleRatioToSet = dragToCenterDis / startScaleDragToCenterDis;
                    targetTransform.localScale =
                        new Vector3(scaleRatioToSet * startDragTargetScale.x,
                        scaleRatioToSet * startDragTargetScale.x,
                        scaleRatioToSet * startDragTargetScale.x);
                    // Lower bound of 0.25 on the target's scale. No upper bound is applied.
                    if (targetTransform.localScale.x < ratioOfHalfScreen) {
                        targetTransform.localScale =
                            new Vector3(ratioOfHalfScreen, ratioOfHalfScreen, ratioOfHalfScreen);
                    }
                    // The gizmo's own scale is set to the raw ratio, not the clamped target scale,
                    // so the rotation guide radius and the option button offset follow the drag.
                    transform.localScale = new Vector3(scaleRatioToSet, scaleRatioToSet, scaleRatioToSet);
                }
            }
        }

        /// <summary>
        /// Converts the ray's sideways travel across the user-facing plane into an angle about the
        /// chosen pivot axis, then copies the pivot's world rotation onto the target.
        /// </summary>
        private void DoRotateBasedOnPlane() {
            Vector3 originOfRay;
            Vector3 normalRayDir;

            if (isRotateRightHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            } else if (isRotateLeftHandPressed) {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
                }
            } else {
                if (isUseHandTracking) {
                    originOfRay = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    normalRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                } else {
                    originOfRay = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    normalRayDir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                }
            }

            // The plane passes through the gizmo center and faces the user horizontally, as set up
            // at press; the gizmo does not move during rotation, so the plane stays fixed.
            var planePoint = transform.position;
            var planeNormal = startDragRotateNormal;

            var outIntersectPoint = Vector3.zero;

            if (IsRayIntersectWithPlane(originOfRay, normalRayDir, planePoint, planeNormal, out outIntersectPoint)) {
                // Both points are taken into the detached reference frame, so the X difference is
                // the travel across the rotation axis within the plane.
                var curDragInLocal = lookAtUserGo.transform.InverseTransformPoint(outIntersectPoint);
                var startDragInLocal = lookAtUserGo.transform.InverseTransformPoint(startDragPos);
                // 7.5 local units of sideways travel map to 180°. Example: 0.5 units give 0.5 /
                // 7.5 × 180 = 12°.
                var rotOffset = (curDragInLocal.x - startDragInLocal.x)
                    / 7.5f * 180f;
                // Clamped to ±179°, so one drag cannot turn the object a full half turn or more in
                // either direction.
                if (rotOffset > 179f) {
                    rotOffset = 179f;
                } else if (rotOffset < -179f) {
                    rotOffset = -179f;
                }

                // Only the chosen axis is rebuilt from its start angle plus the offset; the other
                // two Euler angles are re-read from the pivot's current local rotation.
                if (RotateAxis.RotateX == curRotateAxis) {
                    pivotTransform.transform.localRotation = Quaternion.Euler(startDragXRot + rotOffset,
                        pivotTransform.transform.localRotation.eulerAngles.y,
                        pivotTransform.transform.localRotation.eulerAngles.z);
                    // The target is not parented during rotation, so its rotation is copied from
                    // the pivot every frame; its position is not changed.
                    targetTransform.transform.rotation = pivotTransform.transform.rotation;
                } else if (RotateAxis.RotateY == curRotateAxis) {
                    pivotTransform.transform.localRotation = Quaternion.Euler(pivotTransform.transform.localRotation.eulerAngles.x,
                        startDragYRot + rotOffset, pivotTransform.transform.localRotation.eulerAngles.z);
                    targetTransform.transform.rotation = pivotTransform.transform.rotation;
                } else if (RotateAxis.RotateZ == curRotateAxis) {
                    pivotTransform.transform.localRotation = Quaternion.Euler(pivotTransform.transform.localRotation.eulerAngles.x,
                        pivotTransform.transform.localRotation.eulerAngles.y,
                        startDragZRot + rotOffset);
                    targetTransform.transform.rotation = pivotTransform.transform.rotation;
                }
            }
        }

        /// <summary>
        /// Takes the press ray's hit point for the given hand. A missing hit, or a Hand value that
        /// is neither right nor left, gives the world origin.
        /// </summary>
        private void SetStartDragPos(Hand inHand, InputInfo inInputInfo) {
            if (Hand.RIGHT == inHand) {
                startDragPos = inInputInfo.RightControl.raycastHit.HasValue ?
                        inInputInfo.RightControl.raycastHit.Value.point : Vector3.zero;
            } else if (Hand.LEFT == inHand) {
                startDragPos = inInputInfo.LeftControl.raycastHit.HasValue ?
                        inInputInfo.LeftControl.raycastHit.Value.point : Vector3.zero;
            } else {
                startDragPos = Vector3.zero;
            }
        }

        /// <summary>
        /// Solves the ray-sphere quadratic. With m as origin minus center, b = dot(m, dir) and c =
        /// |m|² − r²; the hit distance is −b ± √(b² − c). The formula holds only when the direction
        /// is a unit vector.
        /// </summary>
        private bool IsRayIntersectWithSphere(Vector3 inRayOrig, Vector3 inRayDir,
            Vector3 inSphereCenter, float inSphereRadius, out Vector3 outIntersectPoint) {

            // Example used below: origin (0, 0, −5), direction (0, 0, 1), center at the origin,
            // radius 1, so m = (0, 0, −5).
            var rayOrigToSphereCenterVec = inRayOrig - inSphereCenter;

            var commonPartOfQuadraticEquationRootFormula =
                Vector3.Dot(rayOrigToSphereCenterVec, inRayDir);

            // Ray is outside the sphere and aim to the opposite direction
            var constantPartOfQuadraticEquationRootFormula =
                Vector3.Dot(rayOrigToSphereCenterVec, rayOrigToSphereCenterVec)
                - inSphereRadius * inSphereRadius;
            // c > 0 means the origin is outside the sphere, and b > 0 means the ray points away
            // from it; both together rule out a hit. In the example, c = 24 and b = −5, so the
            // test passes.
            if ((constantPartOfQuadraticEquationRootFormula > 0f) &&
                (commonPartOfQuadraticEquationRootFormula > 0.0f)) {
                outIntersectPoint = Vector3.zero;
                return false;
            }

            // Discriminant judging
            var quadraticEquationDiscriminant =
                commonPartOfQuadraticEquationRootFormula * commonPartOfQuadraticEquationRootFormula
                - constantPartOfQuadraticEquationRootFormula;
            // A negative discriminant means the ray's line misses the sphere. In the example, 25 −
            // 24 = 1.
            if (quadraticEquationDiscriminant < 0f) {
                outIntersectPoint = Vector3.zero;
                return false;
            }

            // The discriminant is non-negative here, so the factor is −1 and the nearer root −b −
            // √disc is taken. In the example, 5 − 1 = 4.
            var signOfConstantPart = quadraticEquationDiscriminant < 0f ? 1f : -1f;
            var rayOrigToRoot = -1f * commonPartOfQuadraticEquationRootFormula
                + signOfConstantPart * Mathf.Sqrt(quadraticEquationDiscriminant);
            // A negative distance happens only when the origin is inside the sphere; the result is
            // then clamped to the origin itself.
            if (rayOrigToRoot < 0f) {
                rayOrigToRoot = 0f;
            }

            // In the example, origin + 4 × dir gives (0, 0, −1), the near surface of the unit
            // sphere.
            outIntersectPoint = inRayOrig + rayOrigToRoot * inRayDir;
            return true;
        }

        /// <summary>
        /// Wraps Unity's Plane.Raycast. A ray parallel to the plane, or one whose intersection lies
        /// behind its origin, reports false and returns the world origin as the point, so callers
        /// act only on true.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin,
            Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal,
            out Vector3 outIntersectPoint) {
            var plane = new Plane(inPlaneNormal, inPlanePoint);
            var ray = new Ray(inRayOrigin, inRayDir);
            var dis = 0f;
            // Plane.Raycast puts the distance along the ray into dis; GetPoint turns it into a
            // world point.
            if (plane.Raycast(ray, out dis)) {
                outIntersectPoint = ray.GetPoint(dis);
                return true;
            } else {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Turns every handle object on or off; null entries are skipped, so gaps in the array are
        /// allowed.
        /// </summary>
        public void ShowVisual(bool inShow) {
            Debug.Log("[PDSTransformManipulater][ShowVisual][Enter] inShow : " + inShow);
            for (int i = 0; i < visuals.Length; i++) {
                if (null != visuals[i]) {
                    visuals[i].gameObject.SetActive(inShow);
                }
            }
            Debug.Log("[PDSTransformManipulater][ShowVisual][Leave]");
        }

        /// <summary>
        /// The null-conditional call skips the line when it is unassigned.
        /// </summary>
        public void ShowLines(bool inShow) {
            Debug.Log("[PDSTransformManipulater][ShowLines][Enter] inShow : " + inShow);
            blueLine?.gameObject.SetActive(inShow);
            Debug.Log("[PDSTransformManipulater][ShowLines][Leave]");
        }

        /// <summary>
        /// Gives callers the option button root so they can attach or change buttons; Update keeps
        /// moving it every frame.
        /// </summary>
        public Transform GetOptoinBtnRootTransform() {
            return optionBtnsTransform;
        }

        /// <summary>
        /// Creates each command for the hand only once and subscribes its depth step method, then
        /// registers both with the hotkey manager for the touchpad up and down directions.
        /// Registration runs on every call, including calls where the commands already existed.
        /// </summary>
        private void CreateDepthOperationCommandAndReg(Hand inHand) {
            Debug.Log("[PDSTransformManipulater][CreateDepthOperationCommand][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null == incDepthCmdForRightHand) {
                    incDepthCmdForRightHand = new ObjDragIncreaseDepthCommand();
                    incDepthCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    incDepthCmdForRightHand.PressCallback += IncreaseDepthForRightHand;
                }
                if (null == decDepthCmdForRightHand) {
                    decDepthCmdForRightHand = new ObjDragDecreaseDepthCommand();
                    decDepthCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    decDepthCmdForRightHand.PressCallback += DecreaseDepthForRightHand;
                }

                // RightOnly limits the registration to the right controller's touchpad, so the
                // left hand's pad cannot change this drag's depth.
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(
                    incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(
                    decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
            } else if (Hand.LEFT == inHand) {
                if (null == incDepthCmdForLeftHand) {
                    incDepthCmdForLeftHand = new ObjDragIncreaseDepthCommand();
                    incDepthCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    incDepthCmdForLeftHand.PressCallback += IncreaseDepthForLeftHand;
                }
                if (null == decDepthCmdForLeftHand) {
                    decDepthCmdForLeftHand = new ObjDragDecreaseDepthCommand();
                    decDepthCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    decDepthCmdForLeftHand.PressCallback += DecreaseDepthForLeftHand;
                }

                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(
                    incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(
                    decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
            } else {
                Debug.LogError("[PDSTransformManipulater][CreateDepthOperationCommand] Unknown hand : " + inHand);
            }
            Debug.Log("[PDSTransformManipulater][CreateDepthOperationCommand][Leave]");
        }

        /// <summary>
        /// Mirror of the creation step for one hand: it unregisters each command, unsubscribes the
        /// step method and drops the reference, so the next move press builds fresh commands. Hands
        /// with no commands are skipped.
        /// </summary>
        private void UnRegThenDestroyOperateDepthCommands(Hand inHand) {
            Debug.Log("[PDSTransformManipulater][UnRegThenDestroyOperateDepthCommands][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null != incDepthCmdForRightHand) {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(
                        incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                    incDepthCmdForRightHand.PressCallback -= IncreaseDepthForRightHand;
                    incDepthCmdForRightHand = null;
                }
                if (null != decDepthCmdForRightHand) {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(
                        decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                    decDepthCmdForRightHand.PressCallback -= DecreaseDepthForRightHand;
                    decDepthCmdForRightHand = null;
                }
            } else if (Hand.LEFT == inHand) {
                if (null != incDepthCmdForLeftHand) {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(
                        incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    incDepthCmdForLeftHand.PressCallback -= IncreaseDepthForLeftHand;
                    incDepthCmdForLeftHand = null;
                }
                if (null != decDepthCmdForLeftHand) {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(
                        decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    decDepthCmdForLeftHand.PressCallback -= DecreaseDepthForLeftHand;
                    decDepthCmdForLeftHand = null;
                }
            } else {
                Debug.LogError("[PDSTransformManipulater][UnRegThenDestroyOperateDepthCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[PDSTransformManipulater][UnRegThenDestroyOperateDepthCommands][Leave]");
        }

        /// <summary>
        /// Pushes the move plane one step away from the camera rig. The dot test picks the sign:
        /// when the normal already points away from the rig it is added, and otherwise it is
        /// subtracted. Example: rig at the origin, anchor (0, 0, 2), normal (0, 0, 1) gives dot 1,
        /// so the anchor becomes (0, 0, 2.01).
        /// </summary>
        private void IncreaseDepthForRightHand() {
            var curDir = (originalManipulterPos - VRSystem.instance.CameraRigRoot.transform.position).normalized;
            var dot = Vector3.Dot(curDir, startMoveDragNormal);
            if (dot > 0f) {
                originalManipulterPos += startMoveDragNormal * changeDepthStep;
            } else {
                originalManipulterPos -= startMoveDragNormal * changeDepthStep;
            }
        }

        /// <summary>
        /// Pulls the move plane one step toward the camera rig, with the signs of the increase step
        /// swapped. In the same example, the anchor becomes (0, 0, 1.99).
        /// </summary>
        private void DecreaseDepthForRightHand() {
            var curDir = (originalManipulterPos - VRSystem.instance.CameraRigRoot.transform.position).normalized;
            var dot = Vector3.Dot(curDir, startMoveDragNormal);
            if (dot > 0f) {
                originalManipulterPos -= startMoveDragNormal * changeDepthStep;
            } else {
                originalManipulterPos += startMoveDragNormal * changeDepthStep;
            }
        }

        /// <summary>
        /// Same step as the right-hand increase, subscribed to the left-hand command.
        /// </summary>
        private void IncreaseDepthForLeftHand() {
            var curDir = (originalManipulterPos - VRSystem.instance.CameraRigRoot.transform.position).normalized;
            var dot = Vector3.Dot(curDir, startMoveDragNormal);
            if (dot > 0f) {
                originalManipulterPos += startMoveDragNormal * changeDepthStep;
            } else {
                originalManipulterPos -= startMoveDragNormal * changeDepthStep;
            }
        }

        /// <summary>
        /// Same step as the right-hand decrease, subscribed to the left-hand command.
        /// </summary>
        private void DecreaseDepthForLeftHand() {
            var curDir = (originalManipulterPos - VRSystem.instance.CameraRigRoot.transform.position).normalized;
            var dot = Vector3.Dot(curDir, startMoveDragNormal);
            if (dot > 0f) {
                originalManipulterPos -= startMoveDragNormal * changeDepthStep;
            } else {
                originalManipulterPos += startMoveDragNormal * changeDepthStep;
            }
        }

        /// <summary>
        /// Ends every active mode and fires each mode's end callback once per active hand. It then
        /// drops the depth commands and all guide-line subscriptions, but it leaves the target's
        /// parent, the handles, the lines, the pivot and the reference frame as they are.
        /// </summary>
        public void ForceStopDragging() {
            Debug.Log("[PDSTransformManipulater][ForceStopDragging][Enter]");
            if (isRotateRightHandPressed) {
                isRotateRightHandPressed = false;
                if (null != endRotateCallback) {
                    endRotateCallback(Hand.RIGHT);
                }
            } if (isRotateLeftHandPressed) {
                isRotateLeftHandPressed = false;
                if (null != endRotateCallback) {
                    endRotateCallback(Hand.LEFT);
                }
            } if (isScaleRightHandPressed) {
                isScaleRightHandPressed = false;
                if (null != endScaleCallback) {
                    endScaleCallback(Hand.RIGHT);
                }
            } if (isScaleLeftHandPressed) {
                isScaleLeftHandPressed = false;
                if (null != endScaleCallback) {
                    endScaleCallback(Hand.LEFT);
                }
            } if (isMoveRightHandPressed) {
                isMoveRightHandPressed = false;
                if (null != endMoveCallback) {
                    endMoveCallback(Hand.RIGHT);
                }
            } if (isMoveLeftHandPressed) {
                isMoveLeftHandPressed = false;
                if (null != endMoveCallback) {
                    endMoveCallback(Hand.LEFT);
                }
            }

            // Runs whether or not a drag was active, since each unregister step skips what is
            // already gone.
            UnRegThenDestroyOperateDepthCommands(Hand.RIGHT);
            UnRegThenDestroyOperateDepthCommands(Hand.LEFT);
            UnRegAllGuideLines();
            Debug.Log("[PDSTransformManipulater][ForceStopDragging][Leave]");
        }

        /// <summary>
        /// Cancels a local drag without firing any end callback; the IsDraggingByOthers setter uses
        /// it when another user takes over. It also undoes the scene changes that a normal release
        /// would undo.
        /// </summary>
        public void ForceStopDraggingWithoutExecCb() {
            Debug.Log("[PDSTransformManipulater][ForceStopDraggingWithoutExecCb][Enter]");
            // Captured before the flags are cleared, because the restore steps below depend on
            // which mode was running.
            var wasRotating = isRotateRightHandPressed || isRotateLeftHandPressed;
            var wasDragging = wasRotating || isScaleRightHandPressed || isScaleLeftHandPressed
                || isMoveRightHandPressed || isMoveLeftHandPressed;
            if (isRotateRightHandPressed) {
                isRotateRightHandPressed = false;
            } if (isRotateLeftHandPressed) {
                isRotateLeftHandPressed = false;
            } if (isScaleRightHandPressed) {
                isScaleRightHandPressed = false;
            } if (isScaleLeftHandPressed) {
                isScaleLeftHandPressed = false;
            } if (isMoveRightHandPressed) {
                isMoveRightHandPressed = false;
            } if (isMoveLeftHandPressed) {
                isMoveLeftHandPressed = false;
            }

            UnRegThenDestroyOperateDepthCommands(Hand.RIGHT);
            UnRegThenDestroyOperateDepthCommands(Hand.LEFT);
            UnRegAllGuideLines();
            // Only a drag that was actually running gets its parenting and visuals restored. With
            // no drag, the handles and lines keep whatever visibility they had.
            if (wasDragging) {
                isUseHandTracking = false;
                targetTransform.SetParent(null);
                // Only a rotation detached the reference frame and turned the pivot, so only a
                // rotation needs the same snap-back that a rotate release performs.
                if (wasRotating) {
                    lookAtUserGo.transform.SetParent(transform);
                    lookAtUserGo.transform.localRotation = Quaternion.identity;
                    pivotTransform.transform.localRotation = Quaternion.identity;
                    transform.position = targetTransform.position;
                    transform.rotation = targetTransform.rotation;
                }
                ShowVisual(true);
                ShowLines(true);
            }
            Debug.Log("[PDSTransformManipulater][ForceStopDraggingWithoutExecCb][Leave]");
        }

        /// <summary>
        /// Removing a handler that is not subscribed is a no-op for C# delegates, so all three can
        /// be removed without knowing which mode was active.
        /// </summary>
        private void UnRegAllGuideLines() {
            DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForMoving;
            DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForScaling;
            DrawLineManager.Instance.OnDrawLines -= DrawGuideLinesForRotating;
        }
        #endregion

        #region Gizmo system interfaces
        /// <summary>
        /// Single-slot hover hooks. Registering replaces the previous delegate, and the UnReg
        /// methods set it to null.
        /// </summary>
        private System.Action<Hand, InputInfo> onFirstHandHoverEnterCb = null;
        private System.Action<Hand, InputInfo> onLastHandHoverExitCb = null;

        /// <summary>
        /// The gizmo system reports hover changes through the On... methods below, which forward
        /// them to these hooks.
        /// </summary>
        public void RegOnFirstHandHoverEnter(System.Action<Hand, InputInfo> inCb) {
            onFirstHandHoverEnterCb = inCb;
        }

        public void RegOnLastHandHoverExit(System.Action<Hand, InputInfo> inCb) {
            onLastHandHoverExitCb = inCb;
        }

        public void UnRegOnFirstHandHoverEnter() {
            onFirstHandHoverEnterCb = null;
        }

        public void UnRegOnLastHandHoverExit() {
            onLastHandHoverExitCb = null;
        }

        /// <summary>
        /// Forwards the first hover enter to the registered hook, if any; nothing happens when none
        /// is set.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand inHand, InputInfo inInputInfo) {
            if (null != onFirstHandHoverEnterCb) {
                onFirstHandHoverEnterCb(inHand, inInputInfo);
            }
        }

        public void OnLastHandHoverExit(Hand inHand, InputInfo inInputInfo) {
            if (null != onLastHandHoverExitCb) {
                onLastHandHoverExitCb(inHand, inInputInfo);
            }
        }
        #endregion

        #region Gizmo interfaces
        /// <summary>
        /// Per-frame guide for a move. It draws a grid on the drag plane at the depth-adjusted
        /// anchor, a yellow line from the target's start position to where it is now, a depth rule
        /// through the start position, and a yellow line from the start position to the current
        /// plane anchor.
        /// </summary>
        private void DrawGuideLinesForMoving() {
            var color = new Color(0.4f, 0.6f, 0.5f, 0.7f);
            // The line count is width / interval rounded to the nearest whole number. Example:
            // width 1 and interval 0.1 give (int)(10 + 0.5) = 10.
            DrawLineManager.DrawGrid(
                Matrix4x4.TRS(originalManipulterPos, movePlaneTransforms[(int)curMovePlane].transform.rotation, Vector3.one),
                Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveInterval,
                (int)(Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveGridWidth /
                    Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveInterval + 0.5f),
                color, new Color(1f, 1f, 1f, 0.5f));

            // Yellow trail from where the target was at press to where it is now.
            DrawLineManager.DrawLine(Matrix4x4.identity, startTargetTransformPos,
                targetTransform.position, Color.yellow);

            // The rule spans ±DepthMoveLength along the plane transform's local forward axis, with
            // small ticks of 0.05 and large ticks of 0.1.
            DrawLineManager.DrawDividingRule(Matrix4x4.TRS(startTargetTransformPos,
                movePlaneTransforms[(int)curMovePlane].transform.rotation, Vector3.one),
                -Vector3.forward * Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLength,
                    Vector3.forward * Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLength,
                    Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveInterval, 0.05f,
                    Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveLargeInterval,
                    0.1f, new Color(1f, 1f, 1f, 0.5f), color);
            // Shows how far the depth commands have shifted the plane anchor from the target's
            // start position.
            DrawLineManager.DrawLine(Matrix4x4.identity, startTargetTransformPos,
                originalManipulterPos, Color.yellow);
        }

        /// <summary>
        /// Per-frame guide for a scale. It draws a line from the target's start position through
        /// the grabbed handle, out to twice the handle distance, with tick marks along it and a
        /// yellow line to the handle's current position.
        /// </summary>
        private void DrawGuideLinesForScaling() {
            var lightHalfGreen = new Color(0.4f, 0.6f, 0.5f, 0.7f);

            // The handle distance at press is the unit of the tick spacing, so ticks mark whole
            // fractions of the starting size.
            var rayDir = startDragScaleSpherePos - startTargetTransformPos;
            var rayDirNormalized = rayDir.normalized;
            DrawLineManager.DrawLine(Matrix4x4.identity, startTargetTransformPos,
                startTargetTransformPos + rayDirNormalized * (rayDir.magnitude * 2f), lightHalfGreen);

            // World up with its component along the line removed gives a perpendicular for the
            // ticks. If the line were vertical, this would be a zero vector and the ticks would
            // have no length.
            var linePerpToRayDir = Vector3.up - Vector3.Project(Vector3.up, rayDirNormalized);
            linePerpToRayDir = linePerpToRayDir.normalized;

            var verticalLineInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleInterval;
            var verticalLineHalfLength = Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleLength;
            // Example: ScaleLength 1 and ScaleInterval 0.1 give (int)(10 + 0.5) + 1 = 11 ticks, at
            // 0 to 1.0 times the handle distance, so the first tick sits at the start position.
            var verticalLineCount = (int)(verticalLineHalfLength / verticalLineInterval + 0.5f) + 1;
            for (int i = 0; i < verticalLineCount; ++i) {
                var linePointOnRayDir = i * verticalLineInterval;
                var startPointOfVerticalLine = startTargetTransformPos + rayDirNormalized
                    * (rayDir.magnitude * linePointOnRayDir);
                // Ticks whose position is an exact multiple of 0.5 get a half length of 0.1, and
                // the rest get 0.05. The test is an exact float comparison.
                var halfVertualLineLength = 0f == (linePointOnRayDir % 0.5f)
                    ? 0.1f : 0.05f;
                var endPointOfVerticalLine = startPointOfVerticalLine + linePerpToRayDir * halfVertualLineLength;
                DrawLineManager.DrawLine(Matrix4x4.identity, startPointOfVerticalLine, endPointOfVerticalLine, lightHalfGreen);
            }

            // Drawn to the handle's live transform. The handle belongs to the gizmo, which is
            // resized during the drag, so the line shows its current spot.
            DrawLineManager.DrawLine(Matrix4x4.identity, startTargetTransformPos, startDragScaleSphereTrans.position, Color.yellow);
        }

        /// <summary>
        /// Per-frame guide for a rotation. It draws a circle with interval ticks in the plane
        /// normal to the rotation axis, fixed at the pivot's pose at press, then a white line for
        /// the start orientation and a yellow line for the current one.
        /// </summary>
        private void DrawGuideLinesForRotating() {
            var color = new Color(0.4f, 0.6f, 0.5f, 0.7f);
            var originOfRotateAxis = startRotatePivotPos;
            var pivotMat = Matrix4x4.TRS(originOfRotateAxis, startRotatePivotQuat, Vector3.one);
            // The radius is half the gizmo's X scale, so the circle follows the auto-size chosen
            // before the press.
            var radius = transform.localScale.x / 2f;
            DrawLineManager.DrawingPlane inPlane = DrawLineManager.DrawingPlane.XZ;
            // Each axis maps to the plane perpendicular to it. A value outside the three axes
            // falls back to the YZ plane, as for X.
            switch (curRotateAxis) {
                case RotateAxis.RotateX:
                    inPlane = DrawLineManager.DrawingPlane.YZ; break;
                case RotateAxis.RotateY:
                    inPlane = DrawLineManager.DrawingPlane.XZ; break;
                case RotateAxis.RotateZ:
                    inPlane = DrawLineManager.DrawingPlane.XY; break;
                default: inPlane = DrawLineManager.DrawingPlane.YZ; break;
            }
            // The circle is drawn with 128 segments. The interval ticks are 15% of the radius
            // long, since radius − 0.85 × radius = 0.15 × radius.
            DrawLineManager.DrawCircle(pivotMat, radius, color, inPlane, 128);
            DrawLineManager.DrawCircleInterval(pivotMat, radius,
                Gizmo3DParamsSettings.Instance.guideLinesSettings.RotateInterval,
                radius - radius * 0.85f, color, inPlane);

            var curRot = Vector3.zero;
            if (RotateAxis.RotateX == curRotateAxis) {
                curRot = pivotTransform.transform.localRotation.eulerAngles;
            } else if (RotateAxis.RotateY == curRotateAxis) {
                curRot = pivotTransform.transform.localRotation.eulerAngles;
            } else if (RotateAxis.RotateZ == curRotateAxis) {
                curRot = pivotTransform.transform.localRotation.eulerAngles;
            }
            var endPointOfArrow = Vector3.zero;
            // For the X and Z axes the pointer is the pivot's up axis, which turns in the drawn
            // plane; the white line keeps the start orientation and the yellow line follows the
            // live pivot.
            if (RotateAxis.RotateX == curRotateAxis || RotateAxis.RotateZ == curRotateAxis) {
                DrawLineManager.DrawLine(Matrix4x4.identity, startRotatePivotPos, startRotatePivotPos
                    + (startRotatePivotQuat * Vector3.up * radius), Color.white);
                endPointOfArrow = startRotatePivotPos
                    + (pivotTransform.transform.rotation * Vector3.up * radius);
                DrawLineManager.DrawLine(Matrix4x4.identity, startRotatePivotPos, endPointOfArrow, Color.yellow);
            } else if (RotateAxis.RotateY == curRotateAxis) {
                // Rotation about Y leaves up fixed, so forward is used as the pointer instead; it
                // turns within the XZ circle.
                DrawLineManager.DrawLine(Matrix4x4.identity, startRotatePivotPos, startRotatePivotPos
                    + (startRotatePivotQuat * Vector3.forward * radius), Color.white);
                endPointOfArrow = startRotatePivotPos
                    + (pivotTransform.transform.rotation * Vector3.forward * radius);
                DrawLineManager.DrawLine(Matrix4x4.identity, startRotatePivotPos, endPointOfArrow, Color.yellow);
            }
        }
        #endregion
    }
}
