using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    // Snapping helpers of the gizmo handles (move, rotate, scale) when "snap to grid" is on.
    public static class Utils
    {
        // The nearest multiple of the grid interval.
        public static float DirectSnap(float inValue, float inGridInterval)
        {
            // A zero or negative interval turns snapping off instead of dividing by zero.
            if (inGridInterval <= 0f)
            {
                return inValue;
            }
            // For example, 0.37 with interval 0.25 gives round(1.48) = 1, so 0.25.
            return Mathf.Round(inValue / inGridInterval) * inGridInterval;
        }

        // The nearest multiple of the grid interval if the value is within inSnapDistance of it, the value itself otherwise.
        public static float SnappingFilter(float inValue, float inGridInterval, float inSnapDistance)
        {
            if (inGridInterval <= 0f)
            {
                return inValue;
            }
            float tempSnapped = Mathf.Round(inValue / inGridInterval) * inGridInterval;
            // For example, 0.37 with interval 0.25 and snap distance 0.1 stays 0.37, since |0.37 -
            // 0.25| = 0.12 > 0.1.
            return (Mathf.Abs(inValue - tempSnapped) <= inSnapDistance) ? tempSnapped : inValue;
        }

        // How close to a grid line a value snaps: the snap range grows with the distance from the user's head,
        // so that far handles are as easy to snap as near ones; never more than inMaxSnapDistance.
        public static float GetSnapDistance(Vector3 inPosition, float inSnapRange, float inMaxSnapDistance)
        {
            // Without a head object the snap range is used unscaled.
            float tempDistance = 1f;
            if (null != CommonComponent.VRSystem.instance && null != CommonComponent.VRSystem.instance.HmdManager &&
                null != CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj)
            {
                // The distance is floored at 1, so handles nearer than a metre keep the full
                // inSnapRange. For example, range 0.02 at 5 m gives 0.1 before the cap.
                tempDistance = Mathf.Max(1f, Vector3.Distance(CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position, inPosition));
            }
            return Mathf.Min(inSnapRange * tempDistance, inMaxSnapDistance);
        }
    }
}
