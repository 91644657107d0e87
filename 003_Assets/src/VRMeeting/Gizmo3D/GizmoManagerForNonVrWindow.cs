/*
 * Keeps a gizmo on screen in step with a target transform and moves both together. Setting
 * TargetTransform starts a per-frame watch that copies the target's local scale onto this gizmo.
 * SetGizmoMode shows at most one of the move and rotate tools. Before showing either tool, it
 * snaps the gizmo to the target's position and rotation. The OnMoveX/Y/Z calls each shift the
 * gizmo and the target by the same world offset along one of the gizmo's own axes.
 */
using CommonComponent;
using UniRx;
using UnityEngine;
using VRMeeting.Events.Gizmo3D;

namespace VRMeeting.Gizmo3D
{
    public class GizmoManagerForNonVrWindow : MonoBehaviour
    {
        Vector3 offset = Vector3.zero;
        [SerializeField] WindowPositionDraggable windowPositionDraggable;
        Transform targetTransform;
        /// <summary>
        /// ObserveEveryValueChanged polls localScale once per frame and fires only when it differs.
        /// Each new value is copied onto this gizmo's localScale. AddTo(this) ends the subscription
        /// when this component is destroyed.
        /// </summary>
        public Transform TargetTransform { get => targetTransform; set { targetTransform = value; targetTransform.ObserveEveryValueChanged(x => x.localScale).Subscribe(x => { Debug.Log("[GizmoManagerForNonVrWindow][TargetTransform][ObserveEveryValueChanged] x.localScale = " + x); transform.localScale = x; }).AddTo(this); } }

        [SerializeField]
        public GameObject MoveTool;
        [SerializeField]
        public GameObject RotateTool;
        public void SetGizmoMode(ContentWindowGizmoMode contentWindowGizmoMode)
        {
            Debug.Log("[GizmoManagerForNonVrWindow][SetGizmoMode] contentWindowGizmoMode" + contentWindowGizmoMode);
            // The Move and Rotate modes first align the gizmo to the target's pose, so the visible
            // tool starts on the object. None, and any value not listed, hide both tools.
            switch (contentWindowGizmoMode)
            {
                case ContentWindowGizmoMode.None:
                    MoveTool?.SetActive(false);
                    RotateTool?.SetActive(false);
                    break;
                case ContentWindowGizmoMode.Move:
                    SetGizmoPosRot();
                    MoveTool?.SetActive(true);
                    RotateTool?.SetActive(false);
                    break;
                case ContentWindowGizmoMode.Rotate:
                    SetGizmoPosRot();
                    MoveTool?.SetActive(false);
                    RotateTool?.SetActive(true);
                    break;
                default:
                    MoveTool?.SetActive(false);
                    RotateTool?.SetActive(false);
                    break;
            }
        }
        public void OnMoveX(float xOffset)
        {
            // The offset is not cumulative: each call replaces it and applies it once. Example:
            // right = (1,0,0) and xOffset 0.5 moves the gizmo and the target by +0.5 on world x.
            offset = transform.right * xOffset;
            OnMove();
        }


        public void OnMoveY(float yOffset)
        {
            offset = transform.up * yOffset;
            OnMove();
        }


        public void OnMoveZ(float zOffset)
        {
            // The forward axis is negated, so a positive zOffset moves toward the gizmo's back
            // side.
            offset = -transform.forward * zOffset;
            OnMove();
        }


        void OnMove()
        {
            // The same world-space offset goes to both transforms, so their relative placement is
            // kept. The target is moved only when one is assigned.
            transform.position += offset;
            if (targetTransform)
            {
                targetTransform.position += offset;
            }
        }
        void SetGizmoPosRot()
        {
            transform.position = targetTransform.position;
            transform.rotation = targetTransform.rotation;

        }

    }
}
