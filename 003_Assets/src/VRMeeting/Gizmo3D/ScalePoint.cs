/*
 * Handle that scales the gizmo root and the object uniformly during a drag. The scale ratio
 * compares the handle's dragged distance from the object's position with its distance at drag
 * start. The drag is measured only along the handle's move direction. Stick input pushed along
 * that direction adds to the ratio. The value is snapped when grid snapping is on and never goes
 * below 0.01. It then multiplies both the root's drag-start scale and the manager's object scale.
 * OnFlip pulls the handle and its hint toward the gizmo center and restores them afterwards.
 */
using UnityEngine;
using VRMeeting.Events.Gizmo3D;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// 対象のオブジェクトのスケールを変更する
    /// </summary>
    public class ScalePoint : TransformControl
    {
        private Vector3 scale;
        private float offsetAmount;
        private Vector3 handleScale;
        public Transform handler;
        private Vector3 handlerStart;
        float objectStartScale = 1;
        float scaleRatio = 1;

        Vector3 positionBeforeFlip;
        Vector3 hintPositionBeforeFlip;

        /// <summary>
        /// Object position at drag start. Scaling is measured from this point.
        /// </summary>
        Vector3 anchorPos;
        Vector3 startDragHandlePos;

        float axis2DInputValue;

        Vector3 gizmoScale;

        public override void Start()
        {
            base.Start();
            handleScale = transform.localScale;
            if (handler != null)
            {
                handlerStart = handler.position;
            }
            positionBeforeFlip = transform.localPosition;
            if (null != hintObject)
            {
                hintPositionBeforeFlip = hintObject.transform.localPosition;
            }
        }

        public override void StartMove(WhichHand _hand)
        {
            base.StartMove(_hand);

            gizmoScale = Vector3.one;

            // Everything the ratio needs is captured here: the anchor, the handle's start position
            // and the object's starting scale.
            anchorPos = gizmoManager.ObjectPosition;

            startDragHandlePos = transform.position;
            scaleRatio = 1;

            objectStartScale = gizmoManager.objectScale;

            axis2DInputValue = 0;
        }

        public override void ChangeTransform(Vector3 offset, Vector3 startPoint)
        {
            // スケール変更
            var axis2DInput = Vector2.zero;
            if (gizmoManager.GetAxis2DInput(out axis2DInput))
            {
                var input = new Vector3(axis2DInput.x, axis2DInput.y, 0);
                input = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.transform.TransformDirection(input);
                // Only the stick's world direction along moveDir counts. Its sign sets whether the
                // scale grows or shrinks, at a fixed rate per second.
                float inputDepth = Vector3.Dot(moveDir, input);
                float speed = Gizmo3DParamsSettings.Instance.inputSettings.axis2DInputSpeedForScale;
                axis2DInputValue += Time.deltaTime * speed * Mathf.Sign(inputDepth);
            }

            var startToAnchor = startDragHandlePos - anchorPos;
            // Only the drag component along moveDir moves the virtual handle end.
            var startToEnd = startDragHandlePos + Vector3.Project(offset, moveDir) - anchorPos;

            // Dragging past the anchor would reverse the vector. In that case it is replaced with
            // 1% of the start vector, giving a ratio of 0.01.
            if (Vector3.Dot(startToEnd.normalized, startToAnchor.normalized) < 0)
            {
                startToEnd = startToAnchor * 0.01f;
            }
            // Example: anchor at 0 and handle at 1 along moveDir. A 0.5 drag outward gives ratio
            // 1.5. A 1.5 drag inward crosses the anchor, so the ratio is 0.01.
            scaleRatio = startToEnd.magnitude / startToAnchor.magnitude;

            float scaleValue = scaleRatio + axis2DInputValue;

            if (gizmoManager.isSpanToGrid)
            {
                float gridInterval = Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleInterval;
                if (Gizmo3DParamsSettings.Instance.snapSettings.directSnap)
                {
                    // Direct snapping first caps the value at ScaleLength, then snaps it.
                    var maxValue = Gizmo3DParamsSettings.Instance.guideLinesSettings.ScaleLength;
                    if (scaleValue > maxValue)
                    {
                        scaleValue = maxValue;
                    }
                    scaleValue = Utils.DirectSnap(scaleValue, gridInterval);
                }
                else
                {
                    var snapDist = Utils.GetSnapDistance(transform.position, Gizmo3DParamsSettings.Instance.snapSettings.scaleSnapRange, gridInterval * 0.45f);
                    scaleValue = Utils.SnappingFilter(scaleValue, gridInterval, snapDist);
                }
            }

            // Lower bound: nothing below 1% of the drag-start scale is applied.
            if (scaleValue < 0.01f)
            {
                scaleValue = 0.01f;
            }

            startToEnd = startToAnchor * scaleValue;

            // Both scales start from their drag-start values, so the change is absolute for the
            // drag, not compounded per frame.
            gizmoRoot.localScale = startScale * scaleValue;
            gizmoManager.objectScale = objectStartScale * scaleValue;
        }

        public override void OnFlip(bool _isFlipped)
        {
            if (_isFlipped)
            {
                // The handle and its hint each move toward the gizmo center by their own
                // configured fraction. Unflipping restores the local positions saved in Start.
                transform.position = Vector3.Lerp(transform.position, gizmoManager.transform.position, Gizmo3DParamsSettings.Instance.gizmoSettings.scaleHandleOffsetWhenFlip);

                if (null != hintObject)
                {
                    hintObject.transform.position = Vector3.Lerp(hintObject.transform.position, gizmoManager.transform.position, Gizmo3DParamsSettings.Instance.gizmoSettings.scaleHintOffsetWhenFlip);
                }
            }
            else
            {
                transform.localPosition = positionBeforeFlip;
                if (null != hintObject)
                {
                    hintObject.transform.localPosition = hintPositionBeforeFlip;
                }
            }
        }
    }
}
