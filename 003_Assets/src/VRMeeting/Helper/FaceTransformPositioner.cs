using UnityEngine;

namespace VRMeeting.Helper
{
    // Keeps this object in front of a target (usually the head camera) and turned to face it.
    public class FaceTransformPositioner : MonoBehaviour
    {
        private Transform targetTransform = null;
        private Vector3 offset = Vector3.forward;
        private bool isBackFace = false;

        public void SetTargetTransform(Transform inTarget)
        {
            targetTransform = inTarget;
            // Each setter applies the pose at once instead of waiting for LateUpdate.
            UpdatePose();
        }

        public void SetOffset(Vector3 inOffset)
        {
            offset = inOffset;
            UpdatePose();
        }

        // UI panels show their front along -forward, so they look away from the target to face it.
        public void SetBackFace(bool inBackFace)
        {
            isBackFace = inBackFace;
            UpdatePose();
        }

        private void LateUpdate()
        {
            UpdatePose();
        }

        private void UpdatePose()
        {
            if (targetTransform == null)
            {
                return;
            }

            Vector3 targetPos = targetTransform.position;
            Vector3 flatForward = targetTransform.forward;
            // Flattened so the offset follows the target's yaw only. Looking up or down does not
            // move this object.
            flatForward.y = 0.0f;
            // When looking nearly straight up or down, the flat vector is too short to use, so
            // world forward is used.
            if (flatForward.sqrMagnitude < 0.0001f)
            {
                flatForward = Vector3.forward;
            }
            Quaternion yawRotation = Quaternion.LookRotation(flatForward.normalized, Vector3.up);

            // For offset (0, 0, 1) with the target facing +x, the object sits 1 unit along +x from
            // the target.
            transform.position = targetPos + yawRotation * offset;

            Vector3 lookDir = isBackFace ? (transform.position - targetPos) : (targetPos - transform.position);
            // If the object sits on the target, the direction is zero and the previous rotation is
            // kept.
            if (lookDir.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
            }
        }
    }
}
