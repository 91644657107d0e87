using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.TransformPose
{
    // Throws a parabola from the hand to the floor to pick the position where something is put down.
    // The landing point is valid on a flat surface or on the floor, and when every postPositionValidCheckingHandler agrees.
    public class ParabolaPositionPointer : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer parabolaLine;
        [SerializeField]
        private GameObject hub; // marker shown at the landing point
        [SerializeField]
        private float launchSpeed = 6.0f;
        [SerializeField]
        private float gravity = 9.8f;
        [SerializeField]
        private float timeStep = 0.05f;
        [SerializeField]
        private int maxSegments = 60;
        [SerializeField]
        private float maxSlopeAngle = 30.0f;
        [SerializeField]
        private string[] targetLayerNames = new string[] { "Default" };

        public Func<ParabolaPositionPointer, bool> postPositionValidCheckingHandler;

        private readonly List<Vector3> linePoints = new List<Vector3>();
        private bool isPointerVisible = true;
        private bool isHubVisible = true;
        private bool canPlace;
        private Vector3 targetPosition;
        private Vector3 invalidHintPosition;
        private int layerMask;

        public bool CanPlace { get { return canPlace; } }
        public Vector3 TargetPosition { get { return targetPosition; } }
        public Vector3 InvalidHintPosition { get { return invalidHintPosition; } }

        private void Awake()
        {
            // Built once. Changing targetLayerNames after Awake has no effect.
            layerMask = LayerMask.GetMask(targetLayerNames);
        }

        // Follows the parabola from the origin's forward direction until it hits a surface or goes below the floor height
        public void UpdateTransform(Transform origin, float floorHeight)
        {
            Vector3 point = origin.position;
            Vector3 velocity = origin.forward * launchSpeed;
            bool landed = false;
            bool validSurface = false;

            linePoints.Clear();
            linePoints.Add(point);
            // At most maxSegments steps. With the defaults, the arc covers at most 60 × 0.05 = 3 s
            // of flight.
            for (int i = 0; i < maxSegments && !landed; i++)
            {
                // The step uses the velocity from before this step's gravity, so gravity first
                // bends the second segment.
                Vector3 next = point + velocity * timeStep;
                velocity.y -= gravity * timeStep;
                Vector3 segment = next - point;

                RaycastHit hit;
                // Each segment is raycast, so surfaces between samples are caught. Only layers in
                // layerMask count.
                if (Physics.Raycast(point, segment.normalized, out hit, segment.magnitude, layerMask))
                {
                    next = hit.point;
                    landed = true;
                    // The angle of the surface normal from straight up; with 30, walls and steep
                    // ramps land but cannot be placed on.
                    validSurface = Vector3.Angle(hit.normal, Vector3.up) <= maxSlopeAngle;
                }
                else if (next.y <= floorHeight && point.y > floorHeight)
                {
                    // Fraction of the segment above the floor. point.y 0.5, next.y -0.5 and floor
                    // 0 give t = 0.5, the midpoint. A start below the floor never lands on it.
                    float t = (point.y - floorHeight) / (point.y - next.y);
                    next = point + segment * t;
                    // Set exactly to avoid rounding off the floor height.
                    next.y = floorHeight;
                    landed = true;
                    validSurface = true;
                }
                point = next;
                linePoints.Add(point);
            }

            // If nothing was hit within maxSegments, the hint is the last point dropped straight
            // down to floor height.
            invalidHintPosition = landed ? point : new Vector3(point.x, floorHeight, point.z);
            canPlace = landed && validSurface;
            if (canPlace)
            {
                // Set before the handlers run, so they can read this frame's TargetPosition. It
                // keeps its new value even if a handler rejects it, and keeps the last valid one
                // while nothing can be placed.
                targetPosition = point;
            }
            if (canPlace && postPositionValidCheckingHandler != null)
            {
                // Every handler is called in order and the first false stops. Calling the delegate
                // directly would keep only the last handler's result.
                foreach (Func<ParabolaPositionPointer, bool> handler in postPositionValidCheckingHandler.GetInvocationList())
                {
                    canPlace = handler(this);
                    if (!canPlace)
                    {
                        break;
                    }
                }
            }

            // While hidden the line is not updated, so showing it again shows old points until the
            // next UpdateTransform.
            if (parabolaLine != null && isPointerVisible)
            {
                parabolaLine.positionCount = linePoints.Count;
                parabolaLine.SetPositions(linePoints.ToArray());
            }
            if (hub != null)
            {
                hub.transform.position = invalidHintPosition;
                // The hub is placed at the landing point even when placing is not allowed, and
                // shown only when something was landed on.
                hub.SetActive(isHubVisible && landed);
            }
        }

        public void ShowPointer()
        {
            isPointerVisible = true;
            if (parabolaLine != null && !parabolaLine.gameObject.activeSelf)
            {
                parabolaLine.gameObject.SetActive(true);
            }
        }

        public void HidePointer()
        {
            isPointerVisible = false;
            if (parabolaLine != null && parabolaLine.gameObject.activeSelf)
            {
                parabolaLine.gameObject.SetActive(false);
            }
        }

        public void ShowHub()
        {
            // Does not activate the hub itself. The next UpdateTransform shows it if the arc
            // landed.
            isHubVisible = true;
        }

        public void HideHub()
        {
            isHubVisible = false;
            if (hub != null)
            {
                hub.SetActive(false);
            }
        }
    }
}
