/*
 * Handle that rotates the gizmo root around one of the gizmo's local axes during a drag. The angle
 * comes from the drag distance, signed by the drag direction relative to the handle's tangent. An
 * angle built up from the 2D stick is added to it. With grid snapping on, the angle is snapped.
 * The result is applied relative to the rotation captured at drag start. StartMove sets the drag
 * and tangent directions differently for laser-pointer drags and hand drags. OnFlip pulls the
 * handle toward the gizmo center and turns it 180°.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Gizmo3D;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// オブジェクトをgrab,対称のオブジェクトを中心に回転
    /// </summary>
    public class RotatePoint : TransformControl
    {
        /// <summary>
        /// Degrees per unit of drag distance.
        /// </summary>
        public float speed;
        public Text textbox;

        Vector3 lastOffset;

        Vector3 positionBeforeFlip;
        Quaternion rotationBeforeFlip;

        /// <summary>
        /// Stick-driven angle accumulated over the current drag. It is reset in StartMove.
        /// </summary>
        float axis2DInputValue;

        public override void Start()
        {
            base.Start();
            positionBeforeFlip = transform.localPosition;
            rotationBeforeFlip = transform.localRotation;
        }

        public override void ChangeTransform(Vector3 offset, Vector3 startPoint)
        {
            var axis2DInput = Vector2.zero;
            if (gizmoManager.GetAxis2DInput(out axis2DInput))
            {
                var input = new Vector3(axis2DInput.x, axis2DInput.y, 0);
                input = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.transform.TransformDirection(input);
                float speed = Gizmo3DParamsSettings.Instance.inputSettings.axis2DInputSpeedForRotate;
                // The stick direction is taken into world space through the head camera. Its sign
                // comes from comparing it with the tangent cross(up, moveDir), so pushing along
                // the tangent increases the angle.
                var sign = Mathf.Sign(Vector3.Dot(input, Vector3.Cross(transform.up, moveDir)));
                axis2DInputValue += Time.deltaTime * speed * sign;
            }

            float sign_local = Mathf.Sign(Vector3.Dot(offset, Vector3.Cross(transform.up, moveDir)));
            if (IsDraggingByPointer && gizmoManager.IsHandlesFlipped)
            {
                sign_local *= -1;
            }
            // This speed is the field. The local speed above belongs only to the stick branch.
            // Example: |offset| 0.1, speed 300 and sign +1 give 30°, plus the stick angle.
            float angle = offset.magnitude * speed * sign_local + axis2DInputValue;

            if (gizmoManager.isSpanToGrid)
            {
                float gridInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.RotateInterval;
                if (Gizmo3DParamsSettings.Instance.snapSettings.directSnap)
                {
                    angle = Utils.DirectSnap(angle, gridInterval);
                }
                else
                {
                    var snapDist = Utils.GetSnapDistance(transform.position, Gizmo3DParamsSettings.Instance.snapSettings.RotateSnapRange, gridInterval * 0.45f);
                    angle = Utils.SnappingFilter(angle, gridInterval, snapDist);
                }
            }


            // The axis index is 0, 1 or 2 for x, y or z. Any other value leaves deltaRot as
            // identity, so the root returns to its start rotation.
            int rotAxis = GizmoManager.GetRotateAxis(transform.up, gizmoManager.transform);

            Quaternion deltaRot = Quaternion.identity;

            if (rotAxis == 0)
            {
                // x axis
                deltaRot = Quaternion.Euler(angle, 0, 0);
            }
            else if (1 == rotAxis)
            {
                // y axis
                deltaRot = Quaternion.Euler(0, angle, 0);
            }
            else if (2 == rotAxis)
            {
                // z axis
                deltaRot = Quaternion.Euler(0, 0, angle);
            }

            // Applied after startRot, so the rotation is about the gizmo's local axis. Each frame
            // gives an absolute angle from drag start, not an added step.
            gizmoRoot.rotation = startRot * deltaRot;
            lastOffset = offset;
        }

        public override void StartMove(WhichHand _hand)
        {
            base.StartMove(_hand);

            if (IsDraggingByPointer)
            {
                // Pointer drags take their direction from the pointer's current forward. The
                // perpendicular axis is found from the handle's up projected off that direction.
                var handle = this.gameObject.GetComponent<GizmoHandleDraggable>();
                moveDir = -handle.CurrentDragPointerForward;

                var movablePlanarAxis = Vector3.ProjectOnPlane(transform.up, moveDir);
                perpendicularAxis = Vector3.Cross(movablePlanarAxis, moveDir).normalized;
            }
            else
            {
                // Hand drags use the direction from the gizmo root to this handle. This replaces
                // the moveDir set by base.StartMove.
                moveDir = Vector3.Normalize(transform.position - gizmoRoot.position);
                perpendicularAxis = Vector3.Cross(transform.up, moveDir).normalized;
            }

            lastOffset = Vector3.zero;

            axis2DInputValue = 0;
        }

        public override void OnFlip(bool _isFlipped)
        {
            if (_isFlipped)
            {
                // Moves the handle part of the way toward the gizmo center, by the configured
                // fraction, then turns it 180° about its local up.
                transform.position = Vector3.Lerp(transform.position, gizmoManager.transform.position, Gizmo3DParamsSettings.Instance.gizmoSettings.rotationHandleOffsetWhenFlip);
                transform.localRotation *= Quaternion.Euler(0, 180, 0);
            }
            else
            {
                transform.localPosition = positionBeforeFlip;
                transform.localRotation = rotationBeforeFlip;
            }
        }
    }
}
