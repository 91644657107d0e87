/*
 * Base for gizmo handles. Each handle pairs with its next sibling under the same parent, and the
 * unit vector from that pair to the handle is its move direction. StartMove captures the gizmo
 * root's position, rotation and scale as the reference for subclasses' ChangeTransform. It also
 * tints the handle and raises OnStartMove. StopMove clears the drag hand, sets the resting tint
 * and raises OnEndMove. ConvertMoveDirection restricts a raw drag offset to a line, a plane or a
 * perpendicular axis. The hover status controls the hint object and mesh visibility.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// ギズモのハンドルの基底クラス
    /// </summary>
    public class TransformControl : MonoBehaviour
    {
        public delegate void MoveEvent(TransformControl sender);

        public delegate void GrabEvent(TransformControl grabObject);

        public bool ChangeColorWhenMove = true;

        /// <summary>
        /// The transform every handle moves, rotates or scales. It is assigned from outside, so
        /// StartMove needs it set first.
        /// </summary>
        [HideInInspector]
        public Transform gizmoRoot;

        public GameObject hintObject;

        public TransformType direction;

        /// <summary>
        /// Unit direction from the pair handle to this one. It is recomputed at each drag start.
        /// Subclasses may override it.
        /// </summary>
        protected Vector3 moveDir;

        protected Vector3 perpendicularAxis;

        protected Vector3 startScale;

        protected Vector3 startPos;

        protected Quaternion startRot;

        protected Vector3 grabPos;

        public Vector3 StartDragPosition { get => startPos; }
        public Quaternion StartDragRotation { get => startRot; }

        protected Transform pair;

        public TransformControl PairHandle
        {
            // Looked up again on each access, so it needs Start to have set pair.
            get { return pair.gameObject.GetComponent<TransformControl>(); }
        }

        public event MoveEvent OnStartMove;

        public event MoveEvent OnEndMove;

        protected WhichHand currentDragHand = WhichHand.None;

        public WhichHand CurrentDragHand { get => currentDragHand; }

        [System.NonSerialized]
        [HideInInspector]
        public GizmoManager gizmoManager;

        protected HoverStatus hoverStatus = HoverStatus.None;

        protected MeshRenderer handleMesh;

        public enum HoverStatus
        {
            None,
            GizmoHover,
            HandleHover,
            HandleGrab,
        }

        public bool IsDraggingByPointer { get; set; }

        public virtual void Start()
        {
            moveDir = new Vector3();
            // The pair is the next sibling, wrapping to the first. Example: with three children,
            // index 2 pairs with index 0.
            var sister = (transform.GetSiblingIndex() + 1) % transform.parent.childCount;
            pair = transform.parent.GetChild(sister);
            moveDir = Vector3.Normalize(transform.position - pair.position);

            handleMesh = this.gameObject.GetComponent<MeshRenderer>();

            if (null != hintObject)
            {
                hintObject.SetActive(false);
            }
        }

        public virtual void Update()
        {
        }

        public virtual void ChangeTransform(Vector3 _offset, Vector3 _grabPos)
        {
        }

        public bool isHovered()
        {
            return this.gameObject.GetComponent<Draggable>().IsHovering;
        }

        public virtual void StartMove(WhichHand _hand)
        {
            currentDragHand = _hand;

            // Handles may have moved since Start, so the direction is refreshed. The root's pose
            // is then snapshotted for the whole drag.
            moveDir = Vector3.Normalize(transform.position - pair.position);
            startPos = gizmoRoot.position;
            startRot = gizmoRoot.rotation;
            startScale = gizmoRoot.localScale;

            if (ChangeColorWhenMove)
            {
                // Color.black has alpha 1, so this gives (0,0,1,0.5), a half-transparent blue.
                this.GetComponent<Renderer>().material.color = Color.blue - Color.black / 2;
            }

            if (null != OnStartMove)
                OnStartMove(this);
        }

        public virtual void StopMove()
        {
            currentDragHand = WhichHand.None;
            if (ChangeColorWhenMove)
            {
                // Resting tint: (0,1,1,0.25), a quarter-opacity cyan.
                this.GetComponent<Renderer>().material.color = Color.cyan - (3 * Color.black / 4);
            }

            if (null != OnEndMove)
                OnEndMove(this);
        }

        public Vector3 ConvertMoveDirection(Vector3 totalOffset)
        {
            Vector3 offset = new Vector3();
            switch (direction)
            {
                case TransformType.Linear:
                    offset = totalOffset;
                    break;

                case TransformType.Planar:
                    // Planar keeps only the components along the handle's local right and up axes,
                    // dropping movement along its forward.
                    offset = Vector3.Dot(totalOffset, transform.right) * transform.right + Vector3.Dot(totalOffset, transform.up) * transform.up;
                    break;

                case TransformType.Perpendicular:
                    // Perpendicular keeps only the component along perpendicularAxis. Subclasses
                    // set that axis in StartMove.
                    offset = Vector3.Dot(totalOffset, perpendicularAxis) * perpendicularAxis;
                    break;
            }

            return offset;
        }

        public virtual void OnFlip(bool _isFlipped)
        {
        }

        public void SetHoverStatus(HoverStatus _status, Material _material)
        {
            // A null material keeps the current one and only updates the status.
            if (null != _material)
            {
                this.gameObject.GetComponent<Renderer>().material = _material;
            }

            hoverStatus = _status;

            OnHoverStatusChanged();
        }

        protected virtual void OnHoverStatusChanged()
        {
            HoverStatus status = hoverStatus;
            // ハンドルを表示
            if (null != hintObject)
            {
                // The hint shows only while the handle itself is hovered or grabbed.
                if (HoverStatus.HandleHover == status || HoverStatus.HandleGrab == status)
                {
                    if (false == hintObject.activeSelf)
                    {
                        hintObject.SetActive(true);
                    }
                }
                else
                {
                    if (true == hintObject.activeSelf)
                    {
                        hintObject.SetActive(false);
                    }
                }
            }

            // メッシュを表示
            if (null != handleMesh)
            {
                // The mesh is hidden at rest and shown on gizmo hover. For HandleHover and
                // HandleGrab it keeps whatever state it had.
                if (HoverStatus.None == status)
                {
                    handleMesh.enabled = false;
                }
                else if (HoverStatus.GizmoHover == status)
                {
                    handleMesh.enabled = true;
                }
            }
        }

        public enum TransformType
        {
            Linear,
            Planar,
            Perpendicular,
        };
    }
}
