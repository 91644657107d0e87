using UnityEngine;

namespace VRMeeting.Menu.ContextMenu
{
    /// <summary>
    /// Moves, turns and scales a model in fixed steps (a grid for the position, a step angle for the yaw), from the
    /// buttons of the model transform menu.
    /// </summary>
    public class ModelTransformSnapAdjuster : MonoBehaviour
    {
        [SerializeField]
        private float positionStep = 0.05f;
        [SerializeField]
        private float angleStep = 15f;
        [SerializeField]
        private float scaleStep = 0.1f;
        [SerializeField]
        private float minScale = 0.1f;

        private Transform target;

        public Transform Target
        {
            get { return target; }
        }

        /// <summary>
        /// A null model clears the target, after which every step method does nothing.
        /// </summary>
        public void SetTarget(GameObject model)
        {
            target = (model != null) ? model.transform : null;
        }

        /// <summary> Moves the model one step along the axis (world space), then snaps it to the grid. </summary>
        public void Move(Vector3 axis)
        {
            if (target == null || positionStep <= 0f)
            {
                return;
            }
            // A zero axis adds nothing, so the call only snaps the current position to the grid.
            Vector3 pos = target.position + axis.normalized * positionStep;
            // Snapping after the step can shorten it: x 0.12 moved by 0.05 gives 0.17, which snaps
            // to 0.15.
            target.position = new Vector3(Snap(pos.x, positionStep), Snap(pos.y, positionStep), Snap(pos.z, positionStep));
        }

        /// <summary> Turns the model one step around the up axis (direction +1 or -1), snapped to the step angle. </summary>
        public void Rotate(int direction)
        {
            if (target == null || angleStep <= 0f)
            {
                return;
            }
            Vector3 euler = target.eulerAngles;
            // Mathf.Sign treats 0 as +1. With a 15 degree step, a yaw of 100 + 15 = 115 snaps to
            // 120.
            euler.y = Snap(euler.y + Mathf.Sign(direction) * angleStep, angleStep);
            target.eulerAngles = euler;
        }

        /// <summary> Scales the model up or down (direction +1 or -1) by one step. </summary>
        public void Scale(int direction)
        {
            if (target == null || scaleStep <= 0f)
            {
                return;
            }
            // Only localScale.x is read and the result goes to all three axes, so a non-uniform
            // scale becomes uniform. Shrinking 0.1 by 0.1 gives 0, which is raised to minScale
            // 0.1.
            float scale = Mathf.Max(minScale, Snap(target.localScale.x + Mathf.Sign(direction) * scaleStep, scaleStep));
            target.localScale = Vector3.one * scale;
        }

        private static float Snap(float value, float step)
        {
            return Mathf.Round(value / step) * step;
        }
    }
}
