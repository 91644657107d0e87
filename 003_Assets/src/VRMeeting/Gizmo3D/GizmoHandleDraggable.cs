/*
 * Turns pointer and hand drags on a gizmo handle into transform changes through the
 * TransformControl on the same object. Starting a drag asks TransformControl to start moving for
 * the dragging hand and records a start point. Each update measures the offset of the current
 * point from that start, converts it with ConvertMoveDirection and passes it to ChangeTransform,
 * and ending a drag calls StopMove. Pointer drags find their points by intersecting the pointer
 * ray with a plane and scale the offset with per-handle-type factors, while hand drags use the
 * tracked position directly. OnGrab and OnRelease report the TransformControl, and the drag state
 * is taken from the gizmo manager.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Awake fetches this TransformControl, and every drag hook works through it.
    /// </summary>
    [RequireComponent(typeof(TransformControl))]
    public class GizmoHandleDraggable : Draggable
    {
        private TransformControl tc;
        public delegate void GrabEvent(TransformControl grabObject);
        public event GrabEvent OnGrab;
        public event GrabEvent OnRelease;

        /// <summary>
        /// Drag start point in world space; every update measures the offset from here, not from
        /// the previous frame.
        /// </summary>
        private Vector3 startGrabPos;
        /// <summary>
        /// Last successful plane hit, kept when a later raycast misses so that GetDragPos still
        /// returns a point.
        /// </summary>
        private Vector3 currentDragPos;

        private bool hovered;

        public override bool IsDragging
        {
            get
            {
                // With this override the base class skips command registration and ignores new
                // presses whenever the manager reports a drag; with no manager set it is false.
                return (null != tc.gizmoManager && tc.gizmoManager.IsDragging);
            }
        }
        /// <summary>
        /// Selects which drag kinds are handled while hand tracking is detected. With the value
        /// Both, the guards at the top of each hook never return.
        /// </summary>
        enum HandTrackingDragType
        {
            PointerDrag,
            HandDrag,
            Both,
        }
        private HandTrackingDragType dragType = HandTrackingDragType.Both;

        /// <summary>
        /// Current Pointer Position
        /// </summary>
        public Vector3 CurrentDragPointerPosition
        {
            get { return currentDragPointerTransform.position; }
        }

        /// <summary>
        /// Current Pointer Forward
        /// </summary>
        public Vector3 CurrentDragPointerForward
        {
            get { return currentDragPointerTransform.forward; }
        }

        /// <summary>
        /// Transform of the ray or controller object followed during a pointer drag. It is set at
        /// pointer-drag start, before GetDragPos reads it.
        /// </summary>
        private Transform currentDragPointerTransform;

        /// <summary>
        /// Ray direction and handle position at pointer-drag start; together they fix the plane
        /// used for rotate and scale handles.
        /// </summary>
        private Vector3 startDragHandlePosition;
        private Vector3 startDragRayDir;

        protected override void Awake()
        {
            base.Awake();
            tc = this.GetComponent<TransformControl>();
        }

        /// <summary>
        /// Grabone.
        /// </summary>
        protected override void OnBeginPointerDrag(PointerDragEvent _dragEvent)
        {
            //while, my mode control for pointer event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.PointerDrag
                && dragType != HandTrackingDragType.Both) { return; }
            // A drag the manager already reports blocks a new grab.
            if (tc.gizmoManager.IsDragging)
            {
                return;
            }
            // Must be set before GetDragPos below, which reads the pointer transform and, for
            // rotate and scale handles, the start direction and position.
            currentDragPointerTransform = dragControllerObj.transform;
            startDragRayDir = CurrentDragPointerForward;
            startDragHandlePosition = this.transform.position;
            tc.IsDraggingByPointer = true;
            tc.StartMove(dragHand);
            // If the plane raycast misses, startGrabPos takes the last stored currentDragPos
            // instead.
            GetDragPos(out startGrabPos);
            OnGrab?.Invoke(tc);
        }

        /// <summary>
        /// Update draggging.
        /// </summary>
        protected override void OnUpdatePointerDrag(PointerDragEvent _dragEvent)
        {
            //while, my mode control for pointer event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.PointerDrag
                && dragType != HandTrackingDragType.Both) { return; }
            if (!IsDragging)
            {
                return;
            }
            Vector3 _pos = currentDragPos;
            GetDragPos(out _pos);

            // Offset from the grab start, so each frame sends the total displacement rather than a
            // per-frame delta.
            Vector3 dist = _pos - startGrabPos;
            Vector3 moveDirection = tc.ConvertMoveDirection(dist);

            // Both factors stay 1 for handle types other than the three checked below.
            float valueFactor = 1.0f;
            float decayFactor = 1.0f;
            if (tc is PositionPoint)
            {
                valueFactor = Gizmo3DParamsSettings.Instance.inputSettings.valueFactorForMove;
                decayFactor = Gizmo3DParamsSettings.Instance.inputSettings.decayFactorForMove;
            }
            else if (tc is RotatePoint)
            {
                valueFactor = Gizmo3DParamsSettings.Instance.inputSettings.valueFactorForRotate;
                decayFactor = Gizmo3DParamsSettings.Instance.inputSettings.decayFactorForRotate;
            }
            else if (tc is ScalePoint)
            {
                valueFactor = Gizmo3DParamsSettings.Instance.inputSettings.valueFactorForScale;
                decayFactor = Gizmo3DParamsSettings.Instance.inputSettings.decayFactorForScale;
            }

            // Damps the offset: for an offset length m the result length is m/(1+m*decay)*value.
            // For example, m=0.5, decay=2 and value=1 give 0.5*0.5=0.25. Long drags approach
            // value/decay, and a zero offset stays zero.
            float decayFactor2 = 1.0f / (1.0f + (moveDirection.magnitude * decayFactor));
            moveDirection = moveDirection.normalized * (moveDirection.magnitude * decayFactor2) * valueFactor;

            tc.ChangeTransform(moveDirection, startGrabPos);
        }

        /// <summary>
        /// Ungrabone
        /// </summary>
        protected override void OnEndPointerDrag(PointerDragEvent _dragEvent)
        {
            //while, my mode control for pointer event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.PointerDrag
                && dragType != HandTrackingDragType.Both) { return; }
            // Only the hand that TransformControl recorded at StartMove may end this drag.
            if (tc.CurrentDragHand != dragHand)
            {
                return;
            }
            tc.StopMove();
            OnRelease?.Invoke(tc);
        }
        /// <summary>
        /// Grabone.
        /// </summary>
        protected override void OnBeginHandDrag(HandDragEvent _dragEvent)
        {
            //while, my mode control for hand event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.HandDrag
                && dragType != HandTrackingDragType.Both) { return; }
            if (tc.gizmoManager.IsDragging)
            {
                return;
            }
            // Unlike the pointer path, OnGrab fires before StartMove and no plane point is
            // computed; the hand position itself becomes the start.
            if (null != OnGrab)
            {
                OnGrab.Invoke(tc);
            }
            tc.IsDraggingByPointer = false;
            tc.StartMove(dragHand);
            startGrabPos = _dragEvent.pos;
        }

        /// <summary>
        /// Update draggging.
        /// </summary>
        protected override void OnUpdateHandDrag(HandDragEvent _dragEvent)
        {
            //while, my mode control for hand event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.HandDrag
                && dragType != HandTrackingDragType.Both) { return; }
            // Hand offsets go to ChangeTransform unscaled and without the IsDragging check used
            // for pointer updates.
            Vector3 dist = _dragEvent.pos - startGrabPos;
            Vector3 moveDirection = tc.ConvertMoveDirection(dist);
            tc.ChangeTransform(moveDirection, startGrabPos);
        }

        /// <summary>
        /// Ungrabone
        /// </summary>
        protected override void OnEndHandDrag(HandDragEvent _dragEvent)
        {
            //while, my mode control for hand event's device type.
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking
                && dragType != HandTrackingDragType.HandDrag
                && dragType != HandTrackingDragType.Both) { return; }
            tc.StopMove();
            if (OnRelease != null)
            {
                OnRelease.Invoke(tc);
            }
        }



        /// <summary>
        /// Returns whether the pointer ray hit the drag plane; on a miss, the out value repeats the
        /// last hit.
        /// </summary>
        private bool GetDragPos(out Vector3 _dragPos)
        {
            bool isValid = false;
            if (tc is PositionPoint)
            { // get grab pos for posGizmo
                // Move handles use a plane through the gizmo manager's position, with its normal
                // opposite to this handle's forward.
                Plane plane = new Plane(-(this.gameObject.transform.forward), ((tc.gizmoManager).gameObject.transform.position));
                Ray ray = new Ray(CurrentDragPointerPosition, CurrentDragPointerForward);
                float distance = 0.0f;
                // in order to fix screen mesh and quad collide hit. Using the plane hit.
                if (false == plane.GetSide(ray.origin))
                {
                    // When the ray origin lies on the plane's negative side, subtracting twice the
                    // normal component mirrors the ray direction across the plane while keeping
                    // its in-plane part.
                    Vector3 rayFlow = -Vector3.Project(ray.direction, plane.normal) * 2.0f;
                    ray.direction += rayFlow;
                    // Draws the adjusted ray for debugging only.
                    Debug.DrawLine(ray.origin, ray.origin + ray.direction, Color.yellow);
                }
                if (plane.Raycast(ray, out distance))
                {
                    currentDragPos = ray.GetPoint(distance);
                    isValid = true; // succeed
                }
            }
            else if (tc is RotatePoint || tc is ScalePoint)
            { // get grab pos for circleGizmo
                // Rotate and scale handles use a plane through the handle's start position,
                // perpendicular to the ray direction at drag start.
                Plane plane = new Plane(-startDragRayDir, startDragHandlePosition);
                Ray ray = new Ray(CurrentDragPointerPosition, CurrentDragPointerForward);

                // in order to fix screen mesh and quad collide hit. Using the plane hit.
                if (false == plane.GetSide(ray.origin))
                {
                    Vector3 rayFlow = -Vector3.Project(ray.direction, plane.normal) * 2.0f;
                    ray.direction += rayFlow;
                    Debug.DrawLine(ray.origin, ray.origin + ray.direction, Color.yellow);
                }

                float distance = 0.0f;
                if (plane.Raycast(ray, out distance))
                {
                    currentDragPos = ray.GetPoint(distance);
                    isValid = true;
                }
            }

            // On a miss this is still the previous hit point.
            _dragPos = currentDragPos;
            return isValid;
        }
    }
}
