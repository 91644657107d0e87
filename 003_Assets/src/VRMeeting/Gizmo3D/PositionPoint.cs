/*
 * Handle that moves the gizmo root, and with it the object, during a drag. In the default mode the
 * drag offset moves the root in the handle's plane. A 2D stick pushes the drag-start position
 * forward or back along the handle's forward axis. With grid snapping on, both the depth and the
 * planar offset are snapped to the configured intervals. With limitToUpAxis the move is restricted
 * to the handle's up axis. The handle also flips by 180° and stays visible when not hovered.
 */
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// 物体が平面上を移動する
    /// </summary>
    public class PositionPoint : TransformControl
    {
        /// <summary>
        /// Local rotation saved in Start, restored when the flip is undone.
        /// </summary>
        private Quaternion rotationBeforeFlip;
        /// <summary>
        /// Depth moved by the stick since the drag began. It is reset at each drag start.
        /// </summary>
        private float depthOffset;
        /// <summary>
        /// Unmodified drag-start position. startPos is rebuilt from it each frame, so depth changes
        /// never stack on earlier ones.
        /// </summary>
        private Vector3 startPos2;
        [SerializeField] bool limitToUpAxis;

        public override void Start()
        {
            base.Start();
            rotationBeforeFlip = transform.localRotation;
        }

        public override void StartMove(WhichHand _hand)
        {
            base.StartMove(_hand);
            depthOffset = 0.0f;
            startPos2 = startPos;
        }

        public override void ChangeTransform(Vector3 offset, Vector3 startPoint)
        {
            if (limitToUpAxis)
            {
                // Only the offset's component along the handle's up axis is used. Example: offset
                // (1,2,0) with up (0,1,0) gives length 2, so the root moves 2 up from startPos.
                var upAxis = transform.up;
                var length = Vector3.Dot(offset, upAxis);
                gizmoRoot.position = startPos + upAxis * length;
            }
            else
            {
                // オブジェクト、ギズモの移動
                var axis2DInput = Vector2.zero;
                if (gizmoManager.GetAxis2DInput(out axis2DInput))
                {
                    float speed = Gizmo3DParamsSettings.Instance.inputSettings.axis2DInputSpeedForDepthMove;
                    // Stick values below 0.1 in magnitude count as rest. Otherwise depth changes
                    // at a fixed rate in the stick's direction, whatever its size. Example: speed
                    // 0.5 at 50 fps adds ±0.01 per frame.
                    if (Mathf.Abs(axis2DInput.y) >= 0.1f)
                    {
                        depthOffset += Time.deltaTime * speed * Mathf.Sign(axis2DInput.y);
                    }
                    if (gizmoManager.isSpanToGrid)
                    {
                        var fixedForwardSnap = depthOffset;

                        float gridInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.DepthMoveInterval;
                        if (Gizmo3DParamsSettings.Instance.snapSettings.directSnap)
                        {
                            fixedForwardSnap = Utils.DirectSnap(depthOffset, gridInterval);
                        }
                        else
                        {
                            var snapDist = Utils.GetSnapDistance(transform.position, Gizmo3DParamsSettings.Instance.snapSettings.DepthMoveSnapRange, gridInterval * 0.45f);
                            fixedForwardSnap = Utils.SnappingFilter(depthOffset, 0.1f, snapDist);
                        }
                        // Depth is applied by moving the base position, so the planar offset below
                        // is added on top of the shifted base.
                        startPos = startPos2 + transform.forward * fixedForwardSnap;
                    }
                    else
                    {
                        startPos = startPos2 + transform.forward * depthOffset;
                    }
                }

                if (gizmoManager.isSpanToGrid)
                {
                    // Only the rotation in this matrix matters, because MultiplyVector ignores
                    // translation. The scale is one, so the inverse takes world offsets into the
                    // handle's local axes.
                    var matrix = Matrix4x4.TRS(gizmoRoot.position, transform.rotation, Vector3.one);
                    var gridInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveInterval;
                    if (Gizmo3DParamsSettings.Instance.snapSettings.directSnap)
                    {
                        gizmoRoot.position = startPos + GetDiectSnappedPosition(matrix, offset, gridInterval);
                    }
                    else
                    {
                        var snapDist = Utils.GetSnapDistance(transform.position, Gizmo3DParamsSettings.Instance.snapSettings.PlanarMoveSnapRange, gridInterval * 0.45f);
                        gizmoRoot.position = startPos + GetSnappedPosition(matrix, offset, gridInterval, snapDist);
                    }
                }
                else
                {
                    gizmoRoot.position = startPos + offset;
                }
            }
        }


        private Vector3 GetSnappedPosition(Matrix4x4 _matrix, Vector3 _offset, float _gridInterval, float _snapDist)
        {
            // Snaps local x and y. Local z is passed through unchanged.
            Vector3 local_offset = _matrix.inverse.MultiplyVector(_offset);

            float sx = Utils.SnappingFilter(local_offset.x, _gridInterval, _snapDist);
            float sy = Utils.SnappingFilter(local_offset.y, _gridInterval, _snapDist);

            // The snapped values are taken only when both axes snap at once. If only one axis
            // would snap, the offset is left as it was.
            if (local_offset.x != sx && local_offset.y != sy)
            {
                local_offset.x = sx;
                local_offset.y = sy;
            }

            return _matrix.MultiplyVector(local_offset);
        }

        private Vector3 GetDiectSnappedPosition(Matrix4x4 _matrix, Vector3 _offset, float _gridInterval)
        {
            Vector3 local_offset = _matrix.inverse.MultiplyVector(_offset);

            float gridWidth = Gizmo3DParamsSettings.Instance.guideLinesSettings.PlanarMoveGridWidth;

            // Each local axis is clamped to ±PlanarMoveGridWidth before snapping. Example: width 1
            // and x = 1.3 gives 1, then 1 is snapped to the grid.
            if (local_offset.x > gridWidth)
            {
                local_offset.x = gridWidth;
            }
            else if (local_offset.x < -gridWidth)
            {
                local_offset.x = -gridWidth;
            }

            if (local_offset.y > gridWidth)
            {
                local_offset.y = gridWidth;
            }
            else if (local_offset.y < -gridWidth)
            {
                local_offset.y = -gridWidth;
            }

            local_offset.x = Utils.DirectSnap(local_offset.x, _gridInterval);
            local_offset.y = Utils.DirectSnap(local_offset.y, _gridInterval);

            return _matrix.MultiplyVector(local_offset);
        }

        public override void OnFlip(bool _isFlipped)
        {
            if (_isFlipped)
            {
                // Rotate defaults to local space, so this turns 180° about the handle's own up
                // axis. Each flipped call adds another 180°.
                transform.Rotate(new Vector3(0, 180, 0));
            }
            else
            {
                transform.localRotation = rotationBeforeFlip;
            }
        }

        protected override void OnHoverStatusChanged()
        {
            base.OnHoverStatusChanged();

            // メッシュを表示
            if (null != handleMesh && HoverStatus.None == hoverStatus)
            {
                // The base class hides the mesh when hover is None. This override turns it back
                // on, so position handles stay visible at rest.
                handleMesh.enabled = true;
            }
        }
    }
}
